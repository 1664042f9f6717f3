/*
 * Text notification wrapper with the same show/hide delegation as ShowHideNotificationObject. It
 * also writes the given text into the prefab's ChangingColorTextNotificationComponent during
 * construction.
 */
using UnityEngine;

public class TextNotification : NotificationObject, IShowHideNotification
{
    private ShowHideComponent showHideComponent;
    private bool released;

    public TextNotification(GameObject notificationObject, IVector3 position, string text)
        : base(notificationObject, position)
    {
        GameObject = notificationObject;
        Position = position;

        NotificationObject = notificationObject;
        showHideComponent = NotificationObject.GetComponent<ShowHideComponent>();        
        // Hidden first, so the text is written while the object is not yet shown.
        Hide();

        ChangingColorTextNotificationComponent changingColor = NotificationObject.SafeGetComponent<ChangingColorTextNotificationComponent>();
        changingColor.Text = text;
    }

    #region IShowHideNotification implementation

    private GameObject NotificationObject { get; set; }

    public bool IsFullyShown
    {
        get
        {
            return showHideComponent == null ? NotificationObject.activeSelf : showHideComponent.IsFullyShown;
        }
    }

    public bool IsFullyHidden
    {
        get
        {
            // Without a ShowHideComponent, Hide deactivates the object, so IsFullyHidden becomes
            // true at once.
            return showHideComponent == null ? !NotificationObject.activeSelf : showHideComponent.IsFullyHidden;
        }
    }


    public void Show()
    {
        if(showHideComponent != null)
        {
            showHideComponent.Show();
        }
        else
        {
            GameObject.SetActive(true);
        }
        
    }

    public void Hide()
    {
        if (showHideComponent != null)
        {
            showHideComponent.Hide();
        }
        else
        {
            GameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroying the wrapper also destroys its game object through NotificationObject.OnDestroy.
    /// </summary>
    public void Release()
    {
        Destroy();
    }

    #endregion
}
