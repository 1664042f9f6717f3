using System;
using UnityEngine;

/// <summary>
/// <para>Component managing IslandInfoWindow</para>
/// </summary>
public class IslandInfoWindowManagerComponent : MonoBehaviour, IIslandInfoWindowManager
{
	#region Public properties

	public IslandInfoWindowComponent islandInfoWindow;

    #endregion

    #region Private proprerties

	private Action CurrentReceiver { get; set; }

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		if (this.islandInfoWindow == null)
		{
			throw new NullReferenceException("islandInfoWindow");
		}

		// Subscribing before the broadcast means a listener that calls Show right away still gets
		// its receiver run on OK.
		this.islandInfoWindow.OkClicked += this.IslandInfoWindow_OkClicked;
		Messenger.Broadcast(MessangerMessage.IslandInfoWindowManagerCreated, new CreationMessage<IIslandInfoWindowManager>(MessangerMessage.IslandInfoWindowManagerCreated, this));
	}

	#endregion

	#region IIslandInfoWindowManager

	/// <summary>
	/// Replaces any pending receiver, so an earlier caller that never saw OK is never called back.
	/// </summary>
	public void Show(IIslandInfoWindowData data, Action resultReceiver)
	{
		this.islandInfoWindow.SetData(data);
		this.CurrentReceiver = resultReceiver;
	}

	#endregion

	#region Events handling

	private void IslandInfoWindow_OkClicked(object sender, EventArgs args)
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
