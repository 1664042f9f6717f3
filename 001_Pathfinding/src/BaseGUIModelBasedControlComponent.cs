/*
 * Binds a control component on the same GameObject to a named GUI model looked up through
 * GameRoot's GUIModelsManager. Awake resolves the model name and subscribes to the manager's
 * registration event if that model is not registered yet. Start then fetches the model by name,
 * wires the optional enabled, visible and hovered bindings to the control, and caches the action
 * binding. DoAction runs the model's action only when hover, enabled, visible and the input
 * manager all allow it. Subclasses override the OnAwake, OnStart and OnDoAction hooks and call
 * base to keep this setup.
 */
using UnityEngine;
using System;

public class BaseGUIModelBasedControlComponent : IGUIModelProviderComponent {

	#region GUIModel
		
		public GUIModel GUIModel { get; protected set; }
		
		public override GUIModel GetGUIModel( ) {
			return this.GUIModel;
		}

	#endregion

	public string registeredGUIModelName;
	
	protected IControl Control { get; set; }

	protected IActionBinding ActionBinding { get; set; }

	protected IEnabledBinding EnabledBinding { get; set; }

	protected IHoveredBinding HoveredBinding { get; set; }

	protected IVisibleBinding VisibleBinding { get; set; }

	private void Awake( ) {		
		OnAwake();
	}
	
	protected virtual void OnAwake() {

		var nameProvider = GetComponent<GUIModelNameProviderComponent>();
		// A value set in the inspector wins; the name provider is consulted only when the field is
		// null or empty.
		if( string.IsNullOrEmpty( registeredGUIModelName ) && nameProvider != null ) {
			registeredGUIModelName = nameProvider.GetGUIModelName();
		}

		GUIModel model = null;
		// A null name skips the lookup and leaves GUIModel null; an empty name still queries the
		// manager.
		if( registeredGUIModelName != null && !GameRoot.Instance.GUIModelsManager.TryGetModel( registeredGUIModelName, out model ) ) {
			GameRoot.Instance.GUIModelsManager.GUIModelRegistered += this.GUIModelRegistered;		
		}
		
		this.GUIModel = model;
	}	

	/// <summary>
	/// Unsubscribes after the first matching registration, so later registrations under the same
	/// name do not replace the model.
	/// </summary>
	private void GUIModelRegistered( object sender, GUIModelRegisteredEventArgs args ) {
		if( args.Name == this.registeredGUIModelName ) {
			this.GUIModel = args.GUIModel;
			GameRoot.Instance.GUIModelsManager.GUIModelRegistered -= this.GUIModelRegistered;
		}
	}
	
	private void Start( ) {
		OnStart();
	}

	protected virtual void OnStart() {

		// Start must have a name by now, and it re-reads the model by name regardless of what
		// Awake found.
		if( string.IsNullOrEmpty( this.registeredGUIModelName ) ) {
			throw new GameException( "registeredGUIModelName IsNUllOrEmpty on GameObject:" + gameObject.name );
		}		

		this.GUIModel = GameRoot.Instance.GUIModelsManager.GetModel( this.registeredGUIModelName );

		Control = ObjectUtils.SafeGetComponent<ControlComponent>( gameObject );
		this.EnabledBinding = GUIModel.GetBinding< IEnabledBinding >();
		if ( this.EnabledBinding != null ) {
			this.EnabledBinding.EnabledChanged += this.ModelEnabledChanged;
			// Copies the current value immediately, since the change event only reports later
			// changes.
			this.Control.Enabled = this.EnabledBinding.Enabled;
		}

		this.VisibleBinding = GUIModel.GetBinding< IVisibleBinding >();
		if ( this.VisibleBinding != null ) {
			this.VisibleBinding.VisibleChanged += ModelVisibleChanged;
			this.Control.Visible = this.VisibleBinding.Visible;
		}

		this.HoveredBinding = this.GUIModel.GetBinding< IHoveredBinding >();
		if ( this.HoveredBinding != null ) {
			// Hover flows the other way: the control pushes its hover state into the model.
			this.HoveredBinding.Hovered = Control.IsHovered;
			Control.OnIsHoveredChanged += new EventHandler<OnIsHoveredChangedControlEventArgs>(HandleOnIsHoveredChanged);
		}

		this.ActionBinding = GUIModel.GetBinding< IActionBinding >();

	}

	void HandleOnIsHoveredChanged (object sender, OnIsHoveredChangedControlEventArgs e)
	{
		this.HoveredBinding.Hovered = e.IsHovered;
	}

	private void ModelEnabledChanged( object sender, ValueChangedEventArgs< bool > args ) {
		Control.Enabled = args.Value;
	}

	private void ModelVisibleChanged( object sender, ValueChangedEventArgs< bool > args ) {
		Control.Visible = args.Value;
	}

	public void DoAction() {
		DoAction( true );
	}

	public void DoAction( bool isHoveredCheck ) {
		// The parameterless overload passes true, so a click that arrives while the pointer is not
		// over the control is ignored.
		if( isHoveredCheck && !Control.IsHovered ) {
			return;
		}

		if( this.ActionBinding != null && Control.Enabled && Control.Visible && GameRoot.Instance.InputManager.CanPerformGUIAction( this.Control, this.gameObject ) ) {
			OnDoAction();
		}
	}

	protected virtual void OnDoAction() {
		this.ActionBinding.DoAction();
	}

}
