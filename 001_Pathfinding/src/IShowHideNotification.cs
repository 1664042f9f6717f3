/*
 * Notification that can be shown or hidden and reports when it is fully in either state.
 */
using UnityEngine;

public interface IShowHideNotification : INotificationObject
{
    bool IsFullyShown { get; }
    bool IsFullyHidden { get; }

    void Show();
    void Hide();
}
