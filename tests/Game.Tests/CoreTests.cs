/*
 * Boots a GameRootComponent or the loaded example level and checks that the root creates its
 * managers and that scene objects register their services. It also checks that the task loop ticks
 * and that pausing saves the time scale and resuming restores it.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Boot, scene services, tick, pause and resume.
/// </summary>
public class CoreTests : GameTest
{
    [Fact]
    public void BootMakesEveryManagerAndEntersTheDefaultState()
    {
        // The time scale is set to 0 first, so the later check shows that boot resets it to 1. The
        // mask 1 << 9, which is 512, must reach Config.
        Time.timeScale = 0f;
        EngineHost.Build(() => new GameObject("GameRoot").AddComponent<GameRootComponent>().selectingLayerMask = 1 << 9);

        var root = GameRoot.Instance;
        Assert.True(root.IsInitialized);
        Assert.Equal(1f, Time.timeScale);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.Equal(1 << 9, root.Config.SelectingLayerMask);
        Assert.All(new object[] { root.Config, root.ControlsManager, root.CameraManager, root.GUIModelsManager, root.StructuresCollection,
            root.ResourcesManager, root.TaskManager, root.SoundManager, root.TextManager, root.InputManager, root.UpgradesManager,
            root.VictoryConditionsManager, root.LevelsStatusesManager, root.DifficultyLevelManager }, Assert.NotNull);
    }

    [Fact]
    public void SceneObjectsAnnounceTheirServices()
    {
        var root = Loaded();

        Assert.Same(root.TerrainGrid, Object.FindObjectOfType<GridGeneratorComponent>().GetGrid());
        Assert.Equal(ExampleLevel.GridSize, root.MovementGrid.Width);
        Assert.All(new object[] { root.PlacementGrid, root.GridSystem, root.CursorsManager, root.NotificationCenter, root.DialogBoxManager,
            root.InfoWindowManager, root.ObjectivesWindowManager, root.IslandWindowManager, root.TerrainCursorObserver, root.StructureSelector,
            root.CharactersDropObjectManager }, Assert.NotNull);
        // A lookup with the lowercase key restartquestion must return the restart text.
        Assert.Equal("Restart the level?", root.TextManager.GetText("restartquestion"));
    }

    [Fact]
    public void TheLoopRunsTasksAndPauseKeepsTheTimeScale()
    {
        var root = Loaded();
        int runs = 0;
        // The task ends on the call where ++runs reaches 3: calls 1 and 2 continue and call 3
        // ends, so the count stays at 3 for the rest of the 0.1 s.
        root.TaskManager.Add(new DelegatedTask(dTime => ++runs < 3 ? TaskResult.Continue : TaskResult.End, null));
        EngineHost.Run(0.1f);
        Assert.Equal(3, runs);

        // Pausing from speed 2 sets the scale to 0, and resuming must bring back 2, not 1.
        Time.timeScale = 2f;
        root.PauseGame();
        Assert.True(root.IsGamePaused);
        Assert.Equal(0f, Time.timeScale);
        root.ResumeGame();
        Assert.Equal(2f, Time.timeScale);
    }

    [Fact]
    public void PausingTwiceStillResumesAtTheEarlierSpeed()
    {
        var root = Loaded();
        Time.timeScale = 2f;
        // The second pause comes at scale 0 and must not replace the saved 2.
        root.PauseGame();
        root.PauseGame();
        root.ResumeGame();
        Assert.Equal(2f, Time.timeScale);
    }
}
