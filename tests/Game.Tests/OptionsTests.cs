/*
 * Tests that options saved in PlayerPrefs under "OptionsData" are applied when the game boots,
 * that missing or unreadable data leaves the current settings alone, that the options menu reads,
 * applies, saves and resets its controls' values, and that texts resolve by key and culture. Most
 * tests seed PlayerPrefs or build scene objects, step the engine by 0.02 s, then check the
 * GameRoot managers, Screen and QualitySettings. MenuWithOptions builds the main menu through
 * MenuKit and gets the options controller from inside that level's build action, so the controller
 * can be used only after LoadLevel and one step.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Options at boot and in the options menu; texts.
/// </summary>
public class OptionsTests : GameTest
{
    /// <summary>
    /// Every value here differs from the boot defaults asserted in the next test (volume 1, width
    /// 1024, quality level 5), so each value that gets applied shows up as a change.
    /// </summary>
    private const string Saved = "<OptionsData><FullScreen>true</FullScreen><VSync>true</VSync><Resolution><width>1280</width><height>720</height>"
        + "<refreshRate>60</refreshRate></Resolution><QualityLevel>2</QualityLevel><AntiAliasing>4</AntiAliasing><Volume>0.3</Volume>"
        + "<MusicVolume>0.6</MusicVolume><DifficultyLevel>2</DifficultyLevel></OptionsData>";

    [Fact]
    public void SavedOptionsAreAppliedAtBoot()
    {
        // The data is stored before Loaded, so it is already there when the game boots.
        PlayerPrefs.SetString("OptionsData", Saved);

        var root = Loaded();

        Assert.Equal((0.3f, 0.6f, 2), (root.SoundManager.Volume, root.SoundManager.MusicVolume, root.DifficultyLevelManager.DifficultyLevel));
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
        // VSync true in the saved data shows up as vSyncCount 1.
        Assert.Equal((1, 4, 2), (QualitySettings.vSyncCount, QualitySettings.antiAliasing, QualitySettings.GetQualityLevel()));
    }

    [Fact]
    public void MissingOrBadOptionsKeepTheCurrentSettingsAndAQualityComponentForcesItsResolution()
    {
        var root = Loaded();
        // With nothing saved, the boot leaves volume 1, width 1024 and quality level 5.
        Assert.Equal((1f, 1024, 5), (root.SoundManager.Volume, Screen.width, QualitySettings.GetQualityLevel()));

        // The XML is cut off and the volume is not a number. The settings must stay as they were,
        // and an error that mentions OptionsData must be logged.
        PlayerPrefs.SetString("OptionsData", "<OptionsData><Volume>loud");
        root = Loaded();
        Assert.Equal((1f, 1024, 5), (root.SoundManager.Volume, Screen.width, QualitySettings.GetQualityLevel()));
        Assert.Contains(EngineHost.Log, e => e.Type == LogType.Error && e.Message.Contains("OptionsData"));

        // A SetQualitySettingsComponent added after boot sets the screen to 640x480 on the next
        // step, whatever the options say.
        EngineHost.Build(() => new GameObject("Quality").AddComponent<SetQualitySettingsComponent>());
        EngineHost.Step(0.02f);
        Assert.Equal((640, 480), (Screen.width, Screen.height));
    }

    private OptionsControllerComponent MenuWithOptions()
    {
        OptionsControllerComponent options = null;
        // The lambda sets options only when the level's build action runs, so the local variable
        // stays null until then.
        EngineHost.RegisterLevel(MenuKit.MainMenu, MenuKit.Menu(() => options = MenuKit.Options()));
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);
        return options;
    }

    [Fact]
    public void ApplyInTheOptionsMenuAppliesAndSavesTheControlsValues()
    {
        var options = MenuWithOptions();
        var sounds = GameRoot.Instance.SoundManager;
        // The controls start from the current settings: 1024x768, quality 5, vsync off, the first
        // anti-aliasing item "0", and difficulty index 1, which is returned because the difficulty
        // row returns its index.
        Assert.Equal(new Resolution { width = 1024, height = 768 }, options.resolutionValue.GetValue());
        Assert.Equal((5, false, "0", 1, 1f), (options.qualityLevelValue.GetValue(), options.vSyncValue.GetValue(), options.antiAliasingValue.GetValue(),
            options.difficultyLevelValue.GetValue(), options.volumeValue.GetValue()));

        // Each click moves one row one step: resolution to 1280x720, quality 5 to 4, vsync on,
        // anti-aliasing "0" to "2", difficulty 1 to 2.
        Kit.Click(options.resolutionValue.GetComponent<ResolutionSelectionComponent>().nextButton);
        Kit.Click(options.qualityLevelValue.GetComponent<QualityLevelSelectionComponent>().previousButton);
        Kit.Click(options.vSyncValue);
        Kit.Click(options.antiAliasingValue.GetComponent<SimpleSelectionComponent>().nextButton);
        Kit.Click(options.difficultyLevelValue.GetComponent<SimpleSelectionComponent>().nextButton);
        // Dragging the slider to 0.75 of its track changes the sound manager's volume right away,
        // before Apply.
        MenuKit.Drag(options.volumeValue.GetComponent<SimpleSliderComponent>(), 0.75f);
        Assert.Equal(0.75f, sounds.Volume, 3);
        Kit.Click(options.applyButton);

        var saved = OptionsData.LoadOptionsDataFromPlayerPrefs();
        // MusicVolume stays 1 because its slider was never touched.
        Assert.Equal((1280, 720, 4, true, 2, 2, 1f), (saved.Resolution.width, saved.Resolution.height, saved.QualityLevel, saved.VSync, saved.AntiAliasing,
            saved.DifficultyLevel, saved.MusicVolume));
        Assert.Equal(0.75f, saved.Volume, 3);
        Assert.Equal((1280, 4, 2), (Screen.width, QualitySettings.GetQualityLevel(), GameRoot.Instance.DifficultyLevelManager.DifficultyLevel));

        // Reset moves the row back to the last applied 1280, not to the boot value of 1024.
        Kit.Click(options.resolutionValue.GetComponent<ResolutionSelectionComponent>().nextButton);
        Assert.Equal(1920, ((Resolution)options.resolutionValue.GetValue()).width);
        Kit.Click(options.resetButton);
        Assert.Equal(1280, ((Resolution)options.resolutionValue.GetValue()).width);
    }

    [Fact]
    public void TheResolutionRowShowsTheSavedFirstResolutionAtStart()
    {
        // Only the saved resolution changes, to 800x600.
        PlayerPrefs.SetString("OptionsData", Saved.Replace("<width>1280</width><height>720</height>", "<width>800</width><height>600</height>"));
        var resolution = MenuWithOptions().resolutionValue.GetComponent<ResolutionSelectionComponent>();

        Assert.Equal("800 600", resolution.currentItemPosition.GetComponentInChildren<TextMesh>().text);
        // The previous button is disabled because the saved resolution is the first one in the
        // row.
        Assert.False(resolution.previousButton.IsButtonEnabled.Value);
    }

    [Fact]
    public void ApplyKeepsAWindowSizeThatIsNotAmongTheScreensResolutions()
    {
        // 1000x700 is not one of the screen's listed resolutions, so Apply must keep the window at
        // that size.
        EngineHost.SetScreenSize(1000, 700);
        var options = MenuWithOptions();

        Kit.Click(options.applyButton);

        Assert.Equal((1000, 700), (Screen.width, Screen.height));
    }

    [Fact]
    public void TheShippedTextsAnswerInAnyCaseAndTheScenesTextsShowThem()
    {
        var texts = Loaded().TextManager;
        TextMesh question = null, version = null;
        GameObject english = null, german = null;
        TextControlGUIModelComponent caption = null;
        EngineHost.Build(() =>
        {
            var text = new GameObject("Question").AddComponent<SetTextMeshTextComponent>();
            question = text.textMesh = text.gameObject.AddComponent<TextMesh>();
            text.textKey = "exittomainmenuquestion";
            version = new GameObject("Version").AddComponent<TextMesh>();
            version.gameObject.AddComponent<SetTextMeshWithVersionNumberComponent>();
            english = Activated("en-US", false);
            german = Activated("de-DE", true);
            caption = new GameObject("Caption").AddComponent<TextControlGUIModelComponent>();
            caption.registerName = "Caption";
            caption.gameObject.AddComponent<SetPredefinedTextToGUIModelComponent>().predefinedText = PredefinedText.RestartQuestion;
        });
        EngineHost.Step(0.02f);

        Assert.Equal("Restart the level?", texts.GetText("RESTARTQUESTION"));
        Assert.Throws<GameException>(() => texts.GetText("NoSuchKey"));
        Assert.Equal(("Exit to the main menu?", GameRoot.Instance.Config.Version), (question.text, version.text));
        Assert.Equal("Restart the level?", caption.GetGUIModel().GetBinding<ITextBinding>().Text);
        // The two switches start in opposite states, and after the step only the en-US sign is
        // active.
        Assert.Equal((true, false), (english.activeSelf, german.activeSelf));
    }

    /// <summary>
    /// Returns the controlled object, not the switcher, so the caller can check its activeSelf.
    /// </summary>
    private static GameObject Activated(string culture, bool active)
    {
        var switcher = new GameObject(culture).AddComponent<SetActivationByLanguageCultureNameComponent>();
        switcher.languageCultureName = culture;
        switcher.gameObjectsToSet.objects = new[] { new GameObject(culture + "Sign") };
        switcher.gameObjectsToSet.objects[0].SetActive(active);
        return switcher.gameObjectsToSet.objects[0];
    }

    [Fact]
    public void TheFirstDefinitionOfAKeyWinsAndNoTextForTheCultureThrows()
    {
        Loaded();
        EngineHost.Build(() =>
        {
            // Greeting is defined twice, differing only in case. The first definition is kept, and
            // the second one is reported with item index 1.
            new GameObject("Forced").AddComponent<TextManagerTextLoaderComponent>().forcedTextsDataAsset = new TextAsset(
                "<ArrayOfTextData><TextData><Key>Greeting</Key><Text>Hello</Text></TextData><TextData><Key>GREETING</Key><Text>Hi</Text></TextData></ArrayOfTextData>");
            // This loader has no entry for en-US, so it reports that no text asset exists for that
            // culture.
            new GameObject("German").AddComponent<TextManagerTextLoaderComponent>().textsDataAssets = new[]
            {
                new TextManagerTextLoaderComponent.LocalizationData { languageCultureName = "de-DE", textsDataFile = new TextAsset("<ArrayOfTextData />") }
            };
        });

        Assert.Equal("Hello", GameRoot.Instance.TextManager.GetText("greeting"));
        // The exception messages are compared in the order they were recorded.
        var logged = EngineHost.Exceptions.Select(e => e.Exception.Message).ToArray();
        Assert.Equal(new[] { "Already contais key of name: GREETING item index: 1", "No text asset for languageCultureName: en-US" }, logged);
        EngineHost.Reset();
    }

    [Fact]
    public void TheTextsWindowListsTheKeysFromItsStartIndex()
    {
        Loaded();
        EngineHost.Build(() => new GameObject("Texts").AddComponent<ShowTextsInInfoWindowComponent>().startIndex = 1);
        EngineHost.Step(0.02f);

        Assert.Equal("1/3", UnityEngine.Object.FindObjectOfType<InfoWindowComponent>().pageCounterTextMesh.text);
    }
}
