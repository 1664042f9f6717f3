using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene objects for the sound, options, menu and level tests, set as a level designer would set them.
/// </summary>
public static class MenuKit
{
    /// <summary>
    /// Registers a sound with a clip of the given length, as a RegisterSoundNameComponent in the scene does.
    /// </summary>
    public static void Sound(SoundName name, float length)
    {
        var register = new GameObject("Sound" + name).AddComponent<RegisterSoundNameComponent>();
        register.soundName = name;
        register.audioClip = AudioClip.Create(name.ToString(), (int)(length * 1000f), 1, 1000, false);
    }

    /// <summary>
    /// The sound objects now playing the sound.
    /// </summary>
    public static AudioSource[] Playing(SoundName name)
    {
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.name.EndsWith("_" + name)).ToArray();
    }

    /// <summary>
    /// An object with a box collider under the mouse's reach, holding the component.
    /// </summary>
    public static T Clickable<T>(string name, Vector3 position) where T : Component
    {
        var target = new GameObject(name);
        target.transform.position = position;
        target.AddComponent<BoxCollider>();
        return target.AddComponent<T>();
    }

    public static void Hover(Component target)
    {
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
        EngineHost.Step(0.02f);
    }

    public const string MainMenu = "menuMain";
    public const string Loader = "LoadingScene";

    /// <summary>
    /// What every menu scene holds: the main camera looking along z at the menu's plane, GameRoot and the texts.
    /// </summary>
    public static void Scene()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 0f, -10f);
        new GameObject("GameRoot").AddComponent<GameRootComponent>();
        new GameObject("Texts").AddComponent<TextManagerTextLoaderComponent>().textsDataAssets = new[]
        {
            new TextManagerTextLoaderComponent.LocalizationData { languageCultureName = "en-US", textsDataFile = Resources.Load<TextAsset>("Texts.en-US") }
        };
    }

    /// <summary>
    /// The main menu: cursors, the main menu state and a dialog box, then the content.
    /// </summary>
    public static Action Menu(Action content)
    {
        return () =>
        {
            Scene();
            var gui = new GameObject("GUI");
            gui.AddComponent<CursorsManagerComponent>();
            gui.AddComponent<SetUserControlStateToMainMenuStateComponent>();
            var dialogBox = new GameObject("DialogBox").AddComponent<DialogBoxComponent>();
            dialogBox.textMesh = dialogBox.gameObject.AddComponent<TextMesh>();
            dialogBox.yesButton = Button<ControlComponent>("Yes", new Vector3(-1f, -3f, 0f));
            dialogBox.noButton = Button<ControlComponent>("No", new Vector3(1f, -3f, 0f));
            dialogBox.yesButton.transform.parent = dialogBox.noButton.transform.parent = dialogBox.transform;
            dialogBox.gameObject.SetActive(false);
            gui.AddComponent<DialogBoxManagerComponent>().dialogBox = dialogBox;
            content();
        };
    }

    /// <summary>
    /// The loader scene: it loads LevelLoader's level (as set) and shows the progress.
    /// </summary>
    public static Action LoaderScene(bool additive, bool async)
    {
        return () =>
        {
            Scene();
            var loader = new GameObject("Loader").AddComponent<LoadLevelComponent>();
            loader.sceneLoadMethod = SceneLoadMethod.Start;
            loader.additiveLoad = additive;
            loader.asyncLoad = async;
            loader.gameObject.AddComponent<SetLevelToLoadFromLevelLoaderComponent>().loadLevelComponent = loader;
            var progress = new GameObject("Progress").AddComponent<LoadLevelProgressComponent>();
            progress.textMesh = progress.gameObject.AddComponent<TextMesh>();
            progress.loadLevelComponent = loader;
        };
    }

    /// <summary>
    /// A GUI button: a control with a collider on the GUI layer, holding the component.
    /// </summary>
    public static T Button<T>(string name, Vector3 position) where T : Component
    {
        var button = Clickable<ControlComponent>(name, position);
        button.gameObject.layer = ExampleLevel.GuiLayer;
        return button.GetComponent<T>() ?? button.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The options panel with its value controls, every clickable part a GUI control.
    /// </summary>
    public static OptionsControllerComponent Options()
    {
        var options = new GameObject("Options").AddComponent<OptionsControllerComponent>();
        options.applyButton = Button<SimpleButtonComponent>("Apply", new Vector3(3f, -4f, 0f));
        options.resetButton = Button<SimpleButtonComponent>("Reset", new Vector3(-3f, -4f, 0f));
        options.fullscreenValue = Checkbox("FullScreen", new Vector3(-4f, 4f, 0f));
        options.vSyncValue = Checkbox("VSync", new Vector3(-2f, 4f, 0f));
        options.resolutionValue = Carousel<ResolutionSelectionComponent>("Resolution", 3f);
        options.qualityLevelValue = Carousel<QualityLevelSelectionComponent>("Quality", 2f);
        var antiAliasing = Carousel<SimpleSelectionComponent>("AntiAliasing", 1f);
        antiAliasing.items = new[] { "0", "2", "4", "8" };
        options.antiAliasingValue = antiAliasing;
        var difficulty = Carousel<SimpleSelectionComponent>("Difficulty", 0f);
        difficulty.items = new[] { "Easy", "Normal", "Hard" };
        difficulty.returnedValueIsCurrentIndex = true;
        options.difficultyLevelValue = difficulty;
        options.volumeValue = Slider("Volume", -1.5f);
        options.musicVolumeValue = Slider("Music", -3f);
        return options;
    }

    private static SimpleCheckboxComponent Checkbox(string name, Vector3 position)
    {
        var checkbox = Button<SimpleCheckboxComponent>(name, position);
        checkbox.activateWhenChecked = new GameObject(name + "On");
        checkbox.activateWhenNotChecked = new GameObject(name + "Off");
        return checkbox;
    }

    /// <summary>
    /// A carousel row: previous and next buttons at the sides, three item places and the item text prefabs.
    /// </summary>
    private static T Carousel<T>(string name, float y) where T : Component
    {
        var carousel = new GameObject(name).AddComponent<T>();
        dynamic parts = carousel;
        parts.previousButton = Button<SimpleButtonComponent>(name + "Previous", new Vector3(-4f, y, 0f));
        parts.nextButton = Button<SimpleButtonComponent>(name + "Next", new Vector3(4f, y, 0f));
        parts.previousItemPosition = new GameObject(name + "PreviousItem").transform;
        parts.currentItemPosition = new GameObject(name + "CurrentItem").transform;
        parts.nextItemPosition = new GameObject(name + "NextItem").transform;
        var text = EngineHost.CreatePrefab(name + "Text");
        text.AddComponent<SimpleTextComponent>().textMesh = text.AddComponent<TextMesh>();
        if (carousel is ResolutionSelectionComponent)
        {
            parts.singleResolutionPrefabForCurrent = parts.singleResolutionPrefabForOther = text;
        }
        else
        {
            parts.singleTextPrefabForCurrent = parts.singleTextPrefabForOther = text;
        }
        return carousel;
    }

    /// <summary>
    /// A slider whose track runs diagonally on the screen, from (-2, y - 0.5) to (2, y + 0.5).
    /// </summary>
    private static SimpleSliderComponent Slider(string name, float y)
    {
        var slider = Button<SimpleSliderComponent>(name, new Vector3(0f, y, 0f));
        slider.GetComponent<BoxCollider>().size = new Vector3(4f, 1f, 0.1f);
        slider.begin = new GameObject(name + "Begin").transform;
        slider.begin.position = new Vector3(-2f, y - 0.5f, 0f);
        slider.end = new GameObject(name + "End").transform;
        slider.end.position = new Vector3(2f, y + 0.5f, 0f);
        slider.slider = new GameObject(name + "Knob").transform;
        return slider;
    }

    /// <summary>
    /// The player's part: press on the slider, drag to the given fraction of its track, release.
    /// </summary>
    public static void Drag(SimpleSliderComponent slider, float fraction)
    {
        Hover(slider);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step(0.02f);
        var target = Vector3.Lerp(slider.begin.position, slider.end.position, fraction);
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(target));
        EngineHost.Step(0.02f);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step(0.02f);
    }
}
