/*
 * Input is driven through EngineHost's mouse and key state. GuiKit.Count listeners, registered
 * after the level loads, tally PerformAction, PerformSecondaryAction and CancelAction broadcasts.
 * Tests then check those counts and GameRoot's user control state.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Input: world clicks, GUI clicks, cancel and shortcuts through Input.
/// </summary>
public class InputTests : GameTest
{
    private static readonly Vector3 Ground = new Vector3(-3.5f, 0f, -3.5f);

    [Fact]
    public void AWorldClickSendsOnePerformActionAndAButtonClickNone()
    {
        GuiKit.Load(GuiKit.MenuLevel);
        var actions = GuiKit.Count<PerformActionMessage>(MessangerMessage.PerformAction);

        // The button is held across 0.1 s of frames instead of going through Kit.Click. The
        // terrain cursor point is then expected at the clicked ground x.
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(Ground));
        EngineHost.SetMouseButton(0, true);
        EngineHost.Run(0.1f);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step(0.02f);
        Assert.Equal(1, actions());
        Assert.Equal(Ground.x, GameRoot.Instance.TerrainCursorObserver.Point.x, 1);

        // The first name-provider button found is clicked; it opens the in-game menu, and the
        // action count must stay at 1.
        Kit.Click(Object.FindObjectOfType<GameGUIModelNameProviderComponent>().GetComponent<ControlComponent>());
        Assert.IsType<InGameMenuUserControlState>(GameRoot.Instance.UserControlState);
        Assert.Equal(1, actions());
    }

    [Fact]
    public void AClickAndEscapeInAMenuWithoutTerrainReachTheGame()
    {
        EngineHost.RegisterLevel(MenuKit.MainMenu, MenuKit.Menu(() => { }));
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);
        var actions = GuiKit.Count<PerformActionMessage>(MessangerMessage.PerformAction);
        var cancels = GuiKit.Count<CancelActionMessage>(MessangerMessage.CancelAction);

        // The menu level has no terrain, yet the click and the press of the config's first cancel
        // key must each reach the game once.
        Kit.Click(new Vector3(3f, 2f, 0f));
        EngineHost.SetKey(GameRoot.Instance.Config.CancelKeys[0], true);
        EngineHost.Step(0.02f);
        EngineHost.SetKey(GameRoot.Instance.Config.CancelKeys[0], false);
        EngineHost.Step(0.02f);

        Assert.Equal(1, actions());
        Assert.Equal(1, cancels());
    }

    [Fact]
    public void SecondaryActionNeedsTheMiddleButtonUpAndALockCancelsTheAction()
    {
        Loaded();
        var actions = GuiKit.Count<PerformActionMessage>(MessangerMessage.PerformAction);
        var secondary = GuiKit.Count<PerformActionMessage>(MessangerMessage.PerformSecondaryAction);

        // Two right-button clicks are made, the second with the middle button held. Only one
        // secondary action may result, and the zero asserted below shows neither click adds a
        // PerformAction.
        Kit.Click(Ground, 1);
        EngineHost.SetMouseButton(2, true);
        Kit.Click(Ground, 1);
        EngineHost.SetMouseButton(2, false);
        Assert.Equal(1, secondary());

        var locker = new GameObject("Lock").AddComponent<PerformingActionLockCutsceneActionComponent>();
        locker.supervisePerformActions = true;
        // With the lock taken and perform actions supervised, a left click must yield no
        // PerformAction.
        locker.Lock();
        Kit.Click(Ground);
        Assert.Equal(0, actions());
    }

    [Fact]
    public void EscapeOpensTheMenuUnlessADialogIsOpen()
    {
        var root = Loaded();
        // While the dialog is open, Escape must leave the default state. After Yes closes it,
        // Escape opens the in-game menu and the time scale drops to zero.
        root.DialogBoxManager.Show("?", DialogBoxButtons.Yes, b => { });
        GuiKit.Press(KeyCode.Escape);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);

        Kit.Click(Object.FindObjectOfType<DialogBoxComponent>().yesButton);
        GuiKit.Press(KeyCode.Escape);
        Assert.IsType<InGameMenuUserControlState>(root.UserControlState);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void AShortcutFiresItsButtonOnceWhileHeld()
    {
        GuiKit.Load(() =>
        {
            ExampleLevel.Build();
            GuiKit.Button(GameGUIModels.ObjectivesInfoWindowOpen, Vector3.up).gameObject
                .AddComponent<ActionShortcutForGUIModelBasedControlComponent>().shortcutKeys = new[] { KeyCode.Tab };
        });
        int opened = 0;
        GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.ObjectivesInfoWindowOpen).GetBinding<IActionBinding>().ActionTaken += (s, e) => opened++;

        // Tab stays down for 0.1 s of frames, yet the bound button's action must fire once and
        // open the objectives window.
        EngineHost.SetKey(KeyCode.Tab, true);
        EngineHost.Run(0.1f);
        Assert.Equal(1, opened);
        Assert.IsType<ObjectivesWindowUserControlState>(GameRoot.Instance.UserControlState);
    }
}
