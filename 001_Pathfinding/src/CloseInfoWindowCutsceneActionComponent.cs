/*
 * Closes whatever info window the InfoWindowManager has open when the action runs.
 */
using UnityEngine;

public class CloseInfoWindowCutsceneActionComponent : ICutsceneActionComponent
{
    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        GameRoot.Instance.InfoWindowManager.Close();
    }
}
