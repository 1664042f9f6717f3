/*
 * When this object's collider is clicked, plays the clip on the target Animation, but only if
 * nothing is already playing there. Awake requires both references and registers the clip on that
 * Animation.
 */
using UnityEngine;

public class OnClickAnimationComponent : MonoBehaviour {

    public AnimationClip animationClip;
    public Animation targetAnimation;

    void Awake() {
        if (animationClip == null) {
            throw new System.NullReferenceException("animationClip");
        }
        if (targetAnimation == null) {
            throw new System.NullReferenceException("targetAnimation");
        }
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(targetAnimation, animationClip);
    }

    void Start() {
	
	}

    void OnMouseDown() {
        if (!targetAnimation.isPlaying) {
            targetAnimation.Play(animationClip.name);
        }
    } 
}
