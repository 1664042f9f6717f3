/*
 * On click, sets the wrap mode of the clip's state on the target Animation; the default is
 * ClampForever. Awake registers the clip there so that the lookup of the state by clip name finds
 * it.
 */
using UnityEngine;

public class OnClickSetAnimationWrapModeComponent : MonoBehaviour {

    public AnimationClip animationClip;
    public Animation targetAnimation;
    public WrapMode wrapMode = WrapMode.ClampForever;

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
        targetAnimation[animationClip.name].wrapMode = wrapMode;
    }
}
