/*
 * Sends an agent to the closest usable house and reserves a room there. A
 * GoToClosestStructureBehavior does the movement and house selection, using this class's callbacks
 * for the destination point, path validity and house validity. Once that helper names a
 * destination, a room is reserved. The behavior fails if the house stops being valid or has no
 * free room. OnEnd ends the helper, releases any reservation and stops movement.
 */
using UnityEngine;

public class HousingBehavior : Behavior
{
    public HousingBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer) :
		base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;

		if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");

		// The helper is built after the base constructor has stored the interruptibility flags, so
		// it receives them.
		GoToClosestAvailableHouseBehavior = new GoToClosestStructureBehavior<IHouse, UnreachableHousesBlackBoxMemoryUnit>(agentAI, BlackBoxMemoryUnitIdentifier.UnreachableHouses, Interruptable, InterruptableByPlayer);
		GoToClosestAvailableHouseBehavior.GetDestinationPointDelegate = GetDestinationPoint;
		GoToClosestAvailableHouseBehavior.IsPathToStructureValidDelegate = IsPathToStructureValid;
		GoToClosestAvailableHouseBehavior.IsStructureValidTargetDelegate = IsStructureValid;
	}

	private GoToClosestStructureBehavior<IHouse, UnreachableHousesBlackBoxMemoryUnit> GoToClosestAvailableHouseBehavior { get; set; }
	private IMovementAI MovementAI { get; set; }
	private IHouse DestinationHouse { get; set; }
    private bool RoomReserved { get; set; }

    protected override void OnEnd()
	{
		GoToClosestAvailableHouseBehavior.End();
		if (DestinationHouse != null)
		{
			DestinationHouse.ReleaseRoomReservation(AgentAI.Character);
		}
		MovementAI.StopMovement();
	}

	protected override BehaviorResult OnUpdate(float dTime)
	{
		MovementAI.MovementType = MovementType.Walking;

		BehaviorResult result = GoToClosestAvailableHouseBehavior.Update(dTime);
		if (result != BehaviorResult.running)
			return result;

		if (DestinationHouse != null && !IsStructureValid(DestinationHouse))
			return BehaviorResult.failed;
		
		if (DestinationHouse == null && GoToClosestAvailableHouseBehavior.DestinationStructure != null)
		{
			DestinationHouse = GoToClosestAvailableHouseBehavior.DestinationStructure;
		}

        if (!RoomReserved && DestinationHouse != null)
		{
			if (!DestinationHouse.HasFreeRoom())
				return BehaviorResult.failed;
			DestinationHouse.ReserveRoom(AgentAI.Character);
            RoomReserved = true;
		}

		return base.OnUpdate(dTime);
	}

    private bool IsStructureValid(IHouse house)
    {
        if (house.IsDestroyed) return false;
		if (!house.IsOpperational()) return false;
		// Once this agent holds a reservation, the house stays valid even with no other free room
		// left.
		if (RoomReserved) return true;
		return house.HasFreeRoom();
    }

    private bool IsPathToStructureValid(PathFinder pathFinder, IHouse house)
    {
        // The non-short-circuit & runs the helper's own path check even when the house itself is
        // invalid.
        bool ret = (IsStructureValid(house) & GoToClosestAvailableHouseBehavior.IsPathToStructureValid(pathFinder, house));
        return ret;
    }

    private IVector3 GetDestinationPoint(IHouse house)
    {
        return new Vector3Wrapper(house.GetInsidePoint());
    }
}
