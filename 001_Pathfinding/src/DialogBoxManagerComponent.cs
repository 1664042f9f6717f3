/*
 * Wraps one DialogBoxComponent and broadcasts itself through Messenger on Awake. Yes and No clicks
 * go to the callback passed with the latest Show call. Only one receiver is held: showing again
 * replaces the previous callback, and a click consumes it so it fires at most once.
 */
using System;
using UnityEngine;

public class DialogBoxManagerComponent : MonoBehaviour, IDialogBoxManager
{
    public DialogBoxComponent dialogBox;

    private Action<DialogBoxButtons> CurrentReceiver { get; set; }

    void Awake()
    {
        // Fails fast in Awake, because the handlers below and IsDialogBoxVisible both dereference
        // dialogBox.
        if (this.dialogBox == null)
        {
            throw new NullReferenceException("dialogBox");
        }

        this.dialogBox.YesClicked += DialogBox_YesClicked;
        this.dialogBox.NoClicked += DialogBox_NoClicked;

        var tmp_message = new CreationMessage<IDialogBoxManager>(MessangerMessage.DialogBoxManagerCreated, this);
        Messenger.Broadcast<CreationMessage<IDialogBoxManager>>(MessangerMessage.DialogBoxManagerCreated, tmp_message);
    }

    public bool IsDialogBoxVisible
    {
        get { return this.dialogBox.gameObject.activeInHierarchy; }
    }

    public void Show(string text, DialogBoxButtons buttons, Action<DialogBoxButtons> resultReceiver)
    {
        this.dialogBox.Show(text, buttons);
        this.CurrentReceiver = resultReceiver;
    }

    private void DialogBox_YesClicked(object sender, EventArgs args)
    {
        // The receiver is cleared before it is invoked, so a callback that calls Show again keeps
        // its new receiver instead of having it wiped.
        var receiver = this.CurrentReceiver;
        this.CurrentReceiver = null;
        if (receiver != null) receiver(DialogBoxButtons.Yes);
    }

    private void DialogBox_NoClicked(object sender, EventArgs args)
    {
        var receiver = this.CurrentReceiver;
        this.CurrentReceiver = null;
        if (receiver != null) receiver(DialogBoxButtons.No);
    }
}
