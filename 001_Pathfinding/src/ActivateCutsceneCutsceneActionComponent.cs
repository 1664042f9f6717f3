/*
 * Activates a target cutscene object and, when waitUntillActivatedCutsceneEnded is set, pauses the
 * calling cutscene until the activated one raises CutsceneEnded. The stored controller doubles as
 * the waiting flag. OnDoAction stores it and subscribes. Whichever comes first, the end event or
 * OnCleanUp, then unsubscribes, unpauses and clears it, so the second caller finds null and
 * returns.
 */
using System;
using UnityEngine;

public class ActivateCutsceneCutsceneActionComponent : ICutsceneActionComponent
{
    public GameObject cutsceneObject;

    public bool waitUntillActivatedCutsceneEnded = true;

    private ICutsceneController Controller
    {
        get;
        set;
    }

    private CutsceneControllerComponent CutsceneControllerComponent
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        if(cutsceneObject == null)
        {
            throw new NullReferenceException("cutsceneObject");
        }

        this.CutsceneControllerComponent = ObjectUtils.SafeGetComponent<CutsceneControllerComponent>(cutsceneObject);
        cutsceneObject.SetActive(true);

        if(waitUntillActivatedCutsceneEnded)
        {
            this.Controller = controller;
            controller.IsPaused = true;
            this.CutsceneControllerComponent.CutsceneEnded += CutsceneController_CutsceneEnded;
        }
    }

    private void CutsceneController_CutsceneEnded(object sender, EventArgs args)
    {
        PerformCleanupOperations();
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        PerformCleanupOperations();
    }

    private void PerformCleanupOperations()
    {
        // Null means no wait is pending, either because waiting was off or because cleanup already
        // ran, so the unsubscribe and unpause happen at most once.
        if (this.Controller == null)
        {
            return;
        }
        
        this.CutsceneControllerComponent.CutsceneEnded -= CutsceneController_CutsceneEnded;
        this.Controller.IsPaused = false;
        this.Controller = null;
    }
}
