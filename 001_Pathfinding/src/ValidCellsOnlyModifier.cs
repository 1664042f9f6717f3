/*
 * Trims a path's vector points to the leading run that stays connected and walkable for the path's
 * enabled tags.
 */
using System.Linq;
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class ValidCellsOnlyModifier : PathModifier
{
    public override void Apply( Path p, ModifierData source ) {
        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
        GridSystem gridSystem = GameRoot.Instance.GridSystem;
        uint enabledTags = (uint)p.enabledTags;

        List<Vector3> path = p.vectorPath;

        if( path.Count == 0 ) {
            return;
        }

        // An unwalkable first point empties the whole path.
        if( !gridSystem.IsWalkable( path.First(), enabledTags ) ) {
            path.Clear();
            return;
        }

        int lastConnectedValidCellIndex = 0;
        for( int i = 1 ; i < path.Count ; i++ ) {
            if( !gridSystem.IsConnectedAndWalkableTag( path[ i - 1 ], path[ i ], enabledTags ) ) {
                break;
            }
            lastConnectedValidCellIndex++;
        }

        // E.g. 5 points with the link from point 2 to point 3 broken: the loop stops at i=3 with
        // index 2, so 3 points are kept and 2 removed.
        int pathSize = lastConnectedValidCellIndex + 1;
        if( path.Count == pathSize ) {
            return;
        }
        path.RemoveRange( pathSize, path.Count - pathSize );
    }

    /// <summary>
    /// Reads all modifier data and writes only the vector path.
    /// </summary>
    public override ModifierData input {
        get {
            return ModifierData.All;
        }
    }

    public override ModifierData output {
        get {
            return ModifierData.VectorPath;
        }
    }
}
