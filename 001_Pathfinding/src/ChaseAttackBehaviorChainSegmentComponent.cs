/*
 * Chain segment that hands its character a ChaseAttackBehavior aimed at the attackTarget
 * component's target, and fails fast when that reference is unset.
 */
using UnityEngine;

public class ChaseAttackBehaviorChainSegmentComponent : IBehaviorChainSegmentComponent 
{
    // INTERFACE -----------------------------------------------------------

    public IAttackTargetComponent attackTarget;

    // OVERRIDE ------------------------------------------------------------

    protected override IBehavior OnInitialize(ICharacter character)
    {
        if(attackTarget == null)
            throw new System.NullReferenceException("attackTarget");

        // Character is already the passed-in character here, since Initialize assigns it before
        // calling OnInitialize.
        var behavior = new ChaseAttackBehavior(Character.AgentAI, attackTarget.AttackTarget, false, false, true);

        return behavior;
    }
}
