/*
 * Sends an agent to pick up one given bio fruit and throw it into a placed extractor that can
 * still receive fruits. The constructor checks that the agent has movement, collecting and senses
 * AI, then starts a path search to valid extractors. Each OnUpdate first uses that search once its
 * paths are calculated. It then runs a nested CollectItemBehavior until the item is held, and then
 * a GoToClosestStructureBehavior until the agent is within throw distance. The throw detaches the
 * item, blocks re-collection for a while and sets a ballistic velocity on its rigidbody.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



public class CollectToExtractorBehavior : Behavior {

    /// <summary>
    /// Set once the nested collect behavior completes. After that OnUpdate skips the pickup stage
    /// and goes straight to delivery, and OnEnd detaches the object if the behavior ends early.
    /// </summary>
    bool isCollectibleCollected = false;

    /// <summary>
    /// Seconds added to the apex time of the throw arc; the sum is the flight duration given to
    /// ThrowVelocity.
    /// </summary>
    float throwDurationMargin = 1f;
    /// <summary>
    /// Seconds the thrown item stays non-collectible, handed to the IsCollectibleTimedTask created
    /// at the throw.
    /// </summary>
    float timeToCollectAfterReleasing = 3f;
    /// <summary>
    /// Extra distance beyond ThrowRange that still counts as close enough to throw; see
    /// IsDistanceToExtractorValid.
    /// </summary>
    float throwMargin = 1f;

    /// <summary>
    /// Throws GameException if agentAI lacks any of the three AI interfaces, and
    /// ArgumentNullException for a null collectible. The path search starts here, so early OnUpdate
    /// calls may find its paths not yet calculated.
    /// </summary>
    public CollectToExtractorBehavior(IAgentAI agentAI, ICollectibleObject collectible, bool interruptable, bool interruptableByPlayer)
        : base(agentAI, interruptable, interruptableByPlayer) {
        MovementAI = agentAI as IMovementAI;
        CollectibleAI = agentAI as ICollectObjectAI;
        SensesAI = agentAI as ISensesAI;

        if (MovementAI == null) {
            throw new GameException("'agentAI' is not of type IMovementAI");
        }

        if (CollectibleAI == null) {
            throw new GameException("'agentAI' is not of type ICollectibleAI");
        }

        if (SensesAI == null) {
            throw new GameException("'agentAI' is not of type ISensesAI");
        }

        if (collectible == null) {
            throw new System.ArgumentNullException();
        }

        Collectible = collectible;
        List<IExtractor> badExtractorsList = new List<IExtractor>();
        PathsToStructuresFinder = new PathsToStructuresFinder<IExtractor>(agentAI.Character, GameRoot.Instance.StructuresCollection);
        PathsToStructuresFinder.Start(x => IsExtractorValid(x), badExtractorsList);
    }

    private IMovementAI MovementAI { get; set; }
    private ISensesAI SensesAI { get; set; }
    private ICollectObjectAI CollectibleAI { get; set; }
    private ICollectibleObject Collectible { get; set; }

    /// <summary>
    /// True only after an OnUpdate has found an extractor path, and the nested collect behavior
    /// exists and has found a path to the item.
    /// </summary>
    public bool PathToItemAndDestinationFound {
        get {
            return PathToExtractorPossible &&
                CollectItemBehavior != null &&
                CollectItemBehavior.PathToItemFound;
        }
    }

    CollectItemBehavior CollectItemBehavior { get; set; }

    GoToClosestStructureBehavior<IExtractor, UnreachableExtractorsBlackBoxMemoryUnit> GoToClosestValidExtractor { get; set; }

    PathsToStructuresFinder<IExtractor> PathsToStructuresFinder { get; set; }

    bool PathToExtractorPossible { get; set; }

    /// <summary>
    /// Ends whichever nested behaviors were created and detaches the item if it had been picked up.
    /// The finder is destroyed only if OnUpdate has not already used it up.
    /// </summary>
    protected override void OnEnd() {
        if (CollectItemBehavior != null) {
            CollectItemBehavior.End();
        }

        if (GoToClosestValidExtractor != null) {
            GoToClosestValidExtractor.End();
        }

        if (isCollectibleCollected) {
            CollectibleAI.DetachCollectedObject();
        }

        if (PathsToStructuresFinder != null) {
            PathsToStructuresFinder.Destroy();
            PathsToStructuresFinder = null;
        }
    }

    protected override BehaviorResult OnUpdate(float dTime) {
        MovementAI.MovementType = MovementType.Walking;

        // Before pickup the item must exist, be collectible and not be carried. After pickup only
        // its destruction is checked, since this agent is now carrying it.
        if (!isCollectibleCollected) {
            if (Collectible.IsDestroyed ||
                !Collectible.IsCollectible ||
                Collectible.IsCarried) {
                return BehaviorResult.failed;
            }
        } else {
            if (Collectible.IsDestroyed) {
                return BehaviorResult.failed;
            }
        }

        // A chosen extractor that can no longer receive fruits fails the whole behavior instead of
        // searching for another one.
        if (GoToClosestValidExtractor != null && GoToClosestValidExtractor.DestinationStructure != null) {
            if (!GoToClosestValidExtractor.DestinationStructure.CanReceiveFruits()) {
                return BehaviorResult.failed;
            }
        }

        // The search result is used only once. The closest extractor that is valid and has a path
        // ending within ThrowRange decides whether delivery is possible. Rejected extractors go to
        // unreachable memory, and the finder is destroyed either way.
        if (PathsToStructuresFinder != null && PathsToStructuresFinder.PathsCalculated) {
            List<IExtractor> badExtractorsList = new List<IExtractor>();
            IExtractor closestGeneratorPath = PathsToStructuresFinder.GetCurrentClosestByPathStructure(
                (x, y) => IsExtractorValid(y) && IsPathToExtractorValid(x, y),
                badExtractorsList
            );

            AddExtractorsToUnreachable(badExtractorsList);

            PathsToStructuresFinder.Destroy();
            PathsToStructuresFinder = null;

            // Only the fact that a target exists is kept. The actual extractor is chosen again
            // later by GoToClosestValidExtractor.
            if (closestGeneratorPath != null) {
                PathToExtractorPossible = true;
            } else {
                return BehaviorResult.failed;
            }
        }

        if (!isCollectibleCollected) {
            Vector3 currentAgentPosition = AgentAI.Character.Position;
            // Asks senses memory for the closest remembered bio fruit, to see whether a better one
            // than the assigned item exists.
            ICollectibleObject newClosestCollectible = SensesAI.CollectiblesMemory.GetClosest(
                true,
                true,
                x => x.CollectibleType == CollectibleType.BioFruit);

            // Squared distances keep the ordering, so a fruit 3 units away (9) beats one 5 units
            // away (25). If that fruit is also reachable in a straight line, the behavior returns
            // completed without collecting, but only once the nested collect behavior has been
            // created.
            if (newClosestCollectible != null && newClosestCollectible != Collectible) {
                float currentFruitDistanceSqr = Collectible != null ? (Collectible.Rigidbody.position - currentAgentPosition).sqrMagnitude : 0f;
                float newClosestFruitDistance = (newClosestCollectible.Rigidbody.position - currentAgentPosition).sqrMagnitude;
                if (newClosestFruitDistance < currentFruitDistanceSqr &&
                    MovementUtils.IsStraightPathValid(currentAgentPosition, newClosestCollectible.Rigidbody.position, MovementAI.PathfindingTags)) {
                    if (CollectItemBehavior != null) {
                        return BehaviorResult.completed;
                    }
                }
            }

            // Pickup starts only after an extractor path has been confirmed. Until then this
            // branch returns nothing and the tick ends as running.
            if (CollectItemBehavior == null && PathToExtractorPossible) {
                CollectItemBehavior = new CollectItemBehavior(AgentAI, Collectible, true, false, true);
            }

            if (CollectItemBehavior != null) {
                // A completed pickup falls through to the delivery stage in the same tick.
                switch (CollectItemBehavior.Update(dTime)) {
                    case BehaviorResult.completed:
                        isCollectibleCollected = true;
                        break;
                    case BehaviorResult.failed:
                        return BehaviorResult.failed;
                    case BehaviorResult.running:
                        return BehaviorResult.running;
                }
            }
        }

        if (isCollectibleCollected) {
            // Created once, on the first delivery tick, with this class's validity checks
            // installed as its delegates.
            if (GoToClosestValidExtractor == null) {
                GoToClosestValidExtractor = new GoToClosestStructureBehavior<IExtractor, UnreachableExtractorsBlackBoxMemoryUnit>(
                    AgentAI,
                    BlackBoxMemoryUnitIdentifier.UnreachableExtractors,
                    false,
                    true
                );
                GoToClosestValidExtractor.IsPathToStructureValidDelegate = IsPathToExtractorValid;
                GoToClosestValidExtractor.IsCurrentPathToStructureLastPointValidDelegate = IsDistanceToExtractorValid;
                GoToClosestValidExtractor.IsStructureValidTargetDelegate = (x) => IsExtractorValid(x);
            }

            // Only failure is acted on here. Both running and completed fall through to the
            // distance check below, which alone decides when to throw.
            if (GoToClosestValidExtractor.Update(dTime) == BehaviorResult.failed) {
                return BehaviorResult.failed;
            }

            if (GoToClosestValidExtractor.DestinationStructure != null && IsDistanceToExtractorValid(AgentAI.Character.Position, GoToClosestValidExtractor.DestinationStructure)) {
                CollectibleAI.DetachCollectedObject();
                // The released item is marked non-collectible, and an IsCollectibleTimedTask is
                // given the item and timeToCollectAfterReleasing.
                Collectible.IsCollectible = false;
                GameRoot.Instance.TaskManager.Add(new IsCollectibleTimedTask(Collectible, timeToCollectAfterReleasing, true));

                Vector3 extractorTarget = GoToClosestValidExtractor.DestinationStructure.GetThrowingPoint().Vector3;
                Vector3 vectorToTartet = extractorTarget - Collectible.Rigidbody.position;
                // Flight time is throwDurationMargin plus the apex time for a third of the
                // straight distance. For example, a 6-unit gap passes 2 to ThrowApogeumTime and
                // adds 1 second. The resulting velocity is written directly to the rigidbody.
                float throwDuration = throwDurationMargin + PhysicsUtils.ThrowApogeumTime(vectorToTartet.magnitude / 3f);
                var initialVelocity = PhysicsUtils.ThrowVelocity(Collectible.Rigidbody.position, extractorTarget, throwDuration);
                Collectible.Rigidbody.velocity = initialVelocity;

                return BehaviorResult.completed;
            }
        }

        return BehaviorResult.running;
    }

    /// <summary>
    /// Used for the initial search, the search evaluation and the go-to behavior's target filter.
    /// </summary>
    bool IsExtractorValid(IExtractor extractor) {
        return !extractor.IsDestroyed && extractor.IsPlaced && extractor.CanReceiveFruits();
    }

    /// <summary>
    /// A path is accepted only if its last point exists and lies within ThrowRange of the
    /// extractor. Comparing squared values avoids a square root.
    /// </summary>
    bool IsPathToExtractorValid(PathFinder pathFinder, IExtractor extractor) {
        if (!pathFinder.IsLastPointAvailable()) {
            return false;
        }

        Vector3 pathFinderLastPoint = pathFinder.LastPoint();
        float dstSqr = (extractor.Position - pathFinderLastPoint).sqrMagnitude;
        float range = CollectibleAI.ThrowRange;
        if (dstSqr > range * range) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The limit is (range + throwMargin) squared, expanded. For example, range 4 and margin 1 give
    /// 16 + 8 + 1 = 25, so throwing is allowed from 5 units, one more than a path end may be.
    /// </summary>
    bool IsDistanceToExtractorValid(Vector3 position, IExtractor extractor) {
        float dstSqr = (extractor.Position - position).sqrMagnitude;
        float range = CollectibleAI.ThrowRange;
        if (dstSqr > range * range + 2 * range * throwMargin + throwMargin * throwMargin) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fetches the agent's unreachable-extractors memory unit, or creates one with a 10-second base
    /// lifetime that is kept even when empty. The extractors are then added without duplicates.
    /// </summary>
    void AddExtractorsToUnreachable(IEnumerable<IExtractor> extractors) {
        UnreachableExtractorsBlackBoxMemoryUnit unreachableExtractorsBlackBoxMemoryUnit;
        if (!AgentAI.Memory.TryRetrive<UnreachableExtractorsBlackBoxMemoryUnit>(
            BlackBoxMemoryUnitIdentifier.UnreachableExtractors,
            out unreachableExtractorsBlackBoxMemoryUnit)) {
            unreachableExtractorsBlackBoxMemoryUnit = new UnreachableExtractorsBlackBoxMemoryUnit();
            unreachableExtractorsBlackBoxMemoryUnit.DestroyWhenEmpty = false;
            unreachableExtractorsBlackBoxMemoryUnit.BaseLifetime = 10f;
            AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableExtractors, unreachableExtractorsBlackBoxMemoryUnit);
        }

        unreachableExtractorsBlackBoxMemoryUnit.AddUniqueRange(extractors, true);
    }

    public override string ToString() {
        // Type name followed directly by the agent root's instance ID, with no separator.
        string name = GetType().Name + AgentAI.Character.AgentRoot.GetInstanceID();
        return name;
    }
}
