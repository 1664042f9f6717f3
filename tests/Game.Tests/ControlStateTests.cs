/*
 * Exercises the user control states by clicking and pressing keys in a menu level. Each test then
 * checks the root's state type, the worker's behaviour, the sounds played, messenger messages,
 * dialog and window text, and the time scale. Worker builds the shared scene for the selection
 * tests and returns the spawned character, and the clicks go through Kit. The menu tests start
 * from Escape, which opens the in-game menu and stops time, and a window's OK or the resume button
 * leads back from there.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Control states: selecting, ordering a character, the in-game menu and its windows, the main
/// menu and cutscene states.
/// </summary>
public class ControlStateTests : GameTest
{
    /// <summary>
    /// Loads the menu level with a worker prefab, strips its selection hook when asked, spawns the
    /// worker at (-3.5, 0, -3.5) and runs 0.5 s before returning it.
    /// </summary>
    private static ICharacter Worker(bool selectionAware = true)
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            var prefab = Kit.Character(CharacterType.MimsWorker, AIType.Worker);
            if (!selectionAware)
            {
                Object.DestroyImmediate(prefab.GetComponent<CharacterSelectionAwareComponent>());
            }
            Kit.Characters(prefab);
            Kit.Sounds(SoundName.ObjectSelect, SoundName.OrderError);
        });
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-3.5f, 0f, -3.5f));
        EngineHost.Run(0.5f);
        return worker;
    }

    private static void ClickOn(ICharacter character)
    {
        // Clicks 0.5 units above the agent root, not at the root itself.
        Kit.Click(character.AgentRoot.transform.position + Vector3.up * 0.5f);
    }

    [Fact]
    public void ClickingAWorkerThenAFreeCellWalksItThere()
    {
        var worker = Worker();
        var root = GameRoot.Instance;

        ClickOn(worker);
        Assert.IsType<CharacterSelectedUserControlState>(root.UserControlState);
        Assert.Equal(GameCursor.Walk, root.CursorsManager.GetCursor());

        var target = new Vector3(2.5f, 0f, -1.5f);
        Kit.Click(target);
        var order = Assert.IsType<GoToBehavior>(worker.AgentAI.Behavior);
        // Steps in 0.02 s ticks until the GoTo order is replaced or 10 s pass, which is at most
        // 500 steps. After that only x and z must lie within 0.3 of the target.
        for (float t = 0f; t < 10f && worker.AgentAI.Behavior == order; t += 0.02f)
        {
            EngineHost.Step(0.02f);
        }
        var position = worker.AgentRoot.transform.position;
        Assert.True(new Vector2(position.x - target.x, position.z - target.z).magnitude < 0.3f, position.ToString());
    }

    [Fact]
    public void CtrlOrdersAnAttackMoveABlockedCellAnErrorAndRightClickDeselects()
    {
        var worker = Worker();
        var root = GameRoot.Instance;
        ClickOn(worker);

        // Holding left Ctrl during the click must give an attack move instead of a walk.
        EngineHost.SetKey(KeyCode.LeftControl, true);
        Kit.Click(new Vector3(-0.5f, 0f, -3.5f));
        EngineHost.SetKey(KeyCode.LeftControl, false);
        Assert.IsType<AttackMoveBehavior>(worker.AgentAI.Behavior);

        var behavior = worker.AgentAI.Behavior;
        // A click at (4, 3, 4) must play the order error and keep the very same behaviour object.
        // A right click (button 1) then returns to the default state.
        Kit.Click(new Vector3(4f, 3f, 4f));
        Assert.True(GuiKit.Playing(SoundName.OrderError));
        Assert.Same(behavior, worker.AgentAI.Behavior);

        Kit.Click(new Vector3(2.5f, 0f, -1.5f), 1);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
    }

    [Fact]
    public void AnObjectWithoutSelectionHookOpensItsOrdersMenu()
    {
        var worker = Worker(false);
        // providers counts the provider-change messages. Clicking the same worker twice must send
        // only one. Clicking free ground must then set both the shown provider and the selection
        // to null.
        var providers = GuiKit.Count<ValueChangedMessage<IOrdersMenuModelProvider>>(MessangerMessage.OrdersMenuModelProviderChanged);
        IOrdersMenuModelProvider shown = null;
        Messenger.AddListener<ValueChangedMessage<IOrdersMenuModelProvider>>(MessangerMessage.OrdersMenuModelProviderChanged, m => shown = m.Value);
        GameObject selected = null;
        Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, m => selected = m.Value);

        ClickOn(worker);
        Assert.NotNull(shown);
        Assert.Same(worker.AgentRoot, selected);
        Assert.True(GuiKit.Playing(SoundName.ObjectSelect));
        ClickOn(worker);
        Assert.Equal(1, providers());

        Kit.Click(new Vector3(2.5f, 0f, -1.5f));
        Assert.Null(shown);
        Assert.Null(selected);
    }

    [Fact]
    public void EscapeThenExitThenYesLoadsTheMainMenu()
    {
        // menuMain is registered before loading, so the load that Yes triggers is built by
        // GuiKit.MainMenu. The exit button starts hidden.
        EngineHost.RegisterLevel("menuMain", GuiKit.MainMenu);
        GuiKit.Load(GuiKit.MenuLevel);
        var exit = GuiKit.Menu(GameGUIModels.InGameMenuExitButton).gameObject;
        Assert.False(exit.activeSelf);

        GuiKit.Press(KeyCode.Escape);
        Assert.True(exit.activeSelf);
        // Escape shows the menu and sets the time scale to 0.
        Assert.Equal(0f, Time.timeScale);
        Kit.Click(exit.transform);
        var dialog = Object.FindObjectOfType<DialogBoxManagerComponent>().dialogBox;
        Assert.Equal("Exit to the main menu?", dialog.textMesh.text);
        Kit.Click(dialog.yesButton);

        Assert.Equal("menuMain", Application.loadedLevelName);
        Assert.IsType<MainMenuUserControlState>(GameRoot.Instance.UserControlState);
        // After the switch, the first control of the HUD's hidden state must be inactive.
        Assert.False(Object.FindObjectOfType<HUDStateControllerComponent>().hiddenState.hiddenControls[0].gameObject.activeSelf);
    }

    [Fact]
    public void TheMenuResumesRestartsOnYesOnlyAndShowsTheControls()
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            // The controls window gets one page keyed RestartQuestion, so its shown text can be
            // checked against the known restart string.
            new GameObject("Controls").AddComponent<InGameMenuControlsInfoWindowDataProviderComponent>().controlsData.pages = new[]
            {
                new InfoWindowPageDataObject { textKey = "RestartQuestion" }
            };
        });
        var root = GameRoot.Instance;
        var dialog = Object.FindObjectOfType<DialogBoxManagerComponent>().dialogBox;
        GuiKit.Press(KeyCode.Escape);

        Kit.Click(GuiKit.Menu(GameGUIModels.InGameMenuRestartButton));
        Assert.Equal("Restart the level?", dialog.textMesh.text);
        // No must keep the same GameRoot instance and stay in the menu state.
        Kit.Click(dialog.noButton);
        Assert.Same(root, GameRoot.Instance);
        Assert.IsType<InGameMenuUserControlState>(root.UserControlState);

        Kit.Click(GuiKit.Menu(GameGUIModels.InGameMenuControlsButton));
        Assert.IsType<ControlsInformationUserControlState>(root.UserControlState);
        var info = Object.FindObjectOfType<InfoWindowManagerComponent>().infoWindow;
        Assert.Equal("Restart the level?", info.fullText.textObject.text);
        // OK on the controls window returns to the menu with time still stopped. Only Resume
        // brings the scale back to 1.
        Kit.Click(info.okButton);
        Assert.IsType<InGameMenuUserControlState>(root.UserControlState);
        Assert.Equal(0f, Time.timeScale);

        Kit.Click(GuiKit.Menu(GameGUIModels.InGameMenuResumeButton));
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheObjectivesAndIslandWindowsPauseUntilOk()
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            GuiKit.Button(GameGUIModels.ObjectivesInfoWindowOpen, new Vector3(-5f, 3f, 1f));
            GuiKit.Button(GameGUIModels.IslandInfoWindowOpen, new Vector3(5f, 3f, 1f));
        });
        var root = GameRoot.Instance;

        // Each window must pause the game while it is open, and its OK must unpause it.
        Kit.Click(GameObject.Find(GameGUIModels.ObjectivesInfoWindowOpen.ToString()).transform);
        Assert.IsType<ObjectivesWindowUserControlState>(root.UserControlState);
        Assert.True(root.IsGamePaused);
        Kit.Click(Object.FindObjectOfType<ObjectivesWindowManagerComponent>().objectivesWindow.okButton);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        Assert.False(root.IsGamePaused);

        Kit.Click(GameObject.Find(GameGUIModels.IslandInfoWindowOpen.ToString()).transform);
        Assert.IsType<IslandInfoWindowUserControlState>(root.UserControlState);
        Assert.True(root.IsGamePaused);
        Kit.Click(Object.FindObjectOfType<IslandInfoWindowManagerComponent>().islandInfoWindow.okButton);
        Assert.False(root.IsGamePaused);
    }

    [Fact]
    public void ACutsceneSetsTheCinematicHud()
    {
        GuiKit.Load(GuiKit.MenuLevel);
        var open = GameObject.Find(GameGUIModels.InGameMenuOpen.ToString()).GetComponent<ControlComponent>();
        // The cinematic HUD state is given the menu-open control to hide. The cutscene action,
        // called with null, must switch the state and deactivate that control.
        Object.FindObjectOfType<HUDStateControllerComponent>().cinematicState.hiddenControls = new[] { open };

        new GameObject("Cutscene").AddComponent<SetUserControlStateToCutsceneCutsceneActionComponent>().DoAction(null);
        Assert.IsType<CutsceneUserControlState>(GameRoot.Instance.UserControlState);
        Assert.False(open.gameObject.activeSelf);
    }
}
