/*
 * Plays a given clip on a target object during a cutscene. It makes sure the target has an
 * Animation component holding the clip, rewinds the clip to its start, plays it and then applies
 * animationSpeed.
 */
using UnityEngine;
using System;

public class PlayAnimationCutsceneActionComponent : ICutsceneActionComponent
{
	public GameObject target;
	public AnimationClip animationClip;
	public float animationSpeed = 1f;

	private Animation TargetAnimation {get;set;}

	#region implemented abstract members of ICutsceneActionComponent

	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		if (target == null) {
			throw new NullReferenceException("target");
		}
		
		TargetAnimation = ObjectUtils.AddOrRetriveComponent<Animation>(target);
		
		if (animationClip == null) {
			throw new NullReferenceException("animationClip");
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(TargetAnimation, animationClip);
		
		this.TargetAnimation.Rewind(animationClip.name);
		this.TargetAnimation.Play(animationClip.name);
		// The speed is set on the named animation state after Play, so a value of 2 runs the clip
		// twice as fast.
		this.TargetAnimation[animationClip.name].speed = animationSpeed;
	}
	#endregion
	
}
