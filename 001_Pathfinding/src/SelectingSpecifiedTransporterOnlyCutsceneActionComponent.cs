/*
 * Makes the player select one particular transporter, the one at the spaceport on cell (x, z).
 * When the action runs, it finds that spaceport, optionally pauses the cutscene, points the
 * tutorial selection indicator at the transporter and subscribes to three input events. Actions
 * are cancelled until the player, while in object selecting state, clicks that transporter; GUI
 * and cancel actions are blocked according to the two flags. The click, or cleanup if it comes
 * first, unsubscribes the handlers, clears the indicator and unpauses. A null Controller marks
 * that this has been done.
 */
using UnityEngine;
using System.ComponentModel;

public class SelectingSpecifiedTransporterOnlyCutsceneActionComponent : ICutsceneActionComponent 
{
	
	//cell identifying spaceport which is to be selected
	public int x;
	public int z;
	public bool waitUntilSelected = true;
	public bool blocksPerformGUIActions = true;
	public bool blocksCancelAction = true;
	
	
	//private state
	private ICutsceneController Controller {get;set;}
	private ISpaceport Spaceport {get;set;}
	private GameObject SelectionIndicator {get;set;}
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		Cell selectionCell = new Cell(x, z);
		
		// The cast yields null both when the cell is empty and when the structure there is not a
		// spaceport, so one check covers both cases.
		Spaceport = GameRoot.Instance.PlacementGrid.GetStructureAt(selectionCell) as ISpaceport;
		
		if (this.Spaceport == null)
		{
			throw new GameException("No structure to select at: " + selectionCell + " or structure is not a ISpaceport");
		}
		
		// Controller is stored on every run, so cleanup always removes the input handlers and the
		// indicator. The cutscene is paused only when waitUntilSelected is set.
		this.Controller = controller;
		if (waitUntilSelected)
		{
			this.Controller.IsPaused = true;
		}
		
		Messenger.Broadcast <SetValueMessage<Transform>>(MessangerMessage.SetTutorialSelectionIndicatorTarget, new SetValueMessage<Transform>(this.Spaceport.Transporter.GameObject.transform));
			
		GameRoot.Instance.InputManager.PerformingAction += PerformingAction;
		GameRoot.Instance.InputManager.PerformingGUIAction += PerformingGUIAction;
		GameRoot.Instance.InputManager.PerformingCancelAction += PerformingCancelAction;
			 
		
	}
	
	/// <summary>
	/// Runs before each input action, and setting args.Cancel stops that action. Only a click on
	/// the required transporter is left uncancelled, and that click ends the wait.
	/// </summary>
	private void PerformingAction(object sender, CancelEventArgs args)
	{

		//prevent action when not in object selecting state
		if (!(GameRoot.Instance.UserControlState is ObjectSelectingUserControlState))
		{
			//cancel action
			args.Cancel = true;
			return;
		}
		
		ITransporter selectedTransporter = GetCurrentTransporterUnderCursor();
		
		//prevent action when not proper transporter
		if (selectedTransporter != this.Spaceport.Transporter)
		{
			//cancel action
			args.Cancel = true;
			return;
		}
		
		//perform cleanup
		PerformCleanupOperations();
	}
	
	private void PerformingGUIAction(object sender, GUIActionCancelEventArgs args)
	{
		//block action when "blocksPerformGUIActions" is enabled
		if (blocksPerformGUIActions)
		{
			args.Cancel = true;
		}
	}
	
	private void PerformingCancelAction(object sender, System.ComponentModel.CancelEventArgs args)
	{
		//block cancelation when "blockCancelAction" is enabled
		if (blocksCancelAction)
		{
			args.Cancel = true;
		}
	}
	
	protected override void OnCleanUp()
	{
		base.OnCleanUp();
		
		PerformCleanupOperations();
	}
	
	private void PerformCleanupOperations()
	{
		// Returns when no run is active or cleanup has already happened, so calling this from both
		// the click and cleanup restores things only once.
		if (this.Controller == null)
		{
			return;
		}
		
		Messenger.Broadcast <SetValueMessage<Transform>>(MessangerMessage.SetTutorialSelectionIndicatorTarget, new SetValueMessage<Transform>(null));
		
		GameRoot.Instance.InputManager.PerformingAction -= PerformingAction;
		GameRoot.Instance.InputManager.PerformingGUIAction -= PerformingGUIAction;
		GameRoot.Instance.InputManager.PerformingCancelAction -= PerformingCancelAction;
		
		
		if (waitUntilSelected)
		{
			this.Controller.IsPaused = false;
		}
		this.Controller = null;
		
		if (this.SelectionIndicator != null)
		{
			ObjectUtils.Destroy(this.SelectionIndicator);
			this.SelectionIndicator = null;
		}
		
	}
	
	/// <summary>
	/// Casts a ray from the main camera through the mouse position against the configured selecting
	/// layers. It returns the transporter of the TransporterComponent that
	/// ObjectUtils.FindComponentUp finds from the hit collider. With no camera, no hit or no
	/// component, it returns null.
	/// </summary>
	private ITransporter GetCurrentTransporterUnderCursor()
	{
		Camera currentCamera = GameRoot.Instance.CameraManager.MainCamera.Value;
		
		if (currentCamera == null)
		{
			return null;
		}
		
		int layerMask = GameRoot.Instance.Config.SelectingLayerMask;
		Vector3 mousePosition = Input.mousePosition;
		Ray ray = currentCamera.ScreenPointToRay(mousePosition);
		
		RaycastHit hitResults;

		bool hit = Physics.Raycast(ray, out hitResults, Mathf.Infinity, layerMask);

		if (hit) 
		{
			
			TransporterComponent transporterComponent = ObjectUtils.FindComponentUp<TransporterComponent>(hitResults.collider.transform);
			if (transporterComponent != null)
			{
				return transporterComponent.Transporter;
			}
		}
		
		return null;
		
	}
	#endregion
}
