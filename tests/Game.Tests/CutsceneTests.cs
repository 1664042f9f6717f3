/*
 * Drives whole cutscenes through the game's level loading and frame stepping, with each test's
 * DoAction calls standing in for the animation events of the clip. Each test builds a controller
 * inside Load and gives it child objects that carry action components. It then steps one 0.02 s
 * frame so the cutscene starts and fires actions by the child's name. Finally it runs time and
 * checks what the actions, and the end of the cutscene, leave in the game.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Cutscenes. The timeline clip's animation events (the engine's part) are the test's DoAction calls.
/// </summary>
public class CutsceneTests : GameTest
{
    /// <summary>
    /// Builds a controller whose timeline clip lasts length seconds; the clip's name is the
    /// cutscene's name with "Timeline" appended.
    /// </summary>
    private static CutsceneControllerComponent Cutscene(string name, float length)
    {
        var cutscene = new GameObject(name).AddComponent<CutsceneControllerComponent>();
        cutscene.cutsceneTimelineClip = Kit.Clip(name + "Timeline", length);
        return cutscene;
    }

    /// <summary>
    /// Adds the action on a new child of the cutscene; the child's name is the string the tests
    /// later pass to DoAction.
    /// </summary>
    private static T Action<T>(CutsceneControllerComponent cutscene, string container) where T : ICutsceneActionComponent
    {
        var child = new GameObject(container);
        child.transform.parent = cutscene.transform;
        return child.AddComponent<T>();
    }

    [Fact]
    public void ACutsceneRunsItsActionsAndRestoresTheGameAtItsEnd()
    {
        CutsceneControllerComponent cutscene = null;
        GameObject door = null, afterwards = null;
        var root = EventsKit.Load(() =>
        {
            cutscene = Cutscene("Intro", 1f);
            door = EventsKit.Inactive("Door");
            afterwards = EventsKit.Inactive("Afterwards");
            cutscene.activateWhenFinished = new[] { afterwards };
            Action<SetActiveCutsceneActionComponent>(cutscene, "A").gameObjects = new[] { door };
            Action<SetUserControlStateToCutsceneCutsceneActionComponent>(cutscene, "Hold").resetStateOnCleanup = true;
            Action<SetTimeScaleCutsceneActionComponent>(cutscene, "Slow").timeScale = 0.5f;
            Action<SetSubtitlesTextCutsceneActionComponent>(cutscene, "Say").textKey = "restartquestion";
        });
        bool ended = false;
        cutscene.CutsceneEnded += (s, e) => ended = true;
        // One frame lets the loaded cutscene start before any action is fired.
        EngineHost.Step(0.02f);
        Assert.True(cutscene.IsRunning);

        // Hold goes first, and its resetStateOnCleanup set above is what puts the default control
        // state back at the end.
        cutscene.DoAction("Hold");
        cutscene.DoAction("A");
        cutscene.DoAction("Slow");
        cutscene.DoAction("Say");
        // The text key resolves to its localized line through the binding of the subtitles model.
        Assert.Equal("Restart the level?", root.GUIModelsManager.GetModel(GameGUIModels.CutsceneSubtitles).GetBinding<TextBinding>().Text);
        Assert.IsType<CutsceneUserControlState>(root.UserControlState);
        Assert.True(door.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        // Time scale 0.5 halves game time in Unity, so the 1 s clip is expected to outlast 1.5 s
        // of running and to be over after 2.1 s in total.
        EngineHost.Run(1.5f);
        Assert.False(ended);
        EngineHost.Run(0.6f);

        // Ending runs the cleanup: time scale is back to 1, the activateWhenFinished object is on,
        // control is default again and the cutscene's object is gone.
        Assert.True(ended);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(afterwards.activeSelf);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.Null(GameObject.Find("Intro"));
    }

    [Fact]
    public void ABehaviourChainWalksAGeneratedCharacterToItsPoint()
    {
        CutsceneControllerComponent cutscene = null;
        Transform point = null;
        GoToBehaviorChainSegmentComponent goTo = null;
        var root = EventsKit.Load(() =>
        {
            // The worker type is registered first so the generate action has a character type to
            // create.
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            cutscene = Cutscene("Walk", 30f);
            var generate = Action<GenerateCharacterCutsceneActionComponent>(cutscene, "Spawn");
            generate.characterType = CharacterType.MimsWorker;
            generate.registerCharacter = true;
            generate.nameToRegister = "Mim";
            generate.transform.position = new Vector3(-3.5f, 0f, -3.5f);
            var chain = Action<BehaviorChainCutsceneActionComponent>(cutscene, "Go");
            chain.registeredCharacterName = "Mim";
            goTo = chain.gameObject.AddComponent<GoToBehaviorChainSegmentComponent>();
            point = new GameObject("Point").transform;
            point.position = new Vector3(2.5f, 0f, 0.5f);
            goTo.target = point;
            goTo.successfulDistanceFromTarget = 0.5f;
            // The target at (2.5, 0, 0.5) is about 7.2 units from the spawn at (-3.5, 0, -3.5), a
            // distance the character must cover within the 8 s run below.
            chain.behaviorChainSegments = new IBehaviorChainSegmentComponent[] { goTo };
        });
        EngineHost.Step(0.02f);

        cutscene.DoAction("Spawn");
        cutscene.DoAction("Go");
        // The name registered by the generate action makes the character reachable through the
        // cutscene.
        var mim = (ICharacter)cutscene.GetObject("Mim");
        Vector3? arrivedAt = null;
        // Records the position at the moment the go-to segment ends, so the check sees the arrival
        // point and not a later position.
        goTo.Ended += (s, e) => arrivedAt = mim.Position;
        EngineHost.Run(8f);

        Assert.True(Vector3.Distance(arrivedAt.Value, point.position) < 0.5f, arrivedAt.ToString());
        // Stopping the cutscene destroys the character it generated.
        cutscene.Stop();
        Assert.True(mim.IsDestroyed);
    }

    [Fact]
    public void AnActivatedSubCutscenePausesItsParentUntilItEnds()
    {
        CutsceneControllerComponent cutscene = null, sub = null;
        EventsKit.Load(() =>
        {
            cutscene = Cutscene("Main", 1f);
            sub = Cutscene("Sub", 0.5f);
            // The sub cutscene starts inactive, so only the parent's action starts it.
            sub.gameObject.SetActive(false);
            Action<ActivateCutsceneCutsceneActionComponent>(cutscene, "Flashback").cutsceneObject = sub.gameObject;
        });
        EngineHost.Step(0.02f);

        // Activating the 0.5 s sub pauses the 1 s parent at once.
        cutscene.DoAction("Flashback");
        Assert.True(cutscene.IsPaused);
        EngineHost.Run(0.2f);
        Assert.True(sub.IsRunning);
        // 0.7 s in total outlasts the sub's clip; its end removes it and resumes the parent, which
        // then needs the 1.1 s run to finish.
        EngineHost.Run(0.5f);

        Assert.Null(GameObject.Find("Sub"));
        Assert.False(cutscene.IsPaused);
        Assert.True(cutscene.IsRunning);
        EngineHost.Run(1.1f);
        Assert.Null(GameObject.Find("Main"));
    }

    [Fact]
    public void CancelEndsACutsceneOnlyWhenItEndsOnCancel()
    {
        CutsceneControllerComponent kept = null, cancelled = null;
        EventsKit.Load(() =>
        {
            kept = Cutscene("Kept", 10f);
            cancelled = Cutscene("Cancelled", 10f);
            cancelled.endOnCancel = true;
        });
        EngineHost.Step(0.02f);

        // Escape is held for one frame and released on the next, a single press; only the cutscene
        // with endOnCancel ends, and the other keeps running.
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.Step(0.02f);
        EngineHost.SetKey(KeyCode.Escape, false);
        EngineHost.Step(0.02f);

        Assert.True(kept.IsRunning);
        Assert.Null(GameObject.Find("Cancelled"));
    }

    [Fact]
    public void PlacingTheChosenStructureOnItsCellResumesACutsceneWithoutAnIndicator()
    {
        var hut = StructuresKit.Hut();
        CutsceneControllerComponent cutscene = null;
        var root = EventsKit.Load(() =>
        {
            StructuresKit.PlacingButton(hut);
            Kit.Sounds(SoundName.ConstructionPlace);
            cutscene = Cutscene("Tutorial", 10f);
            var place = Action<PlacingSpecificStructureOnSpecificPlaceOnlyCutsceneActionComponent>(cutscene, "Place");
            place.x = 7;
            place.z = 8;
            place.structure = hut;
            // Orientation is not checked, so any rotation on cell (7, 8) counts.
            place.orientationIsImportnt = false;
        });
        EngineHost.Step(0.02f);
        // The action pauses the cutscene until the hut is placed.
        cutscene.DoAction("Place");
        Assert.True(cutscene.IsPaused);

        // Picks the hut through its placing button, then clicks cell (7, 8) as a player would; the
        // placed structure resumes the cutscene.
        root.GUIModelsManager.GetModel("Hut").GetBinding<IActionBinding>().DoAction();
        StructuresKit.Click(new Cell(7, 8));

        Assert.False(cutscene.IsPaused);
        Assert.NotNull(root.GridSystem.GetStructureAt(new Cell(7, 8)));
    }
}
