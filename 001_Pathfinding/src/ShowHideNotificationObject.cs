/*
 * Show/hide wrapper that delegates to a ShowHideComponent on the game object when one exists.
 * Without one it toggles the object's active state, so fully shown and fully hidden simply mean
 * active and inactive.
 */
using UnityEngine;

public class ShowHideNotificationObject : NotificationObject, IShowHideNotification
{
    private ShowHideComponent showHideComponent;
    private bool released;

    public ShowHideNotificationObject(GameObject notificationObject, IVector3 position)
        : base(notificationObject, position)
    {
        GameObject = notificationObject;
        Position = position;

        NotificationObject = notificationObject;

        showHideComponent = notificationObject.GetComponent<ShowHideComponent>();

        // Starts hidden; callers show it when it is needed.
        Hide();
    }

    #region IShowHideNotification implementation

    private GameObject NotificationObject { get; set; }

    public bool IsFullyShown
    {
        get
        {
            // Without a component, showing is instant, so fully shown is just activeSelf.
            return showHideComponent == null ? NotificationObject.activeSelf : showHideComponent.IsFullyShown;
        }
    }

    public bool IsFullyHidden
    {
        get
        {
            return showHideComponent == null ? !NotificationObject.activeSelf : showHideComponent.IsFullyHidden;
        }
    }


    public void Show()
    {
        if (showHideComponent != null)
        {
            showHideComponent.Show();
        }
        else if (GameObject != null && !GameObject.activeSelf)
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
        else if (GameObject != null && GameObject.activeSelf)
        {
            GameObject.SetActive(false);
        }

    }

    public void SetVisibility(bool visible)
    {
        if (visible)
        {
            Show();
        }
        else
        {
            Hide();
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
