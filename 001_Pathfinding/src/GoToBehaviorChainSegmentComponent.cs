/*
 * Chain segment that sends its character to a target transform. When the character belongs to a
 * group, it becomes leader, and each member visited gets its own move to a formation slot around
 * that destination. Only the leader's behavior is returned, so only its end finishes the segment.
 */
using UnityEngine;

public class GoToBehaviorChainSegmentComponent : IBehaviorChainSegmentComponent 
{
    // INTERFACE -----------------------------------------------------------

    public Transform target;
    public MovementType movementType;
	public float successfulDistanceFromTarget = 0.1f;

    // OVERRIDE ------------------------------------------------------------

    protected override IBehavior OnInitialize(ICharacter character)
    {
        // With no target set, the segment's own transform becomes the destination, and the field
        // keeps it for later runs.
        if(target == null)
            target = transform;

		IVector3 destination = new Vector3Transform(target);
        var behavior = new GoToBehavior(character.AgentAI, destination, false, false);

        behavior.MovementType = movementType;
		behavior.SuccessfulDistanceFromTarget = successfulDistanceFromTarget;

        CharactersGroup charactersGroup = character.Group.CharactersGroup;
        if(charactersGroup != null)
        {
            charactersGroup.SetLeader(character);
            charactersGroup.ForeachMember(false, obj =>
            {
				Vector3 positionInFormation;
				// Formation slots are computed once, from the destination's position at
				// initialization.
				charactersGroup.CalculatePositionInFormationWorld(destination.Vector3, obj, out positionInFormation);

				var movement = new GoToBehavior(obj.AgentAI, new Vector3Wrapper(positionInFormation), false, false);
                movement.MovementType = movementType;
				movement.SuccessfulDistanceFromTarget = successfulDistanceFromTarget;
                obj.AgentAI.Behavior = movement;
            });
        }

        return behavior;
    }
}
