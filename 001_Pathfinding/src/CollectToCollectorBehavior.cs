/*
 * Fetches a collectible and throws it into a collector structure that accepts its type. The
 * constructor starts path queries to the throwing points of the structures, filtered by
 * IsCollectorValid, and the item is not fetched until they finish. Once they finish, the code
 * looks for the closest collector by path that is still valid and whose path ends within
 * ThrowRange of its throwing point. Rejected collectors go to unreachable memory, and the behavior
 * fails if none is left. A CollectItemBehavior then fetches the item and a
 * GoToClosestStructureBehavior carries it; within release distance the item is detached, made
 * uncollectible and thrown. OnEnd ends both children, detaches a held item and destroys the
 * finder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CollectToCollectorBehavior : Behavior {
	#region Static memebers

	#endregion

	#region Fields

	/// <summary>
	/// Switches the update from fetching to delivering, and tells OnEnd whether the agent still
	/// holds the item.
	/// </summary>
	private bool isCollectibleCollected = false;
	#endregion

	/// <summary>
	/// Added to the computed flight time of the throw.
	/// </summary>
	private float throwDurationMargin = 1.0f;
	/// <summary>
	/// Passed to the IsCollectibleTimedTask queued on release.
	/// </summary>
	private float timeToCollectAfterReleasing = 3.0f;
	/// <summary>
	/// Extends the release distance beyond ThrowRange.
	/// </summary>
	private float throwMargin = 1.0f;
	#region Constructors

	public CollectToCollectorBehavior (IAgentAI agentAI, ICollectibleObject collectible, bool interruptable, bool interruptableByPlayer)
		: base (agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		CollectibleAI = agentAI as ICollectObjectAI;
		SensesAI = agentAI as ISensesAI;

		if (MovementAI == null)
			throw new GameException ("'agentAI' is not of type IMovementAI");
		if (CollectibleAI == null)
			throw new GameException ("'agentAI' is not of type ICollectibleAI");
		if (SensesAI == null)
			throw new GameException ("'agentAI' is not of type ISensesAI");
		if (collectible == null)
			throw new ArgumentNullException ();

		Collectible = collectible;
		List<ICollectibleObjectsCollector> unreachableCollectibleCollectors = new List<ICollectibleObjectsCollector> ();
		PathsToStructuresFinder = new PathsToStructuresFinder<ICollectibleObjectsCollector> (
			agentAI.Character, GameRoot.Instance.StructuresCollection);
		PathsToStructuresFinder.StructurePointDelegate = (ICollectibleObjectsCollector x) => {
			return x.GetThrowingPoint ().Vector3;
		};
		PathsToStructuresFinder.Start (
			(ICollectibleObjectsCollector x) => {
				return IsCollectorValid(x);
			},
			unreachableCollectibleCollectors);
	}
	#endregion
	
	#region Properties
	
	private IMovementAI MovementAI { get; set; }
	private ISensesAI SensesAI { get; set; }
	private ICollectObjectAI CollectibleAI { get; set; }
	private ICollectibleObject Collectible { get; set; }

	/// <summary>
	/// True only after the collector search succeeded and the fetch child has validated its path to
	/// the item.
	/// </summary>
	public bool PathToItemAndDestinationFound
	{
		get { return PathToCollectorPossible && CollectItemBehavior != null && CollectItemBehavior.PathToItemFound; }
	}

	private CollectItemBehavior CollectItemBehavior { get; set; }
	private GoToClosestStructureBehavior<ICollectibleObjectsCollector, UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit> GoToClosestValidCollector { get; set; }
	private PathsToStructuresFinder<ICollectibleObjectsCollector> PathsToStructuresFinder { get; set; }
	private bool PathToCollectorPossible { get; set; }

	#endregion
	protected override void OnEnd ()
	{
		if (CollectItemBehavior != null)
			CollectItemBehavior.End ();
		if (GoToClosestValidCollector != null)
			GoToClosestValidCollector.End ();
		if (isCollectibleCollected)
			CollectibleAI.DetachCollectedObject ();

		if (PathsToStructuresFinder != null)
		{
			PathsToStructuresFinder.Destroy ();
			PathsToStructuresFinder = null;
		}
	}

	protected override BehaviorResult OnUpdate (float dTime)
	{
		MovementAI.MovementType = MovementType.Walking;

		// Before pickup the item must be free and collectible. After pickup, only its destruction
		// fails the behavior.
		if (!isCollectibleCollected)
		{
			if (Collectible.IsDestroyed || !Collectible.IsCollectible || Collectible.IsCarried)
				return BehaviorResult.failed;
		}
		else
		{
			if (Collectible.IsDestroyed)
				return BehaviorResult.failed;
		}
		// If the chosen collector stops accepting collectibles, the behavior fails at once.
		if (GoToClosestValidCollector != null && GoToClosestValidCollector.DestinationStructure != null)
		{
			if (!GoToClosestValidCollector.DestinationStructure.CanReceiveCollectibles())
				return BehaviorResult.failed;
		}

		// Runs once, because the finder is destroyed after its result is read. The collector found
		// only proves that one is reachable; the carrying child makes its own choice later.
		if (PathsToStructuresFinder != null && PathsToStructuresFinder.PathsCalculated)
		{
			List<ICollectibleObjectsCollector> unreachableCollectors = new List<ICollectibleObjectsCollector>();
			ICollectibleObjectsCollector closests = PathsToStructuresFinder.GetCurrentClosestByPathStructure (
				(PathFinder x, ICollectibleObjectsCollector y) => {
					return IsCollectorValid(y) && IsPathToCollectorValid(x,y);
				},
				unreachableCollectors);
			AddCollectorsToUnreachable (unreachableCollectors);
			PathsToStructuresFinder.Destroy();
			PathsToStructuresFinder = null;
			if (closests != null)
			{
				PathToCollectorPossible = true;
			}
			else
			{
				return BehaviorResult.failed;
			}
		}

		if (!isCollectibleCollected)
		{
			Vector3 agentPosition = AgentAI.Character.Position;
			// A closer item of the same type with a valid straight path ends the behavior, but
			// only after the fetch child exists. Squared distances compare the same way as plain
			// ones: 4 and 3 become 16 and 9.
			ICollectibleObject closestCollectible = SensesAI.CollectiblesMemory.GetClosest (
				true, true, x => x.CollectibleType == Collectible.CollectibleType);
			if (closestCollectible != null && closestCollectible != Collectible)
			{
				float distanceToCurrent = Collectible != null ? (Collectible.Rigidbody.position - agentPosition).sqrMagnitude : 0.0f;
				float distanceToClosestCollectible = (closestCollectible.Rigidbody.position - agentPosition).sqrMagnitude;
				if (distanceToClosestCollectible < distanceToCurrent &&
					MovementUtils.IsStraightPathValid(agentPosition, closestCollectible.Rigidbody.position, MovementAI.PathfindingTags) &&
					CollectItemBehavior != null)
				{
					return BehaviorResult.completed;	//In this case don't return failed
				}
			}

			// The fetch child is created only once a reachable collector is known, so the item is
			// picked up only when it can be delivered.
			if (CollectItemBehavior == null && PathToCollectorPossible)
				CollectItemBehavior = new CollectItemBehavior (AgentAI, Collectible, true, false, true);
			
			if (CollectItemBehavior != null)
			{
				// A completed result falls through so that delivery starts in the same update.
				// While the collector search is pending there is no child, and the update returns
				// running.
				switch (CollectItemBehavior.Update (dTime))
				{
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
		
		if (isCollectibleCollected)
		{
			if (GoToClosestValidCollector == null)
			{
				// The delegates route structure checks through this class and use each collector's
				// throwing point as the destination.
				GoToClosestValidCollector = new GoToClosestStructureBehavior<ICollectibleObjectsCollector,
				UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit>(AgentAI,
				                                                           BlackBoxMemoryUnitIdentifier.UnreachableCollectibleObjectsCollectors,
				                                                           false, true);
				GoToClosestValidCollector.IsPathToStructureValidDelegate = IsPathToCollectorValid;
				GoToClosestValidCollector.IsCurrentPathToStructureLastPointValidDelegate = IsDistanceToCollectorValid;
				GoToClosestValidCollector.GetDestinationPointDelegate = (ICollectibleObjectsCollector x) => {
					return x.GetThrowingPoint();
				};
				GoToClosestValidCollector.IsStructureValidTargetDelegate = (ICollectibleObjectsCollector x) => {
					return IsCollectorValid(x);
				};
			}
			
			if (GoToClosestValidCollector.Update (dTime) == BehaviorResult.failed)
				return BehaviorResult.failed;
			
			if (GoToClosestValidCollector.DestinationStructure != null)
			{
				// The release happens once the agent's position is within the extended throw range
				// of the destination's throwing point.
				if (IsDistanceToCollectorValid(AgentAI.Character.Position,GoToClosestValidCollector.DestinationStructure))
				{
					CollectibleAI.DetachCollectedObject();
					// The item stops being collectible, and a timed task is queued with it,
					// timeToCollectAfterReleasing and true.
					Collectible.IsCollectible = false;
					GameRoot.Instance.TaskManager.Add(new IsCollectibleTimedTask(Collectible, timeToCollectAfterReleasing, true));
					Vector3 targetPoint = GoToClosestValidCollector.DestinationStructure.GetThrowingPoint().Vector3;
					Vector3 distance = targetPoint - Collectible.Rigidbody.position;
					// Flight time is throwDurationMargin plus ThrowApogeumTime of a third of the
					// distance; a 9-unit throw gives 1 + ThrowApogeumTime(3).
					float throwDuration = throwDurationMargin + PhysicsUtils.ThrowApogeumTime(distance.magnitude / 3.0f);
					Vector3 throwVelocity = PhysicsUtils.ThrowVelocity (Collectible.Rigidbody.position, targetPoint, throwDuration);
					Collectible.Rigidbody.velocity = throwVelocity;

					return BehaviorResult.completed;
				}
			}
		}
		return BehaviorResult.running;
	}

	/// <summary>
	/// Rejects collectors that are destroyed, not placed, not receiving now, or whose types lack
	/// the item's type.
	/// </summary>
	private bool IsCollectorValid(ICollectibleObjectsCollector collector)
	{
		if (collector.IsDestroyed)
			return false;
		if (!collector.IsPlaced)
			return false;
		if (!collector.CanReceiveCollectibles ())
			return false;
		if (!collector.GetCollectibleTypes ().Contains (Collectible.CollectibleType))
			return false;
		return true;
	}

	private bool IsPathToCollectorValid(PathFinder pathFinder, ICollectibleObjectsCollector collector)
	{
		
		if (!pathFinder.IsLastPointAvailable()) 
			return false;
		Vector3 pathEnd = pathFinder.LastPoint ();
		// Squared distances are compared: with a ThrowRange of 5, the path must end within 5 units
		// (25 squared) of the throwing point.
		float distanceFromLastPathPoint = (collector.GetThrowingPoint().Vector3 - pathEnd).sqrMagnitude;
		float distance = CollectibleAI.ThrowRange;
		if (distanceFromLastPathPoint > distance * distance)
			return false;
		return true;
	}

	private bool IsDistanceToCollectorValid (Vector3 position, ICollectibleObjectsCollector collector)
	{
		float distance = (collector.GetThrowingPoint().Vector3 - position).sqrMagnitude;
		// The limit is (ThrowRange + throwMargin) squared, written out; with a ThrowRange of 5 and
		// a throwMargin of 1 it is 25 + 10 + 1 = 36, so release happens within 6 units.
		float maxthrowRange = CollectibleAI.ThrowRange;
		//Calculated value for knowing, when to release the object
		if (distance > maxthrowRange * maxthrowRange + 2.0f * maxthrowRange * throwMargin + throwMargin * throwMargin) 
			return false;
		return true;
	}

	/// <summary>
	/// Gets or creates the agent's unreachable-collectors memory unit, kept when empty and given a
	/// base lifetime of 10, then adds the collectors through AddUniqueRange.
	/// </summary>
	private void AddCollectorsToUnreachable(IEnumerable<ICollectibleObjectsCollector> collectors)
	{
		UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit unreachables;
		if (!AgentAI.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibleObjectsCollectors, out unreachables))
		{
			unreachables = new UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit();
			unreachables.DestroyWhenEmpty = false;
			unreachables.BaseLifetime = 10;
			AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableCollectibleObjectsCollectors, unreachables);
		}
		unreachables.AddUniqueRange(collectors, true);
	}

	/// <summary>
	/// Appends the agent root's instance ID directly to the type name, as CollectItemBehavior does.
	/// </summary>
	public override string ToString()
	{
		string ret = this.GetType().Name + AgentAI.Character.AgentRoot.GetInstanceID();
		return ret;
	}
}
