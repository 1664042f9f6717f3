/*
 * Checks path search and ordered walking on the example level, with or without extra walls.
 * LoadedWithWalls registers a level that runs the example build and then adds box walls, loads it
 * and steps once before returning the game root. FindPath starts a search, steps once and asserts
 * the search finished, so callers can read the path at once. The walking tests spawn a worker,
 * switch off its autonomy, click it and then a target, and check where it stands after running the
 * engine.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// Paths through the game's PathFinder and a character walking one on the player's order.
/// </summary>
public class PathTests : GameTest
{
    /// <summary>
    /// The example level with a wall along cells x 8, z 0 to 11, and a closed pen around cell (13, 3).
    /// </summary>
    private static GameRoot LoadedWithWalls()
    {
        EngineHost.RegisterLevel("walls", () =>
        {
            ExampleLevel.Build();
            // Centre x 0.5 with size 1 covers x 0 to 1; centre z -2 with size 12 covers z -8 to 4,
            // which is cells z 0 to 11 when a cell's centre sits at its index minus 7.5.
            Wall(new Vector3(0.5f, 1f, -2f), new Vector3(1f, 2f, 12f));
            // These four blocks ring one free cell: the bars at z -3.5 and -5.5 span x 4 to 7, and
            // the side blocks close x 4 to 5 and 6 to 7 at z -4.5, shutting in (5.5, -4.5), which
            // is cell (13, 3).
            Wall(new Vector3(5.5f, 1f, -3.5f), new Vector3(3f, 2f, 1f));
            Wall(new Vector3(5.5f, 1f, -5.5f), new Vector3(3f, 2f, 1f));
            Wall(new Vector3(4.5f, 1f, -4.5f), new Vector3(1f, 2f, 1f));
            Wall(new Vector3(6.5f, 1f, -4.5f), new Vector3(1f, 2f, 1f));
        });
        EngineHost.LoadLevel("walls");
        EngineHost.Step(0.02f);
        return GameRoot.Instance;
    }

    private static void Wall(Vector3 center, Vector3 size)
    {
        var wall = new GameObject("Wall") { layer = ExampleLevel.TerrainLayer };
        wall.AddComponent<BoxCollider>().size = size;
        wall.transform.position = center;
    }

    private static PathFinder FindPath(Vector3 from, Vector3 to)
    {
        var pathFinder = new PathFinder();
        // uint.MaxValue passes a mask with every bit set.
        pathFinder.Start(from, to, uint.MaxValue, new List<IPathModifier> { new StartEndModifier(), new ValidCellsOnlyModifier() });
        EngineHost.Step(0.02f);
        Assert.True(pathFinder.IsPathCalculated);
        return pathFinder;
    }

    [Fact]
    public void APathGoesAroundAWallToItsTarget()
    {
        LoadedWithWalls();
        // Start and target are 6 apart on opposite sides of the wall, which reaches z 4, so the
        // route must climb past z 3 and come back: about 9.5 up, 6 across and 9.5 down, well over
        // the 16 asserted below.
        var start = new Vector3(-3.5f, 0f, -5.5f);
        var target = new Vector3(2.5f, 0f, -5.5f);

        var path = FindPath(start, target);

        Assert.True(path.IsExactDestinationReachable);
        Assert.True((path.LastPoint() - target).magnitude < 0.01f);
        Assert.True(path.VectorPath.Max(p => p.z) > 3f);
        Assert.True(path.CalculatePathLength() > (target - start).magnitude + 10f);
    }

    [Fact]
    public void AWalledOffTargetGivesAClampedPath()
    {
        LoadedWithWalls();
        // The target is the pen's enclosed cell, so the path can only end somewhere outside the
        // pen.
        var target = new Vector3(5.5f, 0f, -4.5f);

        var path = FindPath(new Vector3(3.5f, 0f, -1.5f), target);

        Assert.False(path.IsExactDestinationReachable);
        Assert.True((path.LastPoint() - target).magnitude > 0.9f);
    }

    [Fact]
    public void ATargetOnACellBorderIsReachedExactly()
    {
        Loaded();
        // z -1 is the border between two cells; the exact equality below, y included, requires the
        // path to end on the given point itself.
        var target = new Vector3(0.5f, 0.5f, -1f);

        var path = FindPath(new Vector3(2.5f, 0f, -2.1f), target);

        Assert.True(path.IsExactDestinationReachable);
        Assert.Equal(target, path.LastPoint());
    }

    [Fact]
    public void AFreeDirectionIsSoughtOneStepEachWayBeforeTurningFurther()
    {
        Loaded();
        var belowTheRocksCorner = new Vector3(5.7f, 0f, 0.2f);

        // From just below the corner of the example level's rocks, with 0 and 45 as the angle
        // arguments, the test expects 45, one step from the start; DeltaAngle lets equivalent
        // angles such as -315 pass.
        float angle = MovementUtils.FindProperDirectionAngle(belowTheRocksCorner, 0f, 45f, 3f, 0f, uint.MaxValue);

        Assert.Equal(0f, Mathf.DeltaAngle(angle, 45f), 3);
    }

    [Fact]
    public void AWorkerClickedAndOrderedWalksToTheCell()
    {
        var root = Loaded();
        EngineHost.Build(() => Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker)));
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(-5.5f, 0f, -5.5f));
        EngineHost.Run(0.5f);
        // Autonomy goes off after the first half second, so the behavior checked after the clicks
        // is the ordered one.
        worker.AgentAI.IsAutonomous.Value = false;

        // The first click, on the body, selects the worker; the second, on the ground, gives the
        // go-to order.
        Kit.Click(worker.BodyCenter);
        Assert.IsType<CharacterSelectedUserControlState>(root.UserControlState);
        var target = new Vector3(4.5f, 0f, -5.5f);
        Kit.Click(target);
        Assert.IsType<GoToBehavior>(worker.AgentAI.Behavior);
        EngineHost.Run(10f);

        Assert.True((worker.Position - target).magnitude < 0.3f, "worker at " + worker.Position);
    }

    [Fact]
    public void AWorkerOrderedIntoAClosedPenStopsOutsideIt()
    {
        var root = LoadedWithWalls();
        EngineHost.Build(() => Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker)));
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(3.5f, 0f, -1.5f));
        EngineHost.Run(0.5f);
        worker.AgentAI.IsAutonomous.Value = false;
        // The camera sits 14 above the pen looking straight down, so the click on the pen cell
        // lands on it.
        Camera.main.transform.position = new Vector3(4.5f, 14f, -3f);
        Camera.main.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        Kit.Click(worker.BodyCenter);
        var target = new Vector3(5.5f, 0f, -4.5f);
        Kit.Click(target);
        Assert.IsType<GoToBehavior>(worker.AgentAI.Behavior);
        EngineHost.Run(6f);

        // Within 6 s the order must have ended with the worker more than 0.9 from the pen cell,
        // that is, outside the pen.
        Assert.IsNotType<GoToBehavior>(worker.AgentAI.Behavior);
        Assert.True((worker.Position - target).magnitude > 0.9f, "worker at " + worker.Position);
    }
}
