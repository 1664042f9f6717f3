/*
 * Each test builds its scene inside GuiKit.Load, which registers the build action as a level,
 * loads it and steps one 0.02 s frame. It then acts as the player through EngineHost and Kit:
 * clicks, key presses, mouse moves and timed runs. It asserts on GUI models, their bindings,
 * controls and GameRoot state. Objects made inside the build lambda are captured into locals
 * declared before Load, so the assertions can reach them once the level has loaded. Kit.Click aims
 * through Camera.main, so every clicked target must have a collider the main camera can reach.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The GUI: models and their bindings, the orders menu, tooltips, dialog box, windows,
/// notifications, time-scale buttons, select-next models; the loader's progress text and sliders.
/// </summary>
public class GuiTests : GameTest
{
    /// <summary>
    /// The in-game menu's open button, which MenuLevel sets as the single visible control of the
    /// normal HUD state; it needs MenuLevel's HUDStateControllerComponent to be in the scene.
    /// </summary>
    private static ControlComponent Open
    {
        get { return Object.FindObjectOfType<HUDStateControllerComponent>().normalState.visibleControls[0]; }
    }

    [Fact]
    public void ControlsFollowTheirModelsAndNamesAreUnique()
    {
        TextMesh workers = null;
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            // Registers the worker prefab with the characters creator, along with the technology
            // data, so that Kit.Spawn can create a worker later.
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            workers = new GameObject("Workers").AddComponent<TextMesh>();
            // A text control bound to the MimsWorkersCount model through the name provider, so its
            // TextMesh shows the model's text.
            workers.gameObject.AddComponent<GameGUIModelNameProviderComponent>().guiModelName = GameGUIModels.MimsWorkersCount;
            workers.gameObject.AddComponent<TextControlComponent>();
            workers.gameObject.AddComponent<ControlComponent>();
        });
        var root = GameRoot.Instance;
        var model = (BaseControlGUIModel)root.GUIModelsManager.GetModel(GameGUIModels.InGameMenuOpen);

        // Turning off the model's enabled binding must reach the control: a click on it registers
        // as a hover, but the user control state stays the default one.
        model.EnabledBinding.Enabled = false;
        Assert.False(Open.Enabled);
        Kit.Click(Open);
        Assert.True(model.HoveredBinding.Hovered);
        Assert.IsType<DefaultUserControlState>(root.UserControlState);
        // Hiding the model through its visible binding deactivates the control's game object, not
        // just its renderer.
        model.VisibleBinding.Visible = false;
        Assert.False(Open.gameObject.activeSelf);

        Kit.Spawn(CharacterType.MimsWorker, Vector3.zero);
        // One frame lets the count text refresh; with one worker spawned it reads "1".
        EngineHost.Step(0.02f);
        Assert.Equal("1", workers.text);
        // Model names are unique, so registering a second model under a name already in use throws
        // GameException.
        Assert.Throws<GameException>(() => root.GUIModelsManager.RegisterModel(GameGUIModels.MimsWorkersCount, new GUIModel()));
    }

    /// <summary>
    /// The place of the orders menu's cancel button, used both to create it and to click it.
    /// </summary>
    private static readonly Vector3 Cancel = new Vector3(5f, 3f, -3f);

    [Fact]
    public void TheOrdersMenuBindsTheSelectedCharactersItemsToItsProxies()
    {
        ProxyGUIModelComponent[] proxies = null;
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            var prefab = Kit.Character(CharacterType.MimsWorker, AIType.Worker);
            // This display name is what the caption proxy must show once the worker is selected.
            prefab.GetComponent<AnimalModelComponent>().characterDisplayName = "Worker";
            Kit.Characters(prefab);
            var menu = new GameObject("OrdersMenu");
            // The collapsible model is registered as "OrdersMenu", and the orders menu finds it by
            // that same name; it starts collapsed.
            var collapse = menu.AddComponent<CollapsibleControlGUIModelComponent>();
            collapse.registerName = "OrdersMenu";
            collapse.initiallyCollapsed = true;
            menu.AddComponent<OrdersMenuModelGUIComponent>().collapseGUIModelName = "OrdersMenu";
            // The assertions read the proxies by index, so this order matters: index 3 is the
            // caption and index 5 is the one expected to stay unbound.
            proxies = new[] { "CharacterHealth", "CharacterEnergy", "CharacterBackground", "OrdersMenuCaption", "OrdersMenuCancel", "IsAutonomous" }.Select(name =>
            {
                var proxy = new GameObject(name).AddComponent<ProxyGUIModelComponent>();
                proxy.registerName = name;
                proxy.transform.parent = menu.transform;
                return proxy;
            }).ToArray();
            var caption = proxies[3].gameObject;
            caption.AddComponent<TextMesh>();
            // The caption's text control names its model after the proxy, so its text comes
            // through whatever model the proxy is bound to.
            caption.AddComponent<TextControlComponent>().registeredGUIModelName = caption.name;
            caption.AddComponent<ControlComponent>();
            // The button has no model of its own; its action button is registered under the cancel
            // proxy's name, so a click runs the action that the proxy is currently bound to.
            GuiKit.Button(GameGUIModels.undefined, Cancel).GetComponent<SimpleActionButtonControlComponent>().registeredGUIModelName = "OrdersMenuCancel";
        });
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-3.5f, 0f, -3.5f));
        var collapsed = GameRoot.Instance.GUIModelsManager.GetModel("OrdersMenu").GetBinding<IOnOffBinding>();
        EngineHost.Step(0.02f);

        // The click aims half a unit above the agent root to hit the capsule, whose centre sits at
        // 0.5 and whose height is 1.
        Kit.Click(worker.AgentRoot.transform.position + Vector3.up * 0.5f);
        Assert.True(collapsed.IsOn);
        Assert.Equal(new[] { true, true, true, true, true, false }, proxies.Select(p => p.ProxyGUIModel.IsBinded));
        Assert.Equal("Worker", proxies[3].GetComponent<TextMesh>().text);

        // Cancelling must return the default control state, switch the menu binding off and unbind
        // every proxy.
        Kit.Click(Cancel);
        Assert.IsType<DefaultUserControlState>(GameRoot.Instance.UserControlState);
        Assert.False(collapsed.IsOn);
        Assert.All(proxies, p => Assert.False(p.ProxyGUIModel.IsBinded));
    }

    [Fact]
    public void AProxyControlFollowsTheVisibilityOfTheModelItIsBoundTo()
    {
        ProxyGUIModelComponent proxy = null;
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            proxy = new GameObject("Proxy").AddComponent<ProxyGUIModelComponent>();
            proxy.registerName = "Proxy";
            proxy.gameObject.AddComponent<ControlComponent>();
            proxy.gameObject.AddComponent<ProxyGUIModelControlVisibilityComponent>();
        });
        var control = proxy.GetComponent<ControlComponent>();
        // The shown model carries a visible binding set to true; the hidden model's binding keeps
        // its default value, which the last assertion expects to be false.
        var visible = new VisibleBinding { Visible = true };
        var shown = new GUIModel();
        shown.Bindings.Add(visible);
        var hidden = new GUIModel();
        hidden.Bindings.Add(new VisibleBinding());
        // With no model bound, the proxy control is not visible.
        Assert.False(control.Visible);

        proxy.ProxyGUIModel.CurrentGUIModel = shown;
        Assert.True(control.Visible);
        // The control follows later changes of the bound binding, not only its value at the moment
        // of binding.
        visible.Visible = false;
        Assert.False(control.Visible);
        visible.Visible = true;
        Assert.True(control.Visible);
        // Rebinding to another model drops the old binding, so the control now follows the hidden
        // model.
        proxy.ProxyGUIModel.CurrentGUIModel = hidden;
        Assert.False(control.Visible);
    }

    [Fact]
    public void ATooltipShowsAfterTheHoverTimeAndGoesOnExit()
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            // The tooltip prefab, which the displayer instantiates once the hover time has passed.
            var prefab = EngineHost.CreatePrefab("ToolTip");
            var caption = new GameObject("Caption").AddComponent<TextMesh>();
            caption.transform.parent = prefab.transform;
            prefab.AddComponent<ToolTipSimpleComponent>().caption = caption;
            var tip = Open.gameObject.AddComponent<ToolTipDisplayerComponent>();
            tip.toolTipPrefab = prefab;
            tip.hoverTime = 0.5f;
            tip.useProvidedToolTipData = true;
            tip.toolTipData.caption = "Hint";
            // Technology texts are turned off so the caption comes from the provided data
            // ("Hint").
            tip.toolTipData.captionTextFromTechnology = tip.toolTipData.informationTextFromTechnology = false;
        });

        // The mouse rests on the open button: 0.4 s is under the 0.5 s hover time, so no tooltip
        // yet; after 0.2 s more (0.6 s in all) exactly one tooltip is shown.
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(Open.transform.position));
        EngineHost.Run(0.4f);
        Assert.Empty(Object.FindObjectsOfType<ToolTipSimpleComponent>());
        EngineHost.Run(0.2f);
        Assert.Equal("Hint", Object.FindObjectsOfType<ToolTipSimpleComponent>().Single().caption.text);

        // Moving the mouse to the screen origin leaves the button, and within 0.1 s the tooltip is
        // gone.
        EngineHost.SetMousePosition(Vector3.zero);
        EngineHost.Run(0.1f);
        Assert.Empty(Object.FindObjectsOfType<ToolTipSimpleComponent>());
    }

    [Fact]
    public void TheDialogShowsItsButtonsAndCallsTheReceiverOnce()
    {
        GuiKit.Load(GuiKit.MenuLevel);
        var manager = GameRoot.Instance.DialogBoxManager;
        var dialog = Object.FindObjectOfType<DialogBoxManagerComponent>().dialogBox;
        var answers = new System.Collections.Generic.List<DialogBoxButtons>();

        // A dialog with only Yes must hide its No button.
        manager.Show("Sure?", DialogBoxButtons.Yes, answers.Add);
        Assert.True(manager.IsDialogBoxVisible);
        Assert.Equal("Sure?", dialog.textMesh.text);
        Assert.False(dialog.noButton.gameObject.activeSelf);
        // The second click comes after the dialog has closed, so the receiver must still have been
        // called exactly once.
        Kit.Click(dialog.yesButton);
        Kit.Click(dialog.yesButton);

        Assert.Equal(new[] { DialogBoxButtons.Yes }, answers);
        Assert.False(manager.IsDialogBoxVisible);
    }

    [Fact]
    public void TheInfoWindowPagesItsDataAndTheIslandWindowOpensAfterIt()
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            // One info window with three pages; the text keys are resolved through the text
            // manager, and only the third page has an image.
            new GameObject("Intro").AddComponent<ShowInfoWindowsSequenceComponent>().infoWindowDataSequence = new[]
            {
                new InfoWindowDataObject { pages = new[]
                {
                    new InfoWindowPageDataObject { textKey = "RestartQuestion" },
                    new InfoWindowPageDataObject { textKey = "ExitToMainMenuQuestion" },
                    new InfoWindowPageDataObject { textKey = "ClickToContinue", image = new Material((Shader)null) }
                } }
            };
        });
        var window = Object.FindObjectOfType<InfoWindowManagerComponent>().infoWindow;

        // On the first page the counter reads "1/3" and there is no previous button.
        Assert.Equal("1/3", window.pageCounterTextMesh.text);
        Assert.False(window.previousButton.gameObject.activeSelf);
        Assert.Equal("Restart the level?", window.fullText.textObject.text);
        // Two Next clicks reach page 3, where Next is hidden, Previous is shown, and the image
        // page uses the partial text in place of the full text.
        Kit.Click(window.nextButton);
        Kit.Click(window.nextButton);
        Assert.Equal("3/3", window.pageCounterTextMesh.text);
        Assert.False(window.nextButton.gameObject.activeSelf);
        Assert.True(window.previousButton.gameObject.activeSelf);
        Assert.True(window.partialTextGameObject.activeSelf && !window.fullTextGameObject.activeSelf);
        Kit.Click(window.okButton);
        Assert.False(window.gameObject.activeSelf);

        // Runs the island window's open action directly; the game stays paused until that window's
        // OK is clicked.
        GameRoot.Instance.GUIModelsManager.GetModel(GameGUIModels.IslandInfoWindowOpen).GetBinding<IActionBinding>().DoAction();
        Assert.True(GameRoot.Instance.IsGamePaused);
        Kit.Click(Object.FindObjectOfType<IslandInfoWindowManagerComponent>().islandInfoWindow.okButton);
        Assert.False(GameRoot.Instance.IsGamePaused);
    }

    [Fact]
    public void NotificationsFollowTheirPointOnTheGuiCamera()
    {
        Camera gui = null;
        GuiKit.Load(() =>
        {
            // Only the example level, without MenuLevel, plus an orthographic GUI camera at x =
            // 100, drawn after the main camera and registered with the camera manager.
            ExampleLevel.Build();
            gui = new GameObject("GUI Camera").AddComponent<Camera>();
            gui.orthographic = true;
            gui.depth = 1f;
            gui.cullingMask = 1 << ExampleLevel.GuiLayer;
            gui.transform.position = new Vector3(100f, 0f, 0f);
            gui.gameObject.AddComponent<SetGUICameraInCameraManagerComponent>().guiCamera = gui;
        });
        var center = GameRoot.Instance.NotificationCenter;
        var seen = center.GetDamageNotification(new Vector3Wrapper(new Vector3(2f, 1f, 3f)), "5");
        // The second notification's point is one that the final assertion expects to leave the
        // notification inactive.
        var behind = center.GetDamageNotification(new Vector3Wrapper(new Vector3(0f, 20f, -30f)), "5");
        EngineHost.Step(0.02f);

        // The notification is placed on the GUI camera so that its viewport x and y match, to
        // three decimals, where the main camera sees the world point.
        var onGui = gui.WorldToViewportPoint(seen.GameObject.transform.position);
        var onWorld = Camera.main.WorldToViewportPoint(new Vector3(2f, 1f, 3f));
        Assert.Equal(onWorld.x, onGui.x, 3);
        Assert.Equal(onWorld.y, onGui.y, 3);
        Assert.False(behind.GameObject.activeSelf);
    }

    [Fact]
    public void TimeScaleButtonsSwitchTheSpeedAndPauseKeepsIt()
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            // Registers the three time-scale models; the button at (3, 3, 3) is bound to
            // TimeScale2.
            new GameObject("Speeds").AddComponent<TimeScaleGUIModelsComponent>();
            GuiKit.Button(GameGUIModels.TimeScale2, new Vector3(3f, 3f, 3f));
        });
        var switches = new[] { GameGUIModels.TimeScale1, GameGUIModels.TimeScale2, GameGUIModels.TimeScale3 }
            .Select(m => GameRoot.Instance.GUIModelsManager.GetModel(m).GetBinding<IOnOffBinding>()).ToArray();
        // The first speed starts switched on.
        Assert.Equal(new[] { true, false, false }, switches.Select(s => s.IsOn));

        // The click sets Time.timeScale to 2 and leaves only the second switch on.
        Kit.Click(new Vector3(3f, 3f, 3f));
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal(new[] { false, true, false }, switches.Select(s => s.IsOn));
        // Two Escape presses, each a frame down and a frame up, must leave the chosen scale of 2
        // in place.
        GuiKit.Press(KeyCode.Escape);
        GuiKit.Press(KeyCode.Escape);
        Assert.Equal(2f, Time.timeScale);
    }

    [Fact]
    public void SelectNextWorkerCyclesThroughTheWorkers()
    {
        GuiKit.Load(() =>
        {
            GuiKit.MenuLevel();
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            GuiKit.Button(GameGUIModels.SelectNextWorker, new Vector3(3f, 3f, 3f));
        });
        var workers = new[] { Kit.Spawn(CharacterType.MimsWorker, new Vector3(-3.5f, 0f, -3.5f)), Kit.Spawn(CharacterType.MimsWorker, new Vector3(-1.5f, 0f, -3.5f)) };
        EngineHost.Step(0.02f);

        // Three clicks on the select-next button; each must leave a
        // CharacterSelectedUserControlState, or the cast throws.
        var selected = Enumerable.Range(0, 3).Select(i =>
        {
            Kit.Click(new Vector3(3f, 3f, 3f));
            return ((CharacterSelectedUserControlState)GameRoot.Instance.UserControlState).Character;
        }).ToArray();
        // The selection cycles in spawn order and wraps around: worker 0, worker 1, then worker 0
        // again.
        Assert.Equal(new[] { workers[0], workers[1], workers[0] }, selected);
    }

    [Fact]
    public void TheLoaderShowsItsProgressWithoutAProgressText()
    {
        TextMesh text = null;
        // Built with EngineHost.Build rather than GuiKit.Load. The loader starts loading in its
        // Start, so one frame both loads ExampleLevel and updates the text.
        EngineHost.Build(() =>
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("GameRoot").AddComponent<GameRootComponent>();
            text = new GameObject("Progress").AddComponent<TextMesh>();
            var loader = new GameObject("Loader").AddComponent<LoadLevelComponent>();
            loader.sceneLoadMethod = SceneLoadMethod.Start;
            loader.levelName = ExampleLevel.Name;
            var progress = text.gameObject.AddComponent<LoadLevelProgressComponent>();
            progress.textMesh = text;
            progress.loadLevelComponent = loader;
        });
        EngineHost.Step(0.02f);

        // Only the start is checked; after that single frame the progress has reached 100.
        Assert.StartsWith("Loading... 100", text.text);
        Assert.Equal(ExampleLevel.Name, Application.loadedLevelName);
    }

    [Fact]
    public void DraggingAFlatSliderSetsItsValue()
    {
        SimpleSliderComponent slider = null;
        GuiKit.Load(() =>
        {
            ExampleLevel.Build();
            // The track runs from x = -2 to x = 2 at y = 2, and a 4-wide collider covers it.
            slider = new GameObject("Volume").AddComponent<SimpleSliderComponent>();
            slider.transform.position = new Vector3(0f, 2f, 0f);
            slider.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 0.5f);
            slider.begin = new GameObject("Begin").transform;
            slider.begin.position = new Vector3(-2f, 2f, 0f);
            slider.end = new GameObject("End").transform;
            slider.end.position = new Vector3(2f, 2f, 0f);
            slider.slider = new GameObject("Knob").transform;
        });

        // Pressed at the centre and dragged to x = 1, the value becomes (1 - (-2)) / 4 = 0.75, and
        // the knob follows to x = 1.
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(slider.transform.position));
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step(0.02f);
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(1f, 2f, 0f)));
        EngineHost.Step(0.02f);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step(0.02f);

        Assert.Equal(0.75f, slider.Value.Value, 2);
        Assert.Equal(1f, slider.slider.position.x, 2);
    }

    [Fact]
    public void AFollowUpDialogShownFromTheReceiverGetsItsOwnAnswer()
    {
        GuiKit.Load(GuiKit.MenuLevel);
        var manager = GameRoot.Instance.DialogBoxManager;
        var dialog = Object.FindObjectOfType<DialogBoxManagerComponent>().dialogBox;
        var answers = new System.Collections.Generic.List<DialogBoxButtons>();

        // The receiver ignores the first answer and opens a second dialog. Closing the first
        // dialog must not hide the second, and only the second answer, No, is recorded.
        manager.Show("Sure?", DialogBoxButtons.Yes | DialogBoxButtons.No, b => manager.Show("Really?", DialogBoxButtons.Yes | DialogBoxButtons.No, answers.Add));
        Kit.Click(dialog.yesButton);
        Assert.Equal("Really?", dialog.textMesh.text);
        Kit.Click(dialog.noButton);

        Assert.Equal(new[] { DialogBoxButtons.No }, answers);
    }

    /// <summary>
    /// Builds a control whose model comes from SimpleGUIModelProviderComponent, adds the decorator,
    /// configures it inside the build action before the first frame, then steps once so the
    /// decorator applies its material.
    /// </summary>
    private static Renderer DecoratedButton<T>(GUIModel model, System.Action<T> set) where T : MonoBehaviour
    {
        Renderer renderer = null;
        GuiKit.Load(() =>
        {
            ExampleLevel.Build();
            var go = new GameObject("Button");
            renderer = go.AddComponent<MeshRenderer>();
            go.AddComponent<ControlComponent>();
            go.AddComponent<SimpleGUIModelProviderComponent>().GUIModel = model;
            set(go.AddComponent<T>());
        });
        EngineHost.Step(0.02f);
        return renderer;
    }

    [Fact]
    public void AProgressingButtonWritesProgressOnItsOwnMaterialOnly()
    {
        var off = new Material((Shader)null) { name = "Off" };
        // The progress starts below zero, then changes to 0.5 after the button is built.
        var progress = new SimpleProgress { ProgressValue = -1f };
        var model = new GUIModel();
        model.Bindings.Add(new OnOffBinding());
        model.Bindings.Add(new ProgressBasedProgressBinding(progress));
        var renderer = DecoratedButton<OnOffProgressingEnabledDisabledHoveredDecoratorComponent>(model, d =>
        {
            d.onEnabledMaterials.on = new Material((Shader)null) { name = "On" };
            d.onEnabledMaterials.off = off;
        });

        progress.ProgressValue = 0.5f;

        // The shared Off material must not gain a _Progress property; the renderer must hold a
        // material of its own that has one.
        Assert.False(off.HasProperty("_Progress"));
        Assert.True(renderer.sharedMaterial.HasProperty("_Progress"));
    }

    [Fact]
    public void AnOrdersMenuButtonWithNoProgressShowsItsEnabledMaterial()
    {
        var enabled = new Material((Shader)null) { name = "Enabled" };
        // An unbound ProxyGUIModel has no progress, so the decorator must show the enabled
        // material rather than the progressing one.
        var renderer = DecoratedButton<ProgressingDisabledHoveredEnabledDecoratorComponent>(new ProxyGUIModel(), d =>
        {
            d.onEnabledMaterial = d.onHoverMaterial = d.onDisabledMaterial = enabled;
            d.onProgressingMaterial = new Material((Shader)null) { name = "Progressing" };
        });

        Assert.Same(enabled, renderer.sharedMaterial);
    }
}
