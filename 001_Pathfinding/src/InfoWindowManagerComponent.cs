/*
 * Wraps one InfoWindowComponent and broadcasts itself through Messenger on Awake. It calls the
 * receiver from the latest Show once when OK is clicked. Close hides the window and drops the
 * receiver, so a later click does nothing.
 */
using System;
using UnityEngine;

public class InfoWindowManagerComponent : MonoBehaviour, IInfoWindowManager
{
    public InfoWindowComponent infoWindow;

    private Action CurrentReceiver { get; set; }

    void Awake()
    {
        if (this.infoWindow == null)
        {
            throw new NullReferenceException("infoWindow");
        }

        this.infoWindow.OkClicked  += InfoWindow_OkClicked;

        var tmp_message = new CreationMessage<IInfoWindowManager>(MessangerMessage.InfoWindowManagerCreated, this);
        Messenger.Broadcast<CreationMessage<IInfoWindowManager>>(MessangerMessage.InfoWindowManagerCreated, tmp_message);
    }

    public void Show(IInfoWindowData data, Action resultReceiver)
    {
        this.infoWindow.SetData(data);
        this.CurrentReceiver = resultReceiver;
    }

    public void Close()
    {
        this.infoWindow.Close();
        this.CurrentReceiver = null;
    }

    private void InfoWindow_OkClicked(object sender, EventArgs args)
    {
        // The receiver is cleared before it is invoked, so a receiver that shows a new window
        // keeps its new receiver.
        var tmp_action = this.CurrentReceiver;
        this.CurrentReceiver = null;

        if (tmp_action != null)
        {
            tmp_action();
        }
    }
}
