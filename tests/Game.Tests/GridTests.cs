/*
 * Checks the terrain and movement grids and the helpers that query them, on the example level or
 * on a variant with a gap in the ground. LoadedWithHole registers and loads that variant: it
 * shrinks the ground box and adds a second terrain box so that world x from 0 to 2 is left empty.
 * Most tests read TerrainGrid, MovementGrid and GridSystem from the loaded game root and call the
 * static MovementUtils and MathUtils. The ValidityMask test needs no level.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The grids built from the ground and the queries the game asks them.
/// </summary>
public class GridTests : GameTest
{
    /// <summary>
    /// The example level with a gap across the ground at cells x 8 and 9 (world x 0 to 2).
    /// </summary>
    private static GameRoot LoadedWithHole()
    {
        EngineHost.RegisterLevel("hole", () =>
        {
            ExampleLevel.Build();
            var ground = GameObject.Find("Ground");
            // The ground is 10 wide and centred at x -5, so it spans x -10 to 0; the far box is 8
            // wide at x 6, so it spans 2 to 10.
            ground.GetComponent<BoxCollider>().size = new Vector3(10f, 1f, 20f);
            ground.transform.position = new Vector3(-5f, -0.5f, 0f);
            var farSide = new GameObject("FarGround") { layer = ExampleLevel.TerrainLayer };
            farSide.AddComponent<BoxCollider>().size = new Vector3(8f, 1f, 20f);
            farSide.transform.position = new Vector3(6f, -0.5f, 0f);
        });
        EngineHost.LoadLevel("hole");
        EngineHost.Step(0.02f);
        return GameRoot.Instance;
    }

    [Fact]
    public void GroundWithAHoleAndARockGivesUnusedInvalidAndValidCells()
    {
        var root = LoadedWithHole();
        var grid = root.TerrainGrid;

        Assert.True(grid.IsCellUnused(new Cell(8, 3)));
        Assert.True(grid.IsCellUnused(new Cell(9, 3)));
        // Cells 8 and 9 have centres at world x 0.5 and 1.5, inside the gap, so they are unused
        // and not walkable.
        Assert.False(root.MovementGrid.IsWalkable(new Cell(8, 3)));
        Assert.True(grid.IsCellInvalid(new Cell(11, 11)));
        Assert.False(root.MovementGrid.IsWalkable(new Cell(12, 12)));
        Assert.True(grid.IsCellValid(new Cell(2, 2)));
        Assert.True(root.MovementGrid.IsWalkable(new Cell(2, 2)));

        Cell cell;
        // The point (-5.5, 3.5) is the centre of cell (2, 11), since a cell's centre lies 7.5
        // below its index on each axis.
        Assert.True(grid.GetCellAtPoint(new Vector3(-5.5f, 0f, 3.5f), out cell));
        Assert.Equal(new Cell(2, 11), cell);
        // World x 20 lies past the far ground, which ends at x 10, so no cell is found.
        Assert.False(grid.GetCellAtPoint(new Vector3(20f, 0f, 0f), out cell));
    }

    [Fact]
    public void WalkabilityAndConnectionsFollowTheNodes()
    {
        var root = LoadedWithHole();
        var grid = root.GridSystem;
        // With every bit set, a node passes whatever tag it carries.
        uint everyTag = uint.MaxValue;

        Assert.True(grid.IsConnectedAndWalkableTag(new Cell(2, 2), new Cell(3, 3), everyTag));
        // Cell (7, 2) is on the ground, but its neighbour (8, 2) lies in the gap.
        Assert.False(grid.IsConnectedAndWalkableTag(new Cell(7, 2), new Cell(8, 2), everyTag));
        // A mask of only bit 1 rejects cell (2, 2), which is walkable under the full mask.
        Assert.False(grid.IsWalkable(new Cell(2, 2), 1u << 1));

        var hut = new StructurePrebuildData(EngineHost.CreatePrefab("Hut"), null);
        Assert.True(grid.IsPlacementValid(hut, new Cell(3, 3), StructureOrientation.smallestAngle));
        // The same hut fits at (3, 3) but neither over the gap nor at (12, 12), the cell found
        // unwalkable above.
        Assert.False(grid.IsPlacementValid(hut, new Cell(8, 3), StructureOrientation.smallestAngle));
        Assert.False(grid.IsPlacementValid(hut, new Cell(12, 12), StructureOrientation.smallestAngle));

        root.MovementGrid.SetWalkability(new Cell(2, 2), false, false, true);
        Assert.False(grid.IsWalkable(new Cell(2, 2)));
        // Releasing the cell restores the walkability that the previous call removed.
        root.MovementGrid.ReleaseWalkability(new Cell(2, 2), true);
        Assert.True(grid.IsWalkable(new Cell(2, 2)));
    }

    [Fact]
    public void ValidityMaskRotatesWithItsPivotAndGrowsAMargin()
    {
        // A 3 by 5 all-valid mask with its pivot at (1, 0), and the pivot cell marked Invalid, so
        // the rotation can be followed.
        var mask = new ValidityMask(3, 5, CellState.Valid, new Cell(1, 0));
        mask.mask[1, 0] = CellState.Invalid;

        var turned = mask.Copy();
        turned.RotateCCW();
        // Rotating turns 3 by 5 into 5 by 3, and the pivot moves from (1, 0) to (4, 1), carrying
        // the Invalid cell with it.
        Assert.Equal(new Cell(4, 1), turned.localPivotCell);
        Assert.Equal(CellState.Invalid, turned.mask[turned.localPivotCell.x, turned.localPivotCell.z]);
        turned.RotateCW();
        Assert.True(turned.Compare(mask));

        mask.AddMargin(1, true, true, CellState.Unused);
        // A margin of 1 on both sides makes the width 3 + 2 = 5 and shifts the pivot by one on
        // each axis. The original 15 cells keep their states and the margin is Unused.
        Assert.Equal(5, mask.mask.GetLength(0));
        Assert.Equal(new Cell(2, 1), mask.localPivotCell);
        Assert.Equal(15, mask.CellsCountOfType(CellState.Valid) + mask.CellsCountOfType(CellState.Invalid));
    }

    [Fact]
    public void StraightLinesStopBeforeTheFirstBlockedCell()
    {
        var root = LoadedWithHole();
        uint everyTag = uint.MaxValue;

        Assert.True(MovementUtils.IsStraightPathValid(new Cell(1, 2), new Cell(6, 2), everyTag));
        // The line runs along z 2.5 from x cell 1.5 to 10.5, crossing the gap at cell 8.
        var blocked = MovementUtils.CheckStraightPathValidity(new CellF(1.5f, 2.5f), new CellF(10.5f, 2.5f), everyTag);
        Assert.False(blocked.IsStraightLineValid);
        var lastValid = blocked.LineCells[blocked.LastValidCellIndex];
        Assert.True(root.MovementGrid.IsWalkable(lastValid));
        // LastValidCellIndex points to the walkable cell just before the first blocked one on the
        // line.
        Assert.False(root.MovementGrid.IsWalkable(blocked.LineCells[blocked.LastValidCellIndex + 1]));
        Cell last;
        root.TerrainGrid.GetCellAtPoint(blocked.LastValidPointOnCell, out last);
        Assert.Equal(lastValid, last);

        var toCorner = MathUtils.LineSupercover(new CellF(8.1839f, 8.171825f), new CellF(8f, 11f), true);
        // The expected cells stop at (8, 10); the end point lies on the lower edge of cell (8,
        // 11), which is left out.
        Assert.Equal(new[] { new Cell(8, 8), new Cell(8, 9), new Cell(8, 10) }, toCorner);

        // The search starts from the centre of gap cell (8, 2) and must return a walkable
        // position.
        var closest = MovementUtils.FindClosestValidPosition(root.TerrainGrid.GetCellCenterXZ(new Cell(8, 2)), 3, everyTag);
        Assert.True(root.GridSystem.IsWalkable(closest));
        Cell random;
        Assert.True(MovementUtils.GetRandomCell(everyTag, 10, out random));
        Assert.True(root.MovementGrid.IsWalkable(random));
    }

    [Fact]
    public void AStickerMovedOntoTheRockDrapesItsMeshOverTheRock()
    {
        Loaded();
        Sticker sticker = null;
        EngineHost.Build(() =>
        {
            // The MeshRenderer is added before the Sticker, on the same object.
            sticker = new GameObject("Sticker").AddComponent<MeshRenderer>().gameObject.AddComponent<Sticker>();
            sticker.targetLayers = 1 << ExampleLevel.TerrainLayer;
            sticker.transform.position = new Vector3(-4f, 5f, -4f);
        });
        // One step with the sticker over the open ground comes first; the move onto the rock then
        // takes effect on the next step.
        EngineHost.Step(0.02f);

        sticker.transform.position = new Vector3(4f, 5f, 4f);
        EngineHost.Step(0.02f);

        // The decal mesh is a private field, so reflection reads it.
        var decal = (DecalMesh)typeof(Sticker).GetField("decalMesh", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sticker);
        // Every vertex must sit at -2 plus floatDistance, compared to 3 decimal places.
        Assert.All(decal.GetMesh().vertices, v => Assert.Equal(-2f + sticker.floatDistance, v.y, 3));
    }
}
