/*
 * Puts the action's character into a new IdleBehavior, replacing its current behavior; this class
 * adds no cleanup.
 */
using UnityEngine;

public class IdleBehaviorCutsceneActionComponent : ICharacterCutsceneActionComponent
{
    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        IdleBehavior idleBehavior = new IdleBehavior(this.Character.AgentAI, false, false);

        this.Character.AgentAI.Behavior = idleBehavior;
    }
}
