/*
 * Plays an on clip or an off clip according to the model's on/off binding, at Start and on every
 * change. Both clips are added to the Animation component, which is created if missing, and set to
 * play once. Each change also samples the animation so the new pose shows immediately.
 */
using UnityEngine;

public class OnOffAnimationBasedControlComponent : BaseGUIModelBasedControlComponent {

	public AnimationClip offAnim; 
	public AnimationClip onAnim; 

	private AnimationState offAnimState;
	private AnimationState onAnimState;

	private IOnOffBinding OnOffBinding { get; set; }

	protected override void OnAwake() {
		base.OnAwake();

		if( onAnim == null ) {
			throw new System.NullReferenceException( "collapseInAnim" );
		}
		if( offAnim == null ) {
			throw new System.NullReferenceException( "collapseOutAnim" );
		}
	}

	protected override void OnStart() {
		base.OnStart();
		
		// Adds an Animation component when the object has none, so the clips below always have a
		// host.
		Animation animation = this.animation;
		if( animation == null ) {
			animation = gameObject.AddComponent< Animation >();
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing( animation, onAnim );
		onAnimState = animation[onAnim.name];
		onAnimState.wrapMode = WrapMode.Once;
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing( animation, offAnim );
		offAnimState = animation[offAnim.name];
		offAnimState.wrapMode = WrapMode.Once;

        OnOffBinding = GUIModel.GetBinding< IOnOffBinding >();
		// A missing on/off binding is treated as a setup error and reported with the binding type.
		if ( OnOffBinding == null ) {
			throw new MissingBindingException( typeof( IOnOffBinding ) );
		}
		OnOffBinding.IsOnChanged += this.OnOffBinding_IsOnChanged;

		UpdateState();
	}

	private void OnOffBinding_IsOnChanged( object sender, ValueChangedEventArgs< bool > args ) {
		UpdateState();
	}
	
	private void UpdateState() {
		if ( this.OnOffBinding.IsOn ) {
			this.animation.Play( onAnimState.name );
		} else {
			this.animation.Play( offAnimState.name ); 
		}

		// Sample applies the clip's pose in this frame rather than waiting for the next animation
		// update.
		animation.Sample();
	}

}
