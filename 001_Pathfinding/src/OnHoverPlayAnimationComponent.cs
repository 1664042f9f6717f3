/*
 * Plays a clip while the pointer is over this object's collider. Awake caches the clip's
 * AnimationState. Entering the collider enables that state at full weight and normal speed.
 * Leaving it sets the speed to zero, which freezes the clip at its current time.
 */
using UnityEngine;

public class OnHoverPlayAnimationComponent : MonoBehaviour {
 
    public AnimationClip animationClip;
    public Animation targetAnimation;

    private AnimationState animationState;

    void Awake() {
        if (animationClip == null) {
            throw new System.NullReferenceException("animationClip");
        }
        if (targetAnimation == null) {
            throw new System.NullReferenceException("targetAnimation");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(targetAnimation, animationClip);

        animationState = targetAnimation[animationClip.name];
    }

    void Start() {
	
	}

    void OnMouseEnter() {
        animationState.enabled = true;
        animationState.weight = 1.0f;
        animationState.speed = 1.0f;
    }

    void OnMouseExit() {
        animationState.speed = 0.0f;
    }
}
