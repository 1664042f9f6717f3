/*
 * Makes the action's character chase and attack a configured target, and can switch it to idle
 * when that chase ends. The behavior is kept only when the idle switch is wanted. OnCleanUp
 * unsubscribes from it, so a chase that ends after cleanup no longer replaces the character's
 * behavior.
 */
using System;
using UnityEngine;

public class AttackTargetCutsceneActionComponent : ICharacterCutsceneActionComponent
{
    public IAttackTargetComponent attackTarget;

    public bool idleBehaviorOnComplete;

    private IBehavior Behavior
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        if(attackTarget == null)
        {
            throw new NullReferenceException("attackTarget");
        }

        // Both the component and its target are checked, so the chase is never built with a null
        // target.
        if(attackTarget.AttackTarget == null)
        {
            throw new NullReferenceException("attackTarget.AttackTarget");
        }

        ChaseAttackBehavior chaseAttackBehavior = new ChaseAttackBehavior(Character.AgentAI, attackTarget.AttackTarget, false, false, true);

        this.Character.AgentAI.Behavior = chaseAttackBehavior;

        if(idleBehaviorOnComplete)
        {
            this.Behavior = chaseAttackBehavior;

            this.Behavior.BehaviorEnded += Behavior_BehaviorEnded;
        }
    }

    private void Behavior_BehaviorEnded(object sender, EventArgs args)
    {
        this.Behavior = null;

        IdleBehavior idleBehavior = new IdleBehavior(this.Character.AgentAI, false, false);

        this.Character.AgentAI.Behavior = idleBehavior;
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        if(this.Behavior != null)
        {
            this.Behavior.BehaviorEnded -= Behavior_BehaviorEnded;
            this.Behavior = null;
        }
    }
}
