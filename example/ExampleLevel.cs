/*
 * Builds a small playable level entirely in code: a camera, the game root with its layer masks, a
 * ground slab with one rock, an A* grid graph with its grid and cursor helpers, and a GUI object
 * that carries the notification, window, sound and text services. Build does it all in one pass.
 * The private helpers make the repeated pieces: Child makes a named child holding a component,
 * Window, Button and UIText build on Child, and TextNotification makes one notification prefab per
 * kind. The same layer constants feed both the colliders' layers and the masks given to the root,
 * the graph and the grid generator.
 */
using System;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: one small level built in code the way a scene would hold it (the main camera first,
/// then GameRootComponent, so that its Awake runs before every other game component's).
/// </summary>
public static class ExampleLevel
{
    public const string Name = "example";
    /// <summary>
    /// Shifted into masks below: 1 &lt;&lt; 8 = 256 for terrain, 1 &lt;&lt; 9 = 512 for
    /// selectables, 1 &lt;&lt; 10 = 1024 for the GUI.
    /// </summary>
    public const int TerrainLayer = 8;
    public const int SelectableLayer = 9;
    public const int GuiLayer = 10;
    /// <summary>
    /// Nodes per side of the grid graph at a node size of 1; the ground is made 4 units wider, 20
    /// by 20.
    /// </summary>
    public const int GridSize = 16;

    /// <summary>
    /// Builds the level's objects; their Awake runs when the builder returns (see EngineHost.Build).
    /// </summary>
    public static void Build()
    {
        // The MainCamera tag is what lets Camera.main find it.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        // Raised 14 and set 12 back, then pitched 50 degrees down; since tan 50° ≈ 1.19, the view
        // line meets y = 0 about 11.8 units ahead, close to the origin.
        camera.transform.position = new Vector3(0f, 14f, -12f);
        camera.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
        camera.AddComponent<AudioListener>();

        var root = new GameObject("GameRoot").AddComponent<GameRootComponent>();
        // Buttons made by Button sit on the GUI layer, so this GUI mask takes them in.
        root.selectingLayerMask = 1 << SelectableLayer;
        root.guiLayerMask = 1 << GuiLayer;

        var ground = new GameObject("Ground") { layer = TerrainLayer };
        ground.AddComponent<BoxCollider>().size = new Vector3(GridSize + 4f, 1f, GridSize + 4f);
        // The slab is one unit thick and lowered by half a unit, so its top face lies at y = 0.
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        var rock = new GameObject("Rock") { layer = TerrainLayer };
        rock.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 2f);
        // Raised by half its height of 3, so it stands on the ground from y = 0 to y = 3, well
        // above the graph's maxClimb of 1.
        rock.transform.position = new Vector3(4f, 1.5f, 4f);

        var pathfinding = new GameObject("A*").AddComponent<AstarPath>();
        // heightMask is the terrain layer, so the graph takes its heights from the ground and the
        // rock.
        pathfinding.graphs = new NavGraph[] { new GridGraph { width = GridSize, depth = GridSize, nodeSize = 1f, heightMask = 1 << TerrainLayer, maxClimb = 1f } };
        var grid = pathfinding.gameObject.AddComponent<GridGeneratorComponent>();
        // The grid generator and the cursor observer look only at the terrain layer, like the
        // graph.
        grid.targetLayers = 1 << TerrainLayer;
        grid.rayDistance = 250f;
        pathfinding.gameObject.AddComponent<TerrainCursorObserverComponent>().targetLayer = 1 << TerrainLayer;

        var gui = new GameObject("GUI");
        gui.AddComponent<SetGUICameraInCameraManagerComponent>().guiCamera = Child<Camera>("GUI Camera", gui);
        gui.AddComponent<CursorsManagerComponent>();
        gui.AddComponent<StructureSelectorComponent>();
        var notifications = gui.AddComponent<NotificationCenterComponent>();
        // Each notification kind gets its own prefab, named after the kind with Notification
        // appended.
        notifications.electricityNotificationPrefab = TextNotification("Electricity");
        notifications.psiNotificationPrefab = TextNotification("PSI");
        notifications.bioMassNotificationPrefab = TextNotification("BioMass");
        notifications.damageNotificationPrefab = TextNotification("Damage");
        notifications.healthNotificationPrefab = TextNotification("Health");
        notifications.staminaNotificationPrefab = TextNotification("Stamina");
        notifications.exhaustationNotificationPrefab = TextNotification("Exhaustation");
        notifications.exhaustedNotificationPrefab = TextNotification("Exhausted");
        notifications.adultNotificationPrefab = TextNotification("Adult");
        notifications.woundedNotificationPrefab = TextNotification("Wounded");
        notifications.immuneNotificationPrefab = TextNotification("Immune");
        notifications.localizeNotificationPrefab = TextNotification("Localize");
        notifications.dangerNotificationPrefab = TextNotification("Danger");

        // The dialog's text and its Yes and No buttons are children of the window, so they are
        // hidden along with it.
        var dialogBox = Window<DialogBoxComponent>("DialogBox", gui);
        dialogBox.textMesh = Child<TextMesh>("Text", dialogBox.gameObject);
        dialogBox.yesButton = Button("Yes", dialogBox.gameObject);
        dialogBox.noButton = Button("No", dialogBox.gameObject);
        gui.AddComponent<DialogBoxManagerComponent>().dialogBox = dialogBox;

        var infoWindow = Window<InfoWindowComponent>("InfoWindow", gui);
        infoWindow.fullText = UIText("FullText", infoWindow.gameObject);
        infoWindow.fullTextGameObject = infoWindow.fullText.gameObject;
        infoWindow.partialText = UIText("PartialText", infoWindow.gameObject);
        infoWindow.partialTextGameObject = infoWindow.partialText.gameObject;
        infoWindow.imageRenderer = Child<MeshRenderer>("Image", infoWindow.gameObject);
        infoWindow.pageCounterTextMesh = Child<TextMesh>("PageCounter", infoWindow.gameObject);
        infoWindow.previousButton = Button("Previous", infoWindow.gameObject);
        infoWindow.nextButton = Button("Next", infoWindow.gameObject);
        infoWindow.okButton = Button("Ok", infoWindow.gameObject);
        gui.AddComponent<InfoWindowManagerComponent>().infoWindow = infoWindow;

        var objectivesWindow = Window<ObjectivesWindowComponent>("ObjectivesWindow", gui);
        objectivesWindow.fullText = UIText("FullText", objectivesWindow.gameObject);
        objectivesWindow.fullTextGameObject = objectivesWindow.fullText.gameObject;
        objectivesWindow.partialText = UIText("PartialText", objectivesWindow.gameObject);
        objectivesWindow.partialTextGameObject = objectivesWindow.partialText.gameObject;
        objectivesWindow.imageRenderer = Child<MeshRenderer>("Image", objectivesWindow.gameObject);
        objectivesWindow.okButton = Button("Ok", objectivesWindow.gameObject);
        gui.AddComponent<ObjectivesWindowManagerComponent>().objectivesWindow = objectivesWindow;

        var islandWindow = Window<IslandInfoWindowComponent>("IslandInfoWindow", gui);
        // These anchors are bare children; for Transform, Child returns the one the new object
        // already has.
        islandWindow.pestsOrigin = Child<Transform>("PestsOrigin", islandWindow.gameObject);
        islandWindow.predatorsOrigin = Child<Transform>("PredatorsOrigin", islandWindow.gameObject);
        islandWindow.pestsRangeBegin = Child<Transform>("PestsRangeBegin", islandWindow.gameObject);
        islandWindow.pestsRangeEnd = Child<Transform>("PestsRangeEnd", islandWindow.gameObject);
        islandWindow.predatorsRangeBegin = Child<Transform>("PredatorsRangeBegin", islandWindow.gameObject);
        islandWindow.predatorsRangeEnd = Child<Transform>("PredatorsRangeEnd", islandWindow.gameObject);
        islandWindow.fruitsSmellProgressIndicator = Child<Transform>("FruitsSmell", islandWindow.gameObject);
        islandWindow.animalsSmellProgressIndicator = Child<Transform>("AnimalsSmell", islandWindow.gameObject);
        islandWindow.barMaterial = new Material((Shader)null);
        islandWindow.windTextMesh = Child<TextMesh>("Wind", islandWindow.gameObject);
        islandWindow.okButton = Button("Ok", islandWindow.gameObject);
        gui.AddComponent<IslandInfoWindowManagerComponent>().islandInfoWindow = islandWindow;

        gui.AddComponent<CharactersDropObjectManagerComponent>();

        var audioSourcePrefab = EngineHost.CreatePrefab("AudioSource");
        // Instances made from this prefab do not start playing on their own.
        audioSourcePrefab.AddComponent<AudioSource>().playOnAwake = false;
        // Only the default audio source type is registered.
        gui.AddComponent<SoundManagerComponent>().audioSources = new[]
        {
            new SoundManagerComponent.AudioSourceData { audioSourceType = AudioSourceType._default, audioSourcePrefab = audioSourcePrefab }
        };

        // Only en-US is listed, read from the Texts.en-US resource; Resources.Load returns null
        // when that asset is missing.
        gui.AddComponent<TextManagerTextLoaderComponent>().textsDataAssets = new[]
        {
            new TextManagerTextLoaderComponent.LocalizationData { languageCultureName = "en-US", textsDataFile = Resources.Load<TextAsset>("Texts.en-US") }
        };
    }

    /// <summary>
    /// A window of the GUI: inactive until shown.
    /// </summary>
    private static T Window<T>(string name, GameObject parent) where T : Component
    {
        var window = Child<T>(name, parent);
        // Deactivated at once, so the window and every child added to it afterwards stay hidden
        // until it is shown.
        window.gameObject.SetActive(false);
        return window;
    }

    private static T Child<T>(string name, GameObject parent) where T : Component
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        // A fresh GameObject holds only a Transform, so GetComponent finds something only when T
        // is Transform or one of its bases; any other T is added.
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }

    private static ControlComponent Button(string name, GameObject parent)
    {
        var button = Child<ControlComponent>(name, parent);
        button.gameObject.layer = GuiLayer;
        // Gives raycasts a unit box to hit on the button.
        button.gameObject.AddComponent<BoxCollider>();
        return button;
    }

    private static UITextSimpleValueComponent UIText(string name, GameObject parent)
    {
        var text = Child<UITextSimpleValueComponent>(name, parent);
        // The Text sits on the same object as the component that is handed it.
        text.textObject = text.gameObject.AddComponent<Text>();
        return text;
    }

    private static GameObject TextNotification(string name)
    {
        var prefab = EngineHost.CreatePrefab(name + "Notification");
        // Adding the TextMesh also brings a MeshRenderer, which the next line fetches to set its
        // material.
        prefab.AddComponent<ChangingColorTextNotificationComponent>().textMesh = prefab.AddComponent<TextMesh>();
        prefab.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        return prefab;
    }
}
