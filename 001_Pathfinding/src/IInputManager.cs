/*
 * Input layer with cancelable events for the primary, secondary, cancel and GUI actions, methods
 * that start each of the first three, a check of whether a GUI action may run on a control and
 * object, and a per-frame Update. Handlers receive CancelEventArgs, whose Cancel flag they can
 * set.
 */
using System;
using UnityEngine;
using System.ComponentModel;
public interface IInputManager
{
    event EventHandler<CancelEventArgs> PerformingAction;
    event EventHandler<CancelEventArgs> PerformingSecondaryAction;
    event EventHandler<CancelEventArgs> PerformingCancelAction;
    event EventHandler<GUIActionCancelEventArgs> PerformingGUIAction;

    void InitiatePerformAction();
    void InitiatePerformSecondaryAction();
    void InitiateCancelAction();
    bool CanPerformGUIAction(IControl control, GameObject gameObject);

    void Update(float dTime);
}
