/*
 * Level loading, level statuses and level data are tested through Register, which records each
 * level's name just before its builder runs. Tests can then compare the order in which scenes were
 * built. Menus come from MenuKit, levels are switched with EngineHost or LevelLoader, and a few
 * frames are stepped. Completion is checked on the menu markers and in the LevelsStatus player
 * preference. Other tests save and load structures and characters through a temporary XML file,
 * and scroll credit lines between two transforms.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Levels through the loader, level statuses and the menu's markers; level data; credits.
/// </summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Names in the order their levels were built. xUnit makes a new test class instance for each
    /// test, so the list starts empty every time.
    /// </summary>
    private readonly List<string> loaded = new List<string>();

    /// <summary>
    /// Wraps the builder so the name is recorded before build runs, including for scenes that
    /// another level adds.
    /// </summary>
    private void Register(string name, Action build)
    {
        EngineHost.RegisterLevel(name, () =>
        {
            loaded.Add(name);
            build();
        });
    }

    [Fact]
    public void ALevelButtonLoadsTheLoaderWhichShowsItsProgressThenTheLevel()
    {
        // Set only when the main menu is built, so it is read after LoadLevel and a step.
        OnClickLoadSceneWithLoaderComponent button = null;
        Register(MenuKit.MainMenu, MenuKit.Menu(() =>
        {
            button = MenuKit.Button<OnClickLoadSceneWithLoaderComponent>("Level1", Vector3.zero);
            button.levelToLoad = ExampleLevel.Name;
        }));
        Register(MenuKit.Loader, MenuKit.LoaderScene(false, true));
        Register(ExampleLevel.Name, ExampleLevel.Build);
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);
        Assert.IsType<MainMenuUserControlState>(GameRoot.Instance.UserControlState);

        // The click loads the loader scene. Two frames later its progress text must show 90, and
        // the example level must already be recorded as built, with no loader arguments.
        Kit.Click(button);
        var progress = Object.FindObjectOfType<LoadLevelProgressComponent>().textMesh;
        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);

        Assert.Contains("90", progress.text);
        Assert.Equal(new[] { MenuKit.MainMenu, MenuKit.Loader, ExampleLevel.Name }, loaded);
        Assert.Equal(ExampleLevel.Name, LevelLoader.Level);
        Assert.Empty(LevelLoader.Arguments);
        Assert.NotNull(GameRoot.Instance.TerrainGrid);
    }

    [Fact]
    public void AnAdditiveLoaderStaysShowingTheProgressAndTheLevelAddsItsScenes()
    {
        // The splash scene starts its load from Start, so no click is needed. Run then lets the
        // loader, level1 and the two scenes level1 adds be built in that order.
        Register("splash", () =>
        {
            MenuKit.Scene();
            var load = new GameObject("Load").AddComponent<LoadSceneWithLoaderComponent>();
            load.levelToLoad = "level1";
            load.sceneLoadMethod = SceneLoadMethod.Start;
        });
        Register(MenuKit.Loader, MenuKit.LoaderScene(true, true));
        Register("level1", () => new GameObject("Level1").AddComponent<ScenesLoaderComponent>().scenesToAdd = new[] { "hud", "sky" });
        Register("hud", () => new GameObject("Hud"));
        Register("sky", () => new GameObject("Sky"));

        EngineHost.LoadLevel("splash");
        EngineHost.Run(0.1f);

        Assert.Equal(new[] { "splash", MenuKit.Loader, "level1", "hud", "sky" }, loaded);
        // Progress must reach 100 and the loader must report IsCompleted, while level1's own
        // object is still found.
        Assert.Contains("100", Object.FindObjectOfType<LoadLevelProgressComponent>().textMesh.text);
        Assert.True(Object.FindObjectOfType<LoadLevelComponent>().IsCompleted.Value);
        Assert.NotNull(GameObject.Find("Level1"));
    }

    [Fact]
    public void CompletingALevelOpensTheNextMarkerAndResetClosesIt()
    {
        LevelSelectionObjectStateControllerComponent first = null, second = null;
        LevelSelectionInfoTableComponent table = null;
        OnClickResetLevelsStatusesComponent reset = null;
        LevelUncoveredItemSelectionItemEnabledComponent item = null;
        // A material with no shader serves only as a reference that the hover must hand to the
        // info table's renderer.
        var image = new Material((Shader)null);
        Register(MenuKit.MainMenu, MenuKit.Menu(() =>
        {
            first = Marker("level1", null, new Vector3(-3f, 2f, 0f));
            second = Marker("level2", "level1", new Vector3(3f, 2f, 0f));
            table = new GameObject("InfoTable").AddComponent<LevelSelectionInfoTableComponent>();
            table.textMesh = table.gameObject.AddComponent<TextMesh>();
            table.imageRenderer = new GameObject("Image").AddComponent<MeshRenderer>();
            var hover = first.gameObject.AddComponent<OnHoverSetLevelSelectionInfoTableComponent>();
            hover.levelSelectionInfoTable = table;
            // The key must resolve to the text "Restart the level?" asserted below.
            hover.textKey = "RestartQuestion";
            hover.imageMaterial = image;
            reset = MenuKit.Button<OnClickResetLevelsStatusesComponent>("Reset", new Vector3(0f, -1f, 0f));
            item = new GameObject("FreeGameLevel").AddComponent<LevelUncoveredItemSelectionItemEnabledComponent>();
            item.levelNameToObserve = "level1";
        }));
        Register("level1", () =>
        {
            MenuKit.Scene();
            var won = new GameObject("Won").AddComponent<SetLevelCompletionStatusComponent>();
            won.levelName = "level1";
            won.completionValue = true;
        });
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);
        // Before any completion, the first marker, which has no previous level, is active with two
        // materials where Marker gave it one. The second marker is hidden and the uncovered item
        // is off.
        Assert.Equal((true, 2, false), (first.gameObject.activeSelf, first.renderer.sharedMaterials.Length, second.gameObject.activeSelf));
        Assert.False(item.ItemEnabled);
        MenuKit.Hover(first);
        Assert.Equal(("Restart the level?", image, true), (table.textMesh.text, table.imageRenderer.sharedMaterial, table.imageRenderer.enabled));

        // Building level1 runs its SetLevelCompletionStatusComponent; after two frames the status
        // XML in PlayerPrefs must name the level.
        LevelLoader.LoadLevel("level1");
        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);
        Assert.Contains("<LevelName>level1</LevelName>", PlayerPrefs.GetString("LevelsStatus"));
        LevelLoader.LoadMainMenuLevel();
        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);
        // Back in the menu, completing level1 moves the two-material look from the first marker to
        // the now-shown second one, and enables the item observing level1.
        Assert.Equal((1, true, 2), (first.renderer.sharedMaterials.Length, second.gameObject.activeSelf, second.renderer.sharedMaterials.Length));
        Assert.True(item.ItemEnabled);

        Kit.Click(reset);
        // Reset asks first; only the dialog's Yes reverts the markers, the item and the saved
        // statuses.
        Kit.Click(Object.FindObjectOfType<DialogBoxComponent>().yesButton);
        Assert.Equal((false, 1, 2), (second.gameObject.activeSelf, second.renderer.sharedMaterials.Length, first.renderer.sharedMaterials.Length));
        Assert.False(item.ItemEnabled);
        Assert.DoesNotContain("level1", PlayerPrefs.GetString("LevelsStatus"));
    }

    /// <summary>
    /// A clickable marker with one material of its own; previous is null for a level with no
    /// predecessor.
    /// </summary>
    private static LevelSelectionObjectStateControllerComponent Marker(string level, string previous, Vector3 position)
    {
        var marker = MenuKit.Clickable<LevelSelectionObjectStateControllerComponent>(level, position);
        marker.levelName = level;
        marker.previousLevelName = previous;
        marker.currentLevelAdditionalMaterial = new Material((Shader)null);
        marker.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        return marker;
    }

    [Fact]
    public void ALevelStartedDirectlyRestartsItself()
    {
        Register(ExampleLevel.Name, ExampleLevel.Build);
        EngineHost.LoadLevel(ExampleLevel.Name);
        EngineHost.Step(0.02f);

        // The level was loaded directly rather than through the menu, and a restart must build
        // that same level again, so loaded holds it twice and nothing else.
        GameRoot.Instance.RestartLevel();
        EngineHost.Step(0.02f);

        Assert.Equal(new[] { ExampleLevel.Name, ExampleLevel.Name }, loaded);
    }

    [Fact]
    public void AQuestionButtonMarksTheAnswersLevelsAndLoadsItsLevel()
    {
        ExtendedOnClickLoadSceneWithLoaderComponent button = null;
        Register(MenuKit.MainMenu, MenuKit.Menu(() =>
        {
            button = MenuKit.Button<ExtendedOnClickLoadSceneWithLoaderComponent>("Tutorial", Vector3.zero);
            button.questionKey = "RestartQuestion";
            button.levelToLoadOnYes = "tutorial";
            button.levelToLoadOnNo = "level1";
            button.onYesAddToCompleted = new string[0];
            button.onNoAddToCompleted = new[] { "tutorial" };
        }));
        Register(MenuKit.Loader, MenuKit.LoaderScene(false, false));
        Register("level1", MenuKit.Scene);
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);

        // The button asks its question before loading. Choosing No loads level1 through the loader
        // and adds tutorial to the completed levels, as onNoAddToCompleted lists.
        Kit.Click(button);
        var dialog = Object.FindObjectOfType<DialogBoxComponent>();
        Assert.Equal("Restart the level?", dialog.textMesh.text);
        Kit.Click(dialog.noButton);
        EngineHost.Step(0.02f);

        Assert.Equal(new[] { MenuKit.MainMenu, MenuKit.Loader, "level1" }, loaded);
        Assert.True(GameRoot.Instance.LevelsStatusesManager.GetLevelStatusData("tutorial").IsCompleted);
    }

    [Fact]
    public void ALevelSavedOnTabLoadsIntoANewLevelWithTheSameObjects()
    {
        // A folder named after the test, under the system temp path, holds the saved XML.
        var folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), nameof(ALevelSavedOnTabLoadsIntoANewLevelWithTheSameObjects)));
        var file = System.IO.Path.Combine(folder.FullName, "LevelData.xml");
        GameObject hut = null;
        Action content = () =>
        {
            ExampleLevel.Build();
            hut = EngineHost.CreatePrefab("Hut");
            hut.AddComponent<BoxCollider>();
            hut.AddComponent<StructurePrebuildDataComponent>();
            var data = new GameObject("LevelData");
            data.AddComponent<StructureLevelDataLoaderComponent>().serializablePrefabs = new[] { hut };
            data.AddComponent<CharactersLevelDataLoaderComponent>();
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
        };
        Register("saved", () =>
        {
            content();
            new GameObject("Save").AddComponent<SerializeLevelDataOnKeyPressedComponent>().levelDataFileName = file;
        });
        Register("loaded", () =>
        {
            content();
            // The file is read while this level is built, so the Tab press that writes it must
            // come before LoadLevel("loaded").
            new GameObject("Load").AddComponent<DeserializeLevelDataComponent>().levelDataFile = new TextAsset(System.IO.File.ReadAllText(file));
        });
        EngineHost.LoadLevel("saved");
        EngineHost.Step(0.02f);
        var root = GameRoot.Instance;
        var prebuild = hut.GetComponent<StructurePrebuildDataComponent>().PrebuildData;
        // Two huts at cells (3, 4) and (10, 2) with different orientations, plus one worker, give
        // the three entries asserted below.
        root.GridSystem.PlaceStructure(prebuild, new Cell(3, 4), StructureOrientation.Angle90, Quaternion.Euler(0f, 90f, 0f), Vector3.one);
        root.GridSystem.PlaceStructure(prebuild, new Cell(10, 2), StructureOrientation.Angle180, Quaternion.Euler(0f, 180f, 0f), Vector3.one);
        Kit.Spawn(CharacterType.MimsWorker, new Vector3(-2f, 0f, -3f));
        EngineHost.Step(0.02f);
        var saved = Contents(root);

        EngineHost.SetKey(KeyCode.Tab, true);
        EngineHost.Step(0.02f);
        EngineHost.SetKey(KeyCode.Tab, false);
        EngineHost.LoadLevel("loaded");
        EngineHost.Run(0.04f);

        // The folder is removed before the assertions, so a failing assertion does not leave it
        // behind.
        folder.Delete(true);
        Assert.Equal(saved, Contents(GameRoot.Instance));
        Assert.True(saved.Length == 3, string.Join("|", saved));
        // Data naming a prefab that is not among the serializable prefabs, here Ghost, must make
        // Deserialize throw GameException.
        Assert.Throws<GameException>(() => GameRoot.Instance.LevelDataSerializersManager.Deserialize(
            "<ArrayOfSerializableLevelObjectData><SerializableLevelObjectData><PrefabName>Ghost</PrefabName></SerializableLevelObjectData></ArrayOfSerializableLevelObjectData>"));
    }

    [Fact]
    public void CreditsSendALineEveryIntervalAlongTheCurveLoopAndGoWhenClosed()
    {
        Loaded();
        CreditsComponent credits = null;
        EngineHost.Build(() =>
        {
            credits = new GameObject("Credits").AddComponent<CreditsComponent>();
            credits.textPrefab = EngineHost.CreatePrefab("Line");
            credits.textPrefab.AddComponent<TextMesh>();
            credits.text = "A\nB\nC\nD";
            credits.beginTransform = new GameObject("Begin").transform;
            credits.endTransform = new GameObject("End").transform;
            credits.endTransform.position = new Vector3(0f, 10f, 0f);
            credits.movementDuration = 3.5f;
        });
        // Line texts ordered from highest to lowest, so the line nearest the end transform at y 10
        // comes first.
        string[] Lines() => Object.FindObjectsOfType<TextMesh>().Where(t => t.name == "Line(Clone)")
            .OrderByDescending(t => t.transform.position.y).Select(t => t.text).ToArray();

        // With four lines moving over 3.5 s, three are expected after 3.05 s. Three seconds later,
        // A and B have left, and the text has looped so that new A and B lines follow C and D.
        EngineHost.Run(3.05f);
        Assert.Equal(new[] { "A", "B", "C" }, Lines());
        EngineHost.Run(3f);
        Assert.Equal(new[] { "C", "D", "A", "B" }, Lines());
        // With the time scale at zero, a further second must leave every line unchanged;
        // deactivating the credits must then remove all lines.
        Time.timeScale = 0f;
        EngineHost.Run(1f);
        Assert.Equal(new[] { "C", "D", "A", "B" }, Lines());
        credits.gameObject.SetActive(false);
        EngineHost.Step(0.02f);
        Assert.Empty(Lines());
    }

    private static string[] Contents(GameRoot root)
    {
        // Structures become prebuild name, cell and orientation, and characters become type and
        // position. The list is sorted so the comparison ignores collection order.
        return root.StructuresCollection.GetStructuresCollection().Select(s => s.PrebuildData.Name + s.Cell + s.StructureOrientation)
            .Concat(root.ObjectsManager.CharactersManager.GetCharacters(c => true).Select(c => c.CharacterType + " " + c.Position)).OrderBy(x => x).ToArray();
    }

    [Fact]
    public void AResetAfterAMarkerIsDestroyedLeavesItAlone()
    {
        LevelSelectionObjectStateControllerComponent marker = null;
        OnClickResetLevelsStatusesComponent reset = null;
        Register(MenuKit.MainMenu, MenuKit.Menu(() =>
        {
            marker = Marker("level1", null, new Vector3(-3f, 2f, 0f));
            reset = MenuKit.Button<OnClickResetLevelsStatusesComponent>("Reset", new Vector3(0f, -1f, 0f));
        }));
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);
        // Destroy takes effect at the end of the frame, so a step follows before the reset is
        // clicked.
        Object.Destroy(marker.gameObject);
        EngineHost.Step(0.02f);

        Kit.Click(reset);
        // GameTest.Dispose fails the test if the destroyed marker's handler threw.
        Kit.Click(Object.FindObjectOfType<DialogBoxComponent>().yesButton);
    }
}
