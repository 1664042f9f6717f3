/*
 * Blocks player input during a cutscene step by cancelling InputManager events: general actions,
 * cancel actions, and GUI actions, the last optionally filtered by target name. Actions sharing a
 * lockName share one PerformingActionLock registered on the controller. That lock tracks which
 * action currently holds input, so a later action taking it releases the earlier one's handlers
 * first. Cleanup always calls Release, which detaches this action's handlers.
 */
using System;
using System.Linq;
using UnityEngine;

public class PerformingActionLockCutsceneActionComponent : ICutsceneActionComponent
{
    public string lockName;

    public bool supervisePerformActions;

    public bool supervisePerformGUIActions;

    public bool supervisePerformCancelActions;

    public SupervisionType guiActionSupervisionType;

    public string[] guiActionSuppervisedTargets;

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        // The first action with a given lockName registers a new lock, whose constructor locks it.
        // Later actions with the same name reuse that lock and take it over through Current.
        bool hasOtherLock = controller.ContainsObject(lockName);

        if (!hasOtherLock)
        {
            controller.RegisterObject(lockName, new PerformingActionLock(this));
        }
        else
        {
            PerformingActionLock otherLock = controller.GetObject(lockName) as PerformingActionLock;

            if (otherLock == null)
            {
                // A name already used by some other kind of registered object is rejected instead
                // of being overwritten.
                throw new GameException("Registered object with name: " + lockName + " is not of type PerformingActionLock");
            }

            otherLock.Current = this;
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        Release();
    }

    public void Lock()
    {
        GameRoot.Instance.InputManager.PerformingAction += PerformingAction;
        GameRoot.Instance.InputManager.PerformingGUIAction += PerformingGUIAction;
        GameRoot.Instance.InputManager.PerformingCancelAction += PerformingCancelAction;

        Debug.Log("Locked : " + lockName + " on " + gameObject.name);
    }

    public void Release()
    {
        GameRoot.Instance.InputManager.PerformingAction -= PerformingAction;
        GameRoot.Instance.InputManager.PerformingGUIAction -= PerformingGUIAction;
        GameRoot.Instance.InputManager.PerformingCancelAction -= PerformingCancelAction;

        Debug.Log("Released : " + lockName + " on " + gameObject.name);
    }

    private void PerformingAction(object sender, System.ComponentModel.CancelEventArgs args)
    {
        if (supervisePerformActions)
        {
            args.Cancel = true;
        }
    }

    private void PerformingGUIAction(object sender, GUIActionCancelEventArgs args)
    {
        if (supervisePerformGUIActions)
        {
            // Targets are matched by GameObject name, so every object with a listed name counts.
            // With AllowSupervised only listed targets get through; with BlocksSupervised only
            // listed targets are cancelled.
            bool targetIsSupervised = guiActionSuppervisedTargets.Contains(args.GameObject.name);

            if (guiActionSupervisionType == SupervisionType.AllowSupervised)
            {
                if (targetIsSupervised)
                {
                    return;
                }

                args.Cancel = true;

                return;
            }

            if (guiActionSupervisionType == SupervisionType.BlocksSupervised)
            {
                if (targetIsSupervised)
                {
                    args.Cancel = true;

                    return;
                }

                return;
            }
        }
    }

    private void PerformingCancelAction(object sender, System.ComponentModel.CancelEventArgs args)
    {
        if (supervisePerformCancelActions)
        {
            args.Cancel = true;
        }
    }

    public enum SupervisionType
    {
        BlocksSupervised,
        AllowSupervised
    }

    /// <summary>
    /// Holds the action that owns a named lock. Assigning a new owner releases the old one before
    /// locking the new one, so at most one action's handlers are attached through this lock.
    /// </summary>
    protected class PerformingActionLock
    {
        private PerformingActionLockCutsceneActionComponent current;

        public PerformingActionLock(PerformingActionLockCutsceneActionComponent currentOwner)
        {
            this.Current = currentOwner;
        }

        public PerformingActionLockCutsceneActionComponent Current
        {
            get
            {
                return current;
            }

            set
            {
                // Reassigning the same owner does nothing, which keeps Lock from subscribing the
                // handlers twice.
                if (current == value)
                {
                    return;
                }

                if (current != null)
                {
                    current.Release();
                }

                current = value;

                current.Lock();
            }
        }
    }
}
