/*
 * Sends an agent to pick up one given gem and throw it at a placed PSI tower. The constructor
 * checks for movement, collecting and senses AI, starts a path search to valid towers and records
 * any towers rejected at start as unreachable. OnUpdate uses the search result once, runs a nested
 * CollectItemBehavior until the gem is held, then a GoToClosestStructureBehavior until the agent
 * is close to a tower. On arrival it detaches the gem, blocks re-collection for a while and throws
 * it at the tower position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



public class CollectToPSITowerBehavior : Behavior {

    /// <summary>
    /// Fixed range used only for the final throw-distance check. Path acceptance uses the agent's
    /// ThrowRange instead.
    /// </summary>
    const float TMP_THROW_RANGE = 1f;

    /// <summary>
    /// Switches OnUpdate from the pickup stage to the delivery stage, and tells OnEnd whether the
    /// gem must be detached.
    /// </summary>
    bool isCollectibleCollected = false;

    /// <summary>
    /// Seconds added to the apex time to get the flight duration of the throw.
    /// </summary>
    float throwDurationMargin = 0.2f;
    /// <summary>
    /// Seconds given to the IsCollectibleTimedTask created when the gem is thrown.
    /// </summary>
    float timeToCollectAfterReleasing = 3f;
    /// <summary>
    /// Extra distance added to TMP_THROW_RANGE in IsDistanceToPSITowerValid.
    /// </summary>
    float throwMargin = 1f;

    /// <summary>
    /// Throws GameException for a missing AI interface and ArgumentNullException for a null
    /// collectible. Towers the finder rejects at start are written to unreachable memory straight
    /// away.
    /// </summary>
    public CollectToPSITowerBehavior(IAgentAI agentAI, ICollectibleObject collectible, bool interruptable, bool interruptableByPlayer)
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
        List<PSITower> badPSITowersList = new List<PSITower>();
        PathsToStructuresFinder = new PathsToStructuresFinder<PSITower>(agentAI.Character, GameRoot.Instance.StructuresCollection);
        PathsToStructuresFinder.Start(x => IsPSITowerValid(x), badPSITowersList);
        AddPSITowersToUnreachable(badPSITowersList);
    }

    private IMovementAI MovementAI { get; set; }
    private ISensesAI SensesAI { get; set; }
    private ICollectObjectAI CollectibleAI { get; set; }
    private ICollectibleObject Collectible { get; set; }

    /// <summary>
    /// Stays false until an OnUpdate confirms a tower path and the nested collect behavior has
    /// found a path to the gem.
    /// </summary>
    public bool PathToItemAndDestinationFound {
        get {
            return PathToPSITowerPossible &&
                CollectItemBehavior != null &&
                CollectItemBehavior.PathToItemFound;
        }
    }

    CollectItemBehavior CollectItemBehavior { get; set; }

    GoToClosestStructureBehavior<PSITower, UnreachablePSITowersBlackBoxMemoryUnit> GoToClosestValidPSITower { get; set; }

    PathsToStructuresFinder<PSITower> PathsToStructuresFinder { get; set; }

    bool PathToPSITowerPossible { get; set; }

    /// <summary>
    /// Ends the nested behaviors, detaches the gem if it was picked up, and destroys the finder
    /// only if OnUpdate has not already done so.
    /// </summary>
    protected override void OnEnd() {
        if (CollectItemBehavior != null) {
            CollectItemBehavior.End();
        }

        if (GoToClosestValidPSITower != null) {
            GoToClosestValidPSITower.End();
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

        // Before pickup the gem must exist, be collectible and not be carried. Once collected,
        // only its destruction fails the behavior.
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

        // Uses the calculated search once. It succeeds if any tower is valid and its path ends
        // within ThrowRange. Failures are remembered as unreachable, and the finder is destroyed
        // whatever the outcome.
        if (PathsToStructuresFinder != null && PathsToStructuresFinder.PathsCalculated) {
            List<PSITower> badPSITowersList = new List<PSITower>();
            PSITower closestPSITowerPath = PathsToStructuresFinder.GetCurrentClosestByPathStructure(
                (x, y) => IsPSITowerValid(y) && IsPathToPSITowerValid(x, y),
                badPSITowersList
            );

            AddPSITowersToUnreachable(badPSITowersList);

            PathsToStructuresFinder.Destroy();
            PathsToStructuresFinder = null;

            // Only success is stored; the delivery stage chooses its tower again.
            if (closestPSITowerPath != null) {
                PathToPSITowerPossible = true;
            } else {
                return BehaviorResult.failed;
            }
        }

        if (!isCollectibleCollected) {
            Vector3 currentAgentPosition = AgentAI.Character.Position;
            // Looks for the closest remembered gem to compare with the assigned one.
            ICollectibleObject newClosestCollectible = SensesAI.CollectiblesMemory.GetClosest(
                true,
                true,
                x => x.CollectibleType == CollectibleType.Gem);

            // A strictly nearer gem with a straight walkable path makes the behavior return
            // completed without delivering. This happens only after the nested collect behavior
            // exists. Squared distances are compared, so 4 (2 units) beats 16 (4 units).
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

            // Pickup is delayed until a tower path is known, so the agent does not take a gem it
            // has nowhere to deliver.
            if (CollectItemBehavior == null && PathToPSITowerPossible) {
                CollectItemBehavior = new CollectItemBehavior(AgentAI, Collectible, true, false, true);
            }

            if (CollectItemBehavior != null) {
                // Completed moves on to delivery within the same tick; running and failed end the
                // tick here.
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
            // The go-to behavior is built once. Its delegates accept paths ending within
            // ThrowRange, and count the destination as reached within TMP_THROW_RANGE plus
            // throwMargin.
            if (GoToClosestValidPSITower == null) {
                GoToClosestValidPSITower = new GoToClosestStructureBehavior<PSITower, UnreachablePSITowersBlackBoxMemoryUnit>(
                    AgentAI,
                    BlackBoxMemoryUnitIdentifier.UnreachablePSITowers,
                    false,
                    true
                );
                GoToClosestValidPSITower.IsPathToStructureValidDelegate = IsPathToPSITowerValid;
                GoToClosestValidPSITower.IsCurrentPathToStructureLastPointValidDelegate = IsDistanceToPSITowerValid;
                GoToClosestValidPSITower.IsStructureValidTargetDelegate = (x) => IsPSITowerValid(x);
            }

            // Only failure stops the behavior; otherwise the distance check below decides when to
            // throw.
            if (GoToClosestValidPSITower.Update(dTime) == BehaviorResult.failed) {
                return BehaviorResult.failed;
            }

            if (GoToClosestValidPSITower.DestinationStructure != null && IsDistanceToPSITowerValid(AgentAI.Character.Position, GoToClosestValidPSITower.DestinationStructure)) {
                CollectibleAI.DetachCollectedObject();
                Collectible.IsCollectible = false;
                GameRoot.Instance.TaskManager.Add(new IsCollectibleTimedTask(Collectible, timeToCollectAfterReleasing, true));

                // The throw aims at the tower's position itself.
                Vector3 PSITowerTarget = GoToClosestValidPSITower.DestinationStructure.Position;
                Vector3 vectorToTartet = PSITowerTarget - Collectible.Rigidbody.position;
                // Duration is 0.2 seconds plus the apex time for a third of the distance. For
                // example, a 9-unit gap gives ThrowApogeumTime(3) + 0.2.
                float throwDuration = throwDurationMargin + PhysicsUtils.ThrowApogeumTime(vectorToTartet.magnitude / 3f);
                var initialVelocity = PhysicsUtils.ThrowVelocity(Collectible.Rigidbody.position, PSITowerTarget, throwDuration);
                Collectible.Rigidbody.velocity = initialVelocity;

                return BehaviorResult.completed;
            }
        }

        return BehaviorResult.running;
    }

    /// <summary>
    /// Unlike extractors, towers are not checked for capacity; placed and not destroyed is enough.
    /// </summary>
    bool IsPSITowerValid(PSITower psiTower) {
        return !psiTower.IsDestroyed && psiTower.IsPlaced;
    }

    /// <summary>
    /// Accepts a path whose last point exists and lies within ThrowRange of the tower, compared
    /// squared.
    /// </summary>
    bool IsPathToPSITowerValid(PathFinder pathFinder, PSITower psiTower) {
        if (!pathFinder.IsLastPointAvailable()) {
            return false;
        }

        Vector3 pathFinderLastPoint = pathFinder.LastPoint();
        float dstSqr = (psiTower.Position - pathFinderLastPoint).sqrMagnitude;
        float range = CollectibleAI.ThrowRange;

        if (dstSqr > range * range) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks against (TMP_THROW_RANGE + throwMargin) squared, which is 1 + 2 + 1 = 4, so the agent
    /// must be within 2 units of the tower position.
    /// </summary>
    bool IsDistanceToPSITowerValid(Vector3 position, PSITower psiTower) {
        float dstSqr = (psiTower.Position - position).sqrMagnitude;
        float range = TMP_THROW_RANGE;
        if (dstSqr > range * range + 2 * range * throwMargin + throwMargin * throwMargin) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gets or creates the unreachable-towers memory unit (10-second base lifetime, not destroyed
    /// when empty) and adds the towers without duplicates.
    /// </summary>
    void AddPSITowersToUnreachable(IEnumerable<PSITower> psiTowers) {
        UnreachablePSITowersBlackBoxMemoryUnit unreachablePSITowersBlackBoxMemoryUnit;
        if (!AgentAI.Memory.TryRetrive<UnreachablePSITowersBlackBoxMemoryUnit>(
            BlackBoxMemoryUnitIdentifier.UnreachablePSITowers,
            out unreachablePSITowersBlackBoxMemoryUnit)) {
            unreachablePSITowersBlackBoxMemoryUnit = new UnreachablePSITowersBlackBoxMemoryUnit();
            unreachablePSITowersBlackBoxMemoryUnit.DestroyWhenEmpty = false;
            unreachablePSITowersBlackBoxMemoryUnit.BaseLifetime = 10f;
            AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachablePSITowers, unreachablePSITowersBlackBoxMemoryUnit);
        }

        unreachablePSITowersBlackBoxMemoryUnit.AddUniqueRange(psiTowers, true);
    }

    public override string ToString() {
        // Combines the type name and the agent root's instance ID into one string.
        string name = GetType().Name + AgentAI.Character.AgentRoot.GetInstanceID();
        return name;
    }
}
