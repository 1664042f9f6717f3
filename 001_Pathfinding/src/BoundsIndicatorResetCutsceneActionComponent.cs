/*
 * Broadcasts a null tutorial selection indicator target, clearing it, and adds no cleanup step of
 * its own.
 */
using UnityEngine;

public class BoundsIndicatorResetCutsceneActionComponent : ICutsceneActionComponent
{
    protected override void OnDoAction(ICutsceneController controller)
    {
        Messenger.Broadcast<SetValueMessage<Transform>>(MessangerMessage.SetTutorialSelectionIndicatorTarget,
            new SetValueMessage<Transform>(null));
    }
}
