using UnityEngine;

/// <summary>
/// Play animation when component is activated
/// </summary>
public class AnimationWhenActivatedComponent : BaseWhenActivatedComponent
{
    public Animation targetAnimation = null;

    public AnimationClip animationClip = null;

    #region MonoBehaviour Members

    #region Prtected


    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    protected override void OnAwake()
    {
        // The clip is added in Awake so that it is present before the first activation.
        base.OnAwake();

        // Ensure target animation
        if (this.targetAnimation == null)
        {
            this.targetAnimation = this.animation;
        }

        if (this.targetAnimation == null)
        {
            // Fails in Awake when there is no Animation to play on.
            throw new GameException("targetAnimation is missing on object and no targetAnimationSpecified");
        }

        if (this.animationClip == null)
        {
            throw new System.NullReferenceException("animationClip");
        }

        // Always add animation, it will be added only when missing
        this.targetAnimation.AddAnimationClipWhenDifferentOrMissing(this.animationClip);
    }

    /// <summary>
    /// Raises the is active event.
    /// </summary>
    /// <param name="isActive">if set to <c>true</c> [is active].</param>
    protected override void OnIsActive(bool isActive)
    {
        base.OnIsActive(isActive);

        // Play if is really active - the base reports false too, when the object is deactivated
        if (isActive)
        {
            this.targetAnimation.Play(this.animationClip.name);
        }
    }
    #endregion
    #endregion
}
