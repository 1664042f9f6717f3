/*
 * Sends an agent to one given construction yard and makes it work on a cell there until Work
 * returns false. The first OnUpdate starts path finders from the agent to every walkable,
 * unengaged cell of the yard. When they are ready, it picks the nearest free cell, or else takes
 * over a cell registered by another agent running this behavior that is further away. It then
 * registers that cell and walks to it. On arrival it engages the cell, turns to the yard's
 * constructing direction and works while standing on that cell. Yards without usable paths go to
 * the agent's unreachable memory.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Pathfinding;



public class ConstructSpecifiedBehavior : Behavior {

    /// <summary>
    /// Key for one path finder: the yard, the target cell, and the path length. The length is
    /// filled in only for exact paths and used for sorting and for rival comparisons.
    /// </summary>
    class ConstructionYardsPathsData {
        public ConstructionYardsPathsData(IConstructionYard constructionYard, Cell cell) {
            ConstructionYard = constructionYard;
            Cell = cell;
        }

        public IConstructionYard ConstructionYard { get; protected set; }

        public Cell Cell { get; protected set; }

        public float PathLength { get; set; }
    }

    IMovementAI MovementAI { get; set; }

    IWorkAI WorkerAI { get; set; }

    PathFindersCollection<ConstructionYardsPathsData> PathFindersToConstructionCells { get; set; }

    IConstructionYard DestinationConstructionYard { get; set; }

    /// <summary>
    /// Null until path results are evaluated. It is set together with DestinationConstructionYard,
    /// which is why OnEnd and the later stages can cast it whenever that yard is non-null.
    /// </summary>
    Cell? DestinationCell { get; set; }

    GoToBehavior GoToDestinationCellBehavior { get; set; }

    IVector3 DestinationTarget { get; set; }

    Vector3 ConstructingDirection { get; set; }

    /// <summary>
    /// isRotating is set on arrival and replaced by isBuilding once the agent faces the work
    /// direction. Since EngageCell runs only on arrival, OnEnd disengages the cell only when one of
    /// these is set.
    /// </summary>
    bool isBuilding = false;
    bool isRotating = false;

    IConstructionYard SpecifiedConstructionYard { get; set; }

    /// <summary>
    /// The path length this agent reports to rivals when no live path distance is available. It is
    /// infinite until a cell is chosen, then set to the length measured at selection.
    /// </summary>
    float FallbackPathLengthToDestinationCell { get; set; }

    WanderBehavior WanderBehavior { get; set; }

    /// <summary>
    /// Only checks interfaces and stores the yard; all path work waits for the first OnUpdate. With
    /// wanderDuringSearch, a WanderBehavior runs each tick until a cell is chosen.
    /// </summary>
    public ConstructSpecifiedBehavior(
        IAgentAI agentAI,
        IConstructionYard constructionYard,
        bool wanderDuringSearch,
        bool interruptable,
        bool interruptableByPlayer
        )
        : base(agentAI, interruptable, interruptableByPlayer) {
        MovementAI = agentAI as IMovementAI;
        if (MovementAI == null) {
            throw new GameException("'agentAI' is not of type IMovementAI");
        }

        WorkerAI = agentAI as IWorkAI;
        if (WorkerAI == null) {
            throw new GameException("'agentAI' is not of type IWorkerAI");
        }

        SpecifiedConstructionYard = constructionYard;
        FallbackPathLengthToDestinationCell = Mathf.Infinity;

        if (wanderDuringSearch) {
            WanderBehavior = new WanderBehavior(agentAI, true, true);
        }
    }

    /// <summary>
    /// Cells are only released on a live, placed site. An engaged cell is disengaged only if
    /// the agent had arrived at it.
    /// </summary>
    protected override void OnEnd() {
        // Releases the registered cell, and if the agent had arrived also disengages it. This
        // happens only while the yard still exists and is placed.
        if (DestinationConstructionYard != null && !DestinationConstructionYard.IsDestroyed && DestinationConstructionYard.IsPlaced) {
            DestinationConstructionYard.ReleaseCell((Cell)DestinationCell);
            if (isBuilding || isRotating) {
                DestinationConstructionYard.DisengageCell((Cell)DestinationCell);
            }
        }

        if (GoToDestinationCellBehavior != null) {
            GoToDestinationCellBehavior.End();
            GoToDestinationCellBehavior = null;
        }

        // Work and movement are stopped whichever stage the behavior ended in.
        WorkerAI.StopWorking();
        MovementAI.StopMovement();

        if (WanderBehavior != null) {
            WanderBehavior.End();
            WanderBehavior = null;
        }
    }

    protected override BehaviorResult OnUpdate(float dTime) {
        MovementAI.MovementType = MovementType.Walking;

        // Fails as soon as the given yard is gone, or the chosen yard is destroyed or no longer
        // available for construction.
        if (SpecifiedConstructionYard == null || SpecifiedConstructionYard.IsDestroyed) {
            return BehaviorResult.failed;
        }

        if (DestinationConstructionYard != null && DestinationConstructionYard.IsDestroyed) {
            return BehaviorResult.failed;
        }

        if (DestinationConstructionYard != null && !DestinationConstructionYard.IsAvailableForConstruction) {
            return BehaviorResult.failed;
        }

        if (WanderBehavior != null) {
            WanderBehavior.Update(dTime);
        }

        // Runs once, because the collection is never set back to null. Paths pass through
        // StartEndModifier and then ValidCellsOnlyModifier.
        if (PathFindersToConstructionCells == null) {
            List<IPathModifier> pathModifiers = new List<IPathModifier>();
            pathModifiers.Add(new StartEndModifier());
            pathModifiers.Add(new ValidCellsOnlyModifier());

            PathFindersToConstructionCells = new PathFindersCollection<ConstructionYardsPathsData>(pathModifiers);

            // Checked after the collection is created, so a failure here still leaves it non-null.
            if (!SpecifiedConstructionYard.IsAvailableForConstruction || SpecifiedConstructionYard.IsFullyEngaged()) {
                return BehaviorResult.failed;
            }

            // Cells come grouped into connected graphs, using walkability and walkable connections
            // for the agent's tags. One path finder is added per unengaged cell, from the agent's
            // current position to the cell centre.
            List<List<Cell>> constructionCellsGraphs = SpecifiedConstructionYard.GetConstructionCells().GetAllGraphs(IsCellValid, IsCellsConnectionValid);
            foreach (List<Cell> graph in constructionCellsGraphs) {
                foreach (Cell cell in graph) {
                    if (!SpecifiedConstructionYard.IsCellEngaged(cell)) {
                        Vector3 targetPoint = GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(cell);

                        PathFindersToConstructionCells.Add(
                            new ConstructionYardsPathsData(SpecifiedConstructionYard, cell),
                            new Vector3Wrapper(AgentAI.Character.Position),
                            new Vector3Wrapper(targetPoint),
                            MovementAI.PathfindingTags);
                    }
                }
            }

            PathFindersToConstructionCells.Start();
        }

        // Evaluated once. After a destination is set the block is skipped; if none is found the
        // behavior fails inside it.
        if (DestinationConstructionYard == null && PathFindersToConstructionCells != null && PathFindersToConstructionCells.IsReady.Value) {
            List<IConstructionYard> uncompletedPaths = new List<IConstructionYard>();
            List<ConstructionYardsPathsData> validPaths = new List<ConstructionYardsPathsData>();

            List<PathFindersCollectionResult<ConstructionYardsPathsData>> pathsResults = PathFindersToConstructionCells.GetResults(true);
            foreach (PathFindersCollectionResult<ConstructionYardsPathsData> pathResult in pathsResults) {
                IConstructionYard pathConstructionYard = pathResult.Key.ConstructionYard;
                // Results for yards that became unusable while paths were computed are ignored.
                if (pathConstructionYard.IsDestroyed || !pathConstructionYard.IsAvailableForConstruction || pathConstructionYard.IsFullyEngaged()) {
                    continue;
                }

                // A yard is marked unreachable only if none of its cells had an exact path. The
                // loop after this one removes yards that have at least one valid path.
                if (!pathResult.PathFinder.IsExactDestinationReachable) {
                    if (!uncompletedPaths.Contains(pathResult.Key.ConstructionYard)) {
                        uncompletedPaths.Add(pathResult.Key.ConstructionYard);
                    }
                } else {
                    pathResult.Key.PathLength = pathResult.PathFinder.CalculatePathLength();
                    validPaths.Add(pathResult.Key);
                }
            }

            foreach (ConstructionYardsPathsData pathFinderKey in validPaths) {
                uncompletedPaths.Remove(pathFinderKey.ConstructionYard);
            }
            AddConstructionYardToUnreachable(uncompletedPaths);
            // Sorted ascending by path length, so the nearest candidates come first.
            validPaths.Sort(SortValidPathsByDistance);

            // Tracks the best free cell and the best cell that could be taken over from another
            // agent, separately.
            float minPathLengthToEngagedConstructionCell = float.MaxValue;
            System.Nullable<Cell> engagedConstructionCell = null;
            float minPathLegnthToFreeConstructionCell = float.MaxValue;
            System.Nullable<Cell> freeConstructionCell = null;
            foreach (ConstructionYardsPathsData pathCalculationParams in validPaths) {
                IConstructionYard constructionYardPath = pathCalculationParams.ConstructionYard;

                // Cells engaged since the search started are skipped.
                if (constructionYardPath.IsCellEngaged(pathCalculationParams.Cell)) {
                    continue;
                }

                // A registered cell is contested only if its owner runs this same behavior and has
                // further to go. For example, our path of 8 against its remaining 12 makes it a
                // candidate, while 12 against 8 skips it.
                ICharacter registeringCharacter = constructionYardPath.GetRegisteringCharacter(pathCalculationParams.Cell);
                if (registeringCharacter != null) {
                    ConstructSpecifiedBehavior constructSpecifiedBehavior = registeringCharacter.AgentAI.Behavior as ConstructSpecifiedBehavior;
                    if (constructSpecifiedBehavior == null) {
                        // Prehaps operates other type of operation
                        continue;
                    }

                    float distanceLeftToConstructCell;
                    constructSpecifiedBehavior.GetPathLengthToStructure(out distanceLeftToConstructCell);
                    if (pathCalculationParams.PathLength >= distanceLeftToConstructCell) {
                        continue;
                    }

                    if (distanceLeftToConstructCell < minPathLengthToEngagedConstructionCell) {
                        minPathLengthToEngagedConstructionCell = distanceLeftToConstructCell;
                        engagedConstructionCell = pathCalculationParams.Cell;

                        // The stored minimum ends up as this agent's own path length, which
                        // becomes its fallback length if this cell is taken.
                        minPathLengthToEngagedConstructionCell = pathCalculationParams.PathLength;
                    }
                } else if (pathCalculationParams.PathLength < minPathLegnthToFreeConstructionCell) {
                    minPathLegnthToFreeConstructionCell = pathCalculationParams.PathLength;
                    freeConstructionCell = pathCalculationParams.Cell;
                }
            }

            // A free cell is preferred over a takeover. HasFreeCells is checked again because the
            // yard may have changed since the paths were computed.
            if (freeConstructionCell != null && SpecifiedConstructionYard.HasFreeCells()) {
                DestinationCell = (Cell)freeConstructionCell;
                FallbackPathLengthToDestinationCell = minPathLegnthToFreeConstructionCell;
                SpecifiedConstructionYard.RegisterCell((Cell)DestinationCell, AgentAI.Character);
                DestinationConstructionYard = SpecifiedConstructionYard;
            } else if (engagedConstructionCell != null) {
                ICharacter registeringCharacter = SpecifiedConstructionYard.GetRegisteringCharacter((Cell)engagedConstructionCell);
                if (registeringCharacter != null) {
                    // The rival agent's Behavior is set to null before this agent registers the
                    // cell.
                    registeringCharacter.AgentAI.Behavior = null;
                }

                DestinationCell = (Cell)engagedConstructionCell;
                FallbackPathLengthToDestinationCell = minPathLengthToEngagedConstructionCell;
                SpecifiedConstructionYard.RegisterCell((Cell)DestinationCell, AgentAI.Character);
                DestinationConstructionYard = SpecifiedConstructionYard;
            }

            // With no candidate, the given yard itself is recorded as unreachable.
            if (DestinationConstructionYard == null) {
                AddConstructionYardToUnreachable(new[] { SpecifiedConstructionYard });
                return BehaviorResult.failed;
            }

            DestinationTarget = new Vector3Wrapper(GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe((Cell)DestinationCell));
            // Wandering ends here, so from now on only the go-to behavior drives movement.
            if (WanderBehavior != null) {
                WanderBehavior.End();
                WanderBehavior = null;
            }
            GoToDestinationCellBehavior = new GoToBehavior(AgentAI, DestinationTarget, false, true);
            // Arrival requires being within 0.1 units of the cell centre, since the building stage
            // demands standing on exactly that cell.
            GoToDestinationCellBehavior.SuccessfulDistanceFromTarget = 0.1f;
        }

        if (GoToDestinationCellBehavior != null) {
            BehaviorResult constructingCellResult = GoToDestinationCellBehavior.Update(dTime);
            if (constructingCellResult == BehaviorResult.failed) {
                return BehaviorResult.failed;
            }

            if (constructingCellResult == BehaviorResult.completed) {
                GoToDestinationCellBehavior.End();
                GoToDestinationCellBehavior = null;

                // On arrival the agent turns toward the yard's constructing direction and engages
                // the cell. The rotation is awaited on later ticks through isLookingAtTarget.
                ConstructingDirection = DestinationConstructionYard.GetConstructingDirectionAt(AgentAI.Character.Position);
                MovementAI.RotateToTarget(new Vector3Wrapper(AgentAI.Character.Position + ConstructingDirection));

                DestinationConstructionYard.EngageCell(AgentAI.Character, (Cell)DestinationCell);

                isRotating = true;
            }
        }

        if (isRotating) {
            if (MovementAI.LocomotionData.LocomotionResult.isLookingAtTarget) {
                isRotating = false;

                isBuilding = true;
            }
        }

        if (isBuilding) {
            Cell currentCell;
            // Each building tick checks that the agent still stands on the destination cell. Being
            // off the grid or on another cell fails the behavior.
            if (!GameRoot.Instance.TerrainGrid.GetCellAtPoint(AgentAI.Character.Position, out currentCell)) {
                return BehaviorResult.failed;
            }

            if (currentCell == (Cell)DestinationCell) {
                if (isBuilding) {
                    // A false result from Work is taken as the end of construction and completes
                    // the behavior.
                    if (!WorkerAI.Work(DestinationConstructionYard, dTime)) {
                        return BehaviorResult.completed;
                    }
                }
            } else {
                return BehaviorResult.failed;
            }
        }

        return BehaviorResult.running;
    }

    /// <summary>
    /// Gets or creates the unreachable-yards memory unit (10-second base lifetime, not destroyed
    /// when empty) and adds the yards without duplicates.
    /// </summary>
    void AddConstructionYardToUnreachable(IEnumerable<IConstructionYard> constructionYards) {
        UnreachableConstructionYardsBlackBoxMemoryUnit unreachableConstructionYardBlackBoxMemoryUnit;
        if (!AgentAI.Memory.TryRetrive<UnreachableConstructionYardsBlackBoxMemoryUnit>(
            BlackBoxMemoryUnitIdentifier.UnreachableConstructionYards,
            out unreachableConstructionYardBlackBoxMemoryUnit)) {
            unreachableConstructionYardBlackBoxMemoryUnit = new UnreachableConstructionYardsBlackBoxMemoryUnit();
            unreachableConstructionYardBlackBoxMemoryUnit.DestroyWhenEmpty = false;
            unreachableConstructionYardBlackBoxMemoryUnit.BaseLifetime = 10f;
            AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableConstructionYards, unreachableConstructionYardBlackBoxMemoryUnit);
        }

        unreachableConstructionYardBlackBoxMemoryUnit.AddUniqueRange(constructionYards, true);
    }

    /// <summary>
    /// Vertex test for GetAllGraphs: a cell must be walkable for this agent's pathfinding tags.
    /// </summary>
    bool IsCellValid(Cell cell) {
        return GameRoot.Instance.MovementGrid.IsWalkable(cell, MovementAI.PathfindingTags);
    }

    /// <summary>
    /// Edge test for GetAllGraphs: two cells are joined only if they are connected and walkable for
    /// this agent's tags.
    /// </summary>
    bool IsCellsConnectionValid(Cell cellA, Cell cellB) {
        return GameRoot.Instance.MovementGrid.IsConnectedAndWalkableTag(cellA, cellB, MovementAI.PathfindingTags);
    }

    /// <summary>
    /// Read by rival agents during cell selection. It returns true with the live path distance
    /// while walking. Otherwise it returns false with FallbackPathLengthToDestinationCell, which
    /// also covers the time after arrival.
    /// </summary>
    public bool GetPathLengthToStructure(out float distance) {
        if (GoToDestinationCellBehavior != null && GoToDestinationCellBehavior.CalculatePathDistanceToTarget(out distance)) {
            return true;
        }

        distance = FallbackPathLengthToDestinationCell;
        return false;
    }

    /// <summary>
    /// Ascending comparison of path lengths for List.Sort.
    /// </summary>
    static int SortValidPathsByDistance(ConstructionYardsPathsData x, ConstructionYardsPathsData y) {
        return Comparer<float>.Default.Compare(x.PathLength, y.PathLength);
    }
}
