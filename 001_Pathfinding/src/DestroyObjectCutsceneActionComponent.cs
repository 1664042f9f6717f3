/*
 * Destroys one assigned Transform when the action runs; a missing target throws instead of being
 * skipped.
 */
using System;
using UnityEngine;

public class DestroyObjectCutsceneActionComponent : ICutsceneActionComponent
{
    public Transform target;

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        if(target == null)
        {
            throw new NullReferenceException("target");
        }

        ObjectUtils.Destroy(target);
    }
}
