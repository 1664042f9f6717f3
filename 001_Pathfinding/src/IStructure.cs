/*
 * Placeable building on the cell grid. It exposes placement, walkability and margin masks, the
 * cells around its footprint and their graph, an orders menu, a level and demolition. It is
 * stepped by both frame time and fixed-step time.
 */
using UnityEngine;
using System;

public interface IStructure : IDestroyable, IDestroyed
{
    event EventHandler<ValueChangedEventArgs<int>> LevelChanged;

    string Name { get; }
    IStructurePrebuildData PrebuildData { get; }
    GameObject GameObject { get; }
    Cell Cell { get; }
    StructureOrientation StructureOrientation { get; }
    ValidityMask PlacementMask { get; }
    ValidityMask UnwalkableMask { get; }

    ValidityMask WalkableMask { get; }

    ValidityMask PlacementMaskWithMargin { get; }

    Cell[] CellsAroundPlacementMask { get; }

    CellsGraphs CellsAroundPlacementMaskGraph { get; }

    IOrdersMenuModelProvider OrdersMenuModelProvider { get; }

    bool IsPlaced { get; }

    Cell[] OccupiedCells { get; }

    Transform Transform { get; }
    Vector3 Position { get; }
    Quaternion Rotation { get; }

    /// <summary>
    /// Placement data is bound to an anchor cell and removed again with ClearPlacementData.
    /// </summary>
    void SetPlacementData(Cell cell);
    void ClearPlacementData();

    void Update(float dTime);
    void FixedUpdate(float dTime);

    int Level { get; set; }

    /// <summary>
    /// The demolition action can be replaced from outside.
    /// </summary>
    Action DemolishionExecutor { get; set; }

    void Demolish();
}
