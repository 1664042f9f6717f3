/*
 * Stops the running cutscene through its controller as soon as this action runs.
 */
using UnityEngine;

public class EndCutsceneActionComponent : ICutsceneActionComponent
{
    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        controller.Stop();
    }
}
