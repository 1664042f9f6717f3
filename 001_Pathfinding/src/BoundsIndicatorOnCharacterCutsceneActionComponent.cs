/*
 * Points the tutorial selection indicator at the action's character root while the action is
 * active, and broadcasts a null target on cleanup to clear it again.
 */
using UnityEngine;

public class BoundsIndicatorOnCharacterCutsceneActionComponent : ICharacterCutsceneActionComponent
{
    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        Messenger.Broadcast<SetValueMessage<Transform>>(MessangerMessage.SetTutorialSelectionIndicatorTarget,
            new SetValueMessage<Transform>(Character.AgentRoot.transform));
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        Messenger.Broadcast<SetValueMessage<Transform>>(MessangerMessage.SetTutorialSelectionIndicatorTarget,
            new SetValueMessage<Transform>(null));
    }
}
