using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// GUI objects the tests add to the example level, and the player's hand: clicks and key presses
/// through Input.
/// </summary>
public static class GuiKit
{
    /// <summary>
    /// A GUI button bound to a game model by its name provider, at a place of its own.
    /// </summary>
    public static ControlComponent Button(GameGUIModels model, Vector3 position)
    {
        var button = new GameObject(model.ToString()) { layer = ExampleLevel.GuiLayer };
        button.transform.position = position;
        button.AddComponent<BoxCollider>();
        button.AddComponent<GameGUIModelNameProviderComponent>().guiModelName = model;
        button.AddComponent<SimpleActionButtonControlComponent>();
        return button.AddComponent<ControlComponent>();
    }

    /// <summary>
    /// The example level with the in-game menu's buttons, shown by a HUD state controller only in the
    /// in-game menu, and the dialog box's No button beside its Yes button.
    /// </summary>
    public static void MenuLevel()
    {
        ExampleLevel.Build();
        UnityEngine.Object.FindObjectOfType<DialogBoxManagerComponent>().dialogBox.noButton.transform.position = new Vector3(2f, 0f, 0f);
        var info = UnityEngine.Object.FindObjectOfType<InfoWindowManagerComponent>().infoWindow;
        info.previousButton.transform.position = new Vector3(-2f, 0f, 0f);
        info.nextButton.transform.position = new Vector3(2f, 0f, 0f);
        var menu = new[]
        {
            Button(GameGUIModels.InGameMenuResumeButton, new Vector3(-3f, 3f, 0f)),
            Button(GameGUIModels.InGameMenuRestartButton, new Vector3(-1.5f, 3f, 0f)),
            Button(GameGUIModels.InGameMenuExitButton, new Vector3(0f, 3f, 0f)),
            Button(GameGUIModels.InGameMenuControlsButton, new Vector3(1.5f, 3f, 0f))
        };
        var open = Button(GameGUIModels.InGameMenuOpen, new Vector3(-5f, 3f, 3f));
        var hud = new GameObject("HUD").AddComponent<HUDStateControllerComponent>();
        hud.normalState.visibleControls = new[] { open };
        hud.normalState.hiddenControls = menu;
        hud.inGameMenuState.visibleControls = menu;
        hud.inGameMenuState.hiddenControls = new[] { open };
    }

    /// <summary>
    /// The example level with its main camera on a RaycastCameraComponent rig looking north and down.
    /// </summary>
    public static RaycastCameraComponent CameraRig(Vector3 position)
    {
        ExampleLevel.Build();
        var rig = new GameObject("CameraRig").AddComponent<RaycastCameraComponent>();
        rig.transform.position = position;
        rig.cameraRotationTransform = new GameObject("Rotation").transform;
        rig.cameraRotationTransform.parent = rig.transform;
        rig.cameraPitchTransform = new GameObject("Pitch").transform;
        rig.cameraPitchTransform.parent = rig.cameraRotationTransform;
        rig.cameraPitchTransform.localRotation = Quaternion.Euler(40f, 0f, 0f);
        var camera = GameObject.FindWithTag("MainCamera").transform;
        camera.parent = rig.cameraPitchTransform;
        camera.localPosition = Vector3.zero;
        camera.localRotation = Quaternion.identity;
        rig.movementSpeedUpAccelerations = rig.movementSpeedDownAccelerations = new[] { 4f };
        rig.heightSpeedUpAccelerations = rig.heightSpeedDownAccelerations = new[] { 4f };
        rig.obstaclesLayers = 1 << ExampleLevel.TerrainLayer;
        return rig;
    }

    /// <summary>
    /// A button of the in-game menu that MenuLevel made.
    /// </summary>
    public static ControlComponent Menu(GameGUIModels model)
    {
        return UnityEngine.Object.FindObjectOfType<HUDStateControllerComponent>().inGameMenuState.visibleControls.Single(c => c.name == model.ToString());
    }

    /// <summary>
    /// A main menu scene: root, camera, cursors and the component that enters the main menu
    /// state; its HUD hides the in-game menu button.
    /// </summary>
    public static void MainMenu()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("GameRoot").AddComponent<GameRootComponent>();
        var gui = new GameObject("GUI");
        gui.AddComponent<CursorsManagerComponent>();
        gui.AddComponent<SetUserControlStateToMainMenuStateComponent>();
        gui.AddComponent<HUDStateControllerComponent>().hiddenState.hiddenControls = new[] { Button(GameGUIModels.InGameMenuOpen, Vector3.zero) };
    }

    /// <summary>
    /// Whether a sound of the name is playing (the sound manager names its objects after the sound).
    /// </summary>
    public static bool Playing(SoundName name)
    {
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.name.EndsWith("_" + name));
    }

    public static void Load(Action build)
    {
        EngineHost.RegisterLevel("test", build);
        EngineHost.LoadLevel("test");
        EngineHost.Step(0.02f);
    }

    public static void Press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Step(0.02f);
        EngineHost.SetKey(key, false);
        EngineHost.Step(0.02f);
    }

    /// <summary>
    /// Counts the broadcasts of a message.
    /// </summary>
    public static Func<int> Count<T>(MessangerMessage message)
    {
        int count = 0;
        Messenger.AddListener<T>(message, m => count++);
        return () => count;
    }
}
