using System;
using UnityEngine;

/// <summary>
/// <para>Component managing ObjectivesWindow</para>
/// </summary>
public class ObjectivesWindowManagerComponent : MonoBehaviour, IObjectivesWindowManager
{
    #region Public properties

    public ObjectivesWindowComponent objectivesWindow;

    #endregion

    #region Private proprerties

    private Action CurrentReceiver { get; set; }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        if (this.objectivesWindow == null)
        {
            throw new NullReferenceException("objectivesWindow");
        }

        this.objectivesWindow.OkClicked += this.ObjectivesWindow_OkClicked;
        Messenger.Broadcast(MessangerMessage.ObjectivesWindowManagerCreated, new CreationMessage<IObjectivesWindowManager>(MessangerMessage.ObjectivesWindowManagerCreated, this));
    }


    
    #endregion

    #region IObjectivesWindowManager

    /// <summary>
    /// Replaces any pending receiver; only the latest caller is run on OK.
    /// </summary>
    public void Show(IInfoWindowData data, Action resultReceiver)
    {
        this.objectivesWindow.SetData(data);
        this.CurrentReceiver = resultReceiver;
    }
    
    #endregion

    #region Events handling

    private void ObjectivesWindow_OkClicked(object sender, EventArgs args)
    {
        // Cleared before the call, so a second OK click without a new Show calls nothing and a
        // receiver that calls Show again keeps its new receiver.
        var receiver = this.CurrentReceiver;
        this.CurrentReceiver = null;
        if (receiver != null)
        {
            receiver();
        }
    }

    #endregion
}
