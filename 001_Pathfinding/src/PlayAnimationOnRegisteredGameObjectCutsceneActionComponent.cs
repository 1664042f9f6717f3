/*
 * Plays animationClip on the object the base class exposes as RegisteredGameObject. The clip is
 * first added to that object's Animation when it is missing or different there, and a null clip
 * throws.
 */
using UnityEngine;
using System;

public class PlayAnimationOnRegisteredGameObjectCutsceneActionComponent : IGameObjectCutsceneActionComponent 
{
	public AnimationClip animationClip;
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		if (animationClip == null) {
			throw new NullReferenceException("animationClip");
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.RegisteredGameObject.animation, this.animationClip);
		this.RegisteredGameObject.animation.Play(this.animationClip.name);
	}
	
}
