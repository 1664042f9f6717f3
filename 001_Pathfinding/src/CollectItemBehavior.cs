/*
 * Walks an agent to a collectible and attaches it to the agent once it is in range. The
 * constructor starts a path query from the agent to the item's rigidbody, and updates poll it. If
 * the path has no last point or ends farther than CollectDistance from the item, the item is
 * recorded as unreachable and the behavior fails. A validated path clears the finder, and the next
 * update creates a Navigator toward the item's rigidbody. The behavior also fails when the item is
 * destroyed, no longer collectible or already carried, or when navigation fails.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;
using System;

public class CollectItemBehavior : Behavior {

	/// <summary>
	/// Holds the junction returned when the item is attached.
	/// </summary>
	private ICollectibleJunction junction;

	#region Fields

	#endregion

	#region Constructors

	public CollectItemBehavior (IAgentAI agentAI, ICollectibleObject collectible, bool wanderDuringSearch, bool interruptable, bool interruptableByPlayer)
		: base (agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		CollectibleAI = agentAI as ICollectObjectAI;

		if (MovementAI == null)
			throw new GameException ("'agentAI' is not of type IMovementAI");
		if (CollectibleAI == null)
			throw new GameException ("'agentAI' is not of type ICollectibleAI");
		if (collectible == null)
			throw new ArgumentNullException ();

		Collectible = collectible;
		Target = new Vector3Rigidbody (Collectible.Rigidbody);
		List<IPathModifier> listOfPathModifiers = new List<IPathModifier>();
		listOfPathModifiers.Add(new StartEndModifier());
		listOfPathModifiers.Add(new ValidCellsOnlyModifier());
		PathFinder = new PathFinder();
		PathFinder.Start (agentAI.Character.Position, collectible.Rigidbody.position, MovementAI.PathfindingTags, listOfPathModifiers);
	}
	#endregion

	#region Properties

	private IMovementAI MovementAI { get; set; }
	private ICollectObjectAI CollectibleAI { get; set; }
	private ICollectibleObject Collectible { get; set; }
	private IVector3 Target { get; set; }
	private Navigator Navigator { get; set; }
	private PathFinder PathFinder { get; set; }

	/// <summary>
	/// True once the path query has succeeded and the finder is cleared.
	/// </summary>
	public bool PathToItemFound
	{
		get { return PathFinder == null; }
	}
	#endregion

	protected override void OnEnd ()
	{
		if (Navigator != null)
			Navigator.IsStopped.Value = true;
	}

	protected override BehaviorResult OnUpdate (float dTime)
	{
		MovementAI.MovementType = MovementType.Walking;

		if (Collectible.IsDestroyed || !Collectible.IsCollectible || Collectible.IsCarried)
			return BehaviorResult.failed;

		// The finder is null here only after the path was validated, so the Navigator appears on
		// the update after validation.
		if (PathFinder == null && Navigator == null)
		{
			Navigator = new Navigator (AgentAI, Target);

		}

		if (PathFinder != null)
		{
			if (PathFinder.IsPathCalculated)
			{
				if (!PathFinder.IsLastPointAvailable()) {
					AddCollectibleToUnreachables (Collectible);
					return BehaviorResult.failed;					
				}
				Vector3 pathEnd = PathFinder.LastPoint();
				// With a CollectDistance of 2, a path ending 2.5 from the item is rejected.
				if ((Collectible.Rigidbody.position - pathEnd).magnitude > CollectibleAI.CollectDistance) {
					AddCollectibleToUnreachables (Collectible);
					return BehaviorResult.failed;
				}
				PathFinder = null;
			}
		}
		// The Navigator receives CollectDistance and half of it, e.g. 2 and 1; a failed update
		// marks the item unreachable.
		if (Navigator != null && 
			!Navigator.Update (dTime,
			                           CollectibleAI.CollectDistance,
			                           CollectibleAI.CollectDistance * 0.5f,
			                           false))
		{
			AddCollectibleToUnreachables (Collectible);
			return BehaviorResult.failed;
		}

		// The range check runs even while the path query is pending, so an item already in range
		// is picked up at once. Any object the agent already holds is detached first.
		if (CollectibleAI.IsCollectibleObjectInRange (Collectible))
		{
			CollectibleAI.DetachCollectedObject ();
			junction = CollectibleAI.AttachCollectedObject (Collectible);
			if (Navigator != null)
			{
				Navigator.IsStopped.Value = true;
			}
			return BehaviorResult.completed;
		}
		return BehaviorResult.running;
	}

	/// <summary>
	/// Gets or creates the agent's unreachable-collectibles memory unit, built with 10 and false,
	/// and adds the item through AddUnique.
	/// </summary>
	private void AddCollectibleToUnreachables(ICollectibleObject collectible)
	{
		UnreachableCollectiblesBlackBoxMemoryUnit unreachableCollectiblesPosition;
		if (!AgentAI.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableCollectiblesPosition))
		{
			unreachableCollectiblesPosition = new UnreachableCollectiblesBlackBoxMemoryUnit(10, false);
			AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, unreachableCollectiblesPosition);
		}
		unreachableCollectiblesPosition.AddUnique(collectible, true);
	}
	/// <summary>
	/// Appends the agent root's instance ID directly to the type name, with no separator.
	/// </summary>
	public override string ToString()
	{
		string ret = this.GetType().Name + AgentAI.Character.AgentRoot.GetInstanceID();
		return ret;
	}
}
