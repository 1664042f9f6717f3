/*
 * Template data for building a structure: prefab and ghost prefab, base masks and margin, overflow
 * and underflow limits, terrain alignment, random orientation and scale range, the outside-range
 * placement rule and the pathfinding tag.
 */
using UnityEngine;

public interface IStructurePrebuildData
{
    string Name { get; }
    GameObject Prefab { get; }

    float MaxOverflow { get; }
    float MaxUnderflow { get; }

    ValidityMask BasePlacementMask { get; }

    ValidityMask BaseUnwalkableMask { get; }

    ValidityMask BasePlacementMaskWithMargin { get; }

    int PlacementMargin { get; }

    bool AllignToTerrain { get; }
    Vector3 RandomOrientation { get; }
    float MinScale { get; }
    float MaxScale { get; }

    bool CanBePlacedOutsideRange { get; }

    uint PathfindingTag { get; }

    GameObject GhostPrefab { get; }
}
