using UnityEngine;

/// <summary>
/// Component only setup AnimationState of the targetTransform. It's usefull 
/// when animation is attached from multiple components (effects) and everyone
/// sets it with it's own parameters (like wrapmode etc). It's just simple thing to initiliaze it...
/// </summary>
public class AnimationInitializerComponent : MonoBehaviour
{
    public Transform targetTransform = null;

    public AnimationClip animationClip = null;
    public WrapMode wrapMode = default(WrapMode);
    public float speed = 1.0F;

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        if (this.targetTransform == null)
        {
            this.targetTransform = this.transform;
        }

        if (this.animationClip == null)
        {
            throw new System.NullReferenceException("animationClip");
        }

        // Gets the Animation on the target, adding one if none exists.
        Animation animation = this.targetTransform.gameObject.SafeGetComponent<Animation>();

        // Always add animation - it will be added only if it is missing
        animation.AddAnimationClipWhenDifferentOrMissing(this.animationClip);

        // Arrange the animation
        AnimationState state = animation[this.animationClip.name];
        // The state is looked up by clip name, so the clip has to be on the Animation under that
        // name after it is added.
        state.wrapMode = this.wrapMode;
        state.speed = this.speed;
    }
    #endregion
    #endregion
}
