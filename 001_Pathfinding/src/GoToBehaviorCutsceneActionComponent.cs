/*
 * Sends the action's character to this action's own transform with the chosen movement type, and
 * can switch it to idle once that behavior ends. The behavior reference is held only when
 * idleBehaviorOnComplete is set. Cleanup unsubscribes, so an end that comes after cleanup no
 * longer changes the character.
 */
using System;
using UnityEngine;

public class GoToBehaviorCutsceneActionComponent : ICharacterCutsceneActionComponent
{
    public MovementType movementType;

    public bool idleBehaviorOnComplete;

    private IBehavior Behavior
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        IVector3 destination = new Vector3Transform(this.transform);

        GoToBehavior goToBehavior = new GoToBehavior(this.Character.AgentAI, destination, false, false);

        goToBehavior.MovementType = this.movementType;
        // The goal counts as reached within 0.1 units of the target transform.
        goToBehavior.SuccessfulDistanceFromTarget = 0.1f;

        this.Character.AgentAI.Behavior = goToBehavior;

        if (idleBehaviorOnComplete)
        {
            this.Behavior = goToBehavior;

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

        if (this.Behavior != null)
        {
            this.Behavior.BehaviorEnded -= Behavior_BehaviorEnded;
            this.Behavior = null;
        }
    }
}
