/*
 * Factory for on-screen notifications anchored at world positions. It provides show/hide icons for
 * resource, fatigue, growth, injury, immunity and danger states, and text popups for damage,
 * health and stamina. It can also register any notification object.
 */
using UnityEngine;

public interface INotificationCenter
{
    ShowHideNotificationObject GetElectricityNotification(IVector3 notificationPos);
    ShowHideNotificationObject GetBioMassNotification(IVector3 notificationPos);
    ShowHideNotificationObject GetPSINotification(IVector3 notificationPos);
    ShowHideNotificationObject GetExhaustedNotification(IVector3 notificationPos);
    ShowHideNotificationObject GetAdultNotification(IVector3 notificationPos);
    ShowHideNotificationObject GetWoundedNotification(IVector3 notificationPos);
	/// <summary>
	/// Text variants take the string to display along with the anchor position.
	/// </summary>
	TextNotification GetDamageNotification(IVector3 notificationPos, string text);
    TextNotification GetHealthNotification(IVector3 notificationPos, string text);
    TextNotification GetStaminaNotification(IVector3 notificationPos, string text);
    TextNotification GetExhaustationNotification(IVector3 notificationPos, string text);

    ShowHideNotificationObject GetImmuneNotification(IVector3 notificationPos);
    ShowHideNotificationObject GetLocalizeNotification(IVector3 notificationPos);
    ShowHideNotificationObject GetDangerNotification(IVector3 notificationPos);

    /// <summary>
    /// Registers a notification object that was created outside these factory methods.
    /// </summary>
    void AddNotification(INotificationObject notificationObject);
}
