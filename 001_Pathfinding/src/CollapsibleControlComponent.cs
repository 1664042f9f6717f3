/*
 * Plays a hide or show animation clip according to the model's on/off binding, and copies
 * relativePositionToAnimate into the control every frame. The model's action binding toggles IsOn,
 * and IsCollapsed is set to the inverse of IsOn. Each LateUpdate starts the matching clip, but
 * only when neither clip is playing and that clip was not the last one played.
 */
using UnityEngine;

public class CollapsibleControlComponent : BaseGUIModelBasedControlComponent {

	public Vector3 relativePositionToAnimate;
	public AnimationClip hideAnim; 
	public AnimationClip showAnim;
		
	private AnimationState hideAnimState;
	private AnimationState showAnimState;
	private AnimationState lastAnimationPlayed;

	public bool IsCollapsed { get; set; }

	private OnOffBinding OnOffBinding { get; set; }

	protected override void OnAwake() {
		base.OnAwake();
		
		if( showAnim == null ) {
			throw new System.NullReferenceException( "collapseInAnim" );
		}
		if( hideAnim == null ) {
			throw new System.NullReferenceException( "collapseOutAnim" );
		}
	}

	protected override void OnStart() {
		base.OnStart();

		// Seeds the position from the control's current layout, so the first LateUpdate does not
		// move it.
		relativePositionToAnimate = Control.RelativePosition;
		
		Animation animation = this.animation;
		if( animation == null ) {
			animation = gameObject.AddComponent< Animation >();
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing( animation, showAnim );
		showAnimState = animation[showAnim.name];
		showAnimState.wrapMode = WrapMode.Once;
		// Marking show as the last clip played means a control that starts expanded does not
		// replay the show clip.
		lastAnimationPlayed = showAnimState;
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing( animation, hideAnim );
		hideAnimState = animation[hideAnim.name];
		hideAnimState.wrapMode = WrapMode.Once;
		
        IActionBinding actionBinding = this.GetGUIModel().GetBinding< IActionBinding >();
        actionBinding.ActionTaken += this.ActionBinding_ActionTaken;
		
        OnOffBinding = this.GetGUIModel().GetBinding< IOnOffBinding >() as OnOffBinding;
		if ( OnOffBinding == null ) {
			throw new MissingBindingException( typeof( OnOffBinding ) );
		}
		OnOffBinding.IsOnChanged += this.OnOffBinding_IsOnChanged;

		IsCollapsed = !OnOffBinding.IsOn;
	}

	private void OnOffBinding_IsOnChanged( object sender, ValueChangedEventArgs< bool > args ) {
		IsCollapsed = !args.Value;
	}
	
	private void ActionBinding_ActionTaken( object sender, ActionBindingEventArgs args ) {
		bool isOn = true;
		// XOR with true flips IsOn; the resulting IsOnChanged event then updates IsCollapsed.
		this.OnOffBinding.IsOn ^= isOn;
	}

    private void LateUpdate( ) {	
		// Skips frames with zero delta time, such as while the time scale is zero.
		if ( Time.deltaTime == 0 ) {
			return;
		}
		
		UpdateState();
        
		Control.RelativePosition = relativePositionToAnimate;
    }
	
	private void OnEnable( ) {
		// Clearing the last clip lets re-enabling replay the clip for the current state.
		lastAnimationPlayed = null;
		UpdateState();
	}
	
	private void UpdateState() {
		// Waits for any running clip to finish, so a toggle made during an animation takes effect
		// on a later frame.
		if ( this.IsCollapsed && this.lastAnimationPlayed != hideAnimState && !showAnimState.enabled && !hideAnimState.enabled ) {
			animation.Play( hideAnimState.name );
			lastAnimationPlayed = hideAnimState;
		}
		
		if ( !IsCollapsed && this.lastAnimationPlayed != showAnimState && !showAnimState.enabled && !hideAnimState.enabled ) {
			animation.Play( showAnimState.name );
			lastAnimationPlayed = showAnimState;
		}
	}
	
}
