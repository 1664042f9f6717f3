using UnityEngine;

/// <summary>
/// Structure prefabs and the scene objects structures need, made as a level designer would set them.
/// </summary>
public static class StructuresKit
{
    /// <summary>
    /// A 1x1 structure prefab with its prebuild data; a ghost prefab is shown while it is being placed.
    /// </summary>
    public static GameObject Hut(string name = "Hut", bool canBePlacedOutsideRange = true)
    {
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<BoxCollider>();
        var data = prefab.AddComponent<StructurePrebuildDataComponent>();
        data.canBePlacedOutsideRange = canBePlacedOutsideRange;
        data.ghostPrefab = EngineHost.CreatePrefab(name + "Ghost");
        return prefab;
    }

    /// <summary>
    /// A construction yard that workers turn into the given structure in the given work seconds.
    /// </summary>
    public static GameObject Yard(GameObject structure, float constructionSeconds)
    {
        var prefab = EngineHost.CreatePrefab(structure.name + "Yard");
        prefab.AddComponent<ProxyStructurePrebuildDataProviderComponent>().structurePerefab = structure;
        var generator = prefab.AddComponent<ConstructionYardStructureGeneratorComponent>();
        generator.buildingToConstructPrefab = structure;
        generator.constructionMimsSeconds = constructionSeconds;
        var ghost = EngineHost.CreatePrefab(structure.name + "ConstructionGhost");
        ghost.AddComponent<Animation>();
        var ghostComponent = ghost.AddComponent<ConstructionGhostComponent>();
        ghostComponent.constructionState = Kit.Clip("constructionState", 1f);
        ghostComponent.constructionFadeOut = Kit.Clip("constructionFadeOut", 0.5f);
        // Held at its end, so that the ghost sees the fade-out finish (a Once clip rewinds when it ends).
        ghostComponent.constructionFadeOut.wrapMode = WrapMode.ClampForever;
        generator.constructionGhost = ghost;
        return prefab;
    }

    /// <summary>
    /// A scene object that places the structure on the cell when the level wakes.
    /// </summary>
    public static void Place(GameObject prefab, Cell cell, StructureOrientation orientation = StructureOrientation.Angle0)
    {
        var spot = new GameObject(prefab.name + "Spot").AddComponent<PlaceStructureComponent>();
        spot.transform.position = GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(cell);
        spot.structurePrefab = prefab;
        spot.orientation = orientation;
    }

    /// <summary>
    /// Names the prefab's technology and registers its prerequisites with a PSI cost, as a level holds them.
    /// </summary>
    public static void Price(GameObject prefab, TechnologyName technology, int psi)
    {
        prefab.AddComponent<TechnologyNameComponent>().technologyName = technology;
        var prerequisites = new GameObject(technology + "Prerequisites");
        prerequisites.AddComponent<TechnologyPrerequisitesRegisterationComponent>().technologyName = technology;
        prerequisites.AddComponent<PSICostComponent>().psi = psi;
    }

    /// <summary>
    /// Whether a sound of that name is playing.
    /// </summary>
    public static bool IsPlaying(SoundName name)
    {
        foreach (var source in Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying && source.clip.name == name.ToString())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The GUI button model that starts placing the structure, registered under the structure's name.
    /// </summary>
    public static void PlacingButton(GameObject structure)
    {
        var button = new GameObject(structure.name + "Button").AddComponent<StructurePlacingGUIModelComponent>();
        button.structurePrefab = structure;
        button.registerName = structure.name;
    }

    /// <summary>
    /// Clicks the terrain at the cell's centre through the mouse, as the player does.
    /// </summary>
    public static void Click(Cell cell)
    {
        Point(cell);
        Press(0);
    }

    /// <summary>
    /// Moves the mouse over the cell's centre.
    /// </summary>
    public static void Point(Cell cell)
    {
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(cell)));
        EngineHost.Step(0.02f);
    }

    /// <summary>
    /// Presses and releases a mouse button over the current mouse position.
    /// </summary>
    public static void Press(int button)
    {
        EngineHost.SetMouseButton(button, true);
        EngineHost.Step(0.02f);
        EngineHost.SetMouseButton(button, false);
        EngineHost.Step(0.02f);
    }
}
