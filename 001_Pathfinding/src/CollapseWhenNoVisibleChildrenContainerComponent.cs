/*
 * Tracks whether any child control is visible, and plays a hide clip when none is or a show clip
 * when one becomes visible. Start attaches both clips to an Animation component, subscribes to
 * each child's visibility event and computes the initial collapsed state. LateUpdate starts at
 * most one clip per frame: only when neither clip is running and the wanted clip differs from the
 * last one played. It then copies relativePositionToAnimate into RelativePosition, so any change
 * to that field moves the control through its container.
 */
using System;
using UnityEngine;

/// <summary>
/// Hides this component when there are no visible children.
/// </summary>
public class CollapseWhenNoVisibleChildrenContainerComponent : ContainerComponent
{
    #region Admin
    public bool IsCollapsed
    {
        get;
        set;
    }
    #endregion

    #region Private attributes
    AnimationState hideAnimState;
    AnimationState showAnimState;

    /// <summary>
    /// Stores the last animation played so the same animation is not started again. Reset when the object is enabled.
    /// </summary>
    AnimationState lastAnimationPlayed;
    #endregion

    #region Public attributes
    /// <summary>
    /// Written to RelativePosition every LateUpdate that is not paused.
    /// </summary>
    public Vector3  relativePositionToAnimate;
    public AnimationClip  hideAnim;
    public AnimationClip  showAnim;
    #endregion

    #region Methods of Unity
    protected override void OnAwake()
    {
        base.OnAwake();

        #region Attributes validation
        if (showAnim == null)
        {
            throw new NullReferenceException("collapseInAnim");
        }
        if (hideAnim == null)
        {
            throw new NullReferenceException("collapseOutAnim");
        }
        #endregion
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Seeded with the current position so the first LateUpdate write leaves the control where
        // it is.
        relativePositionToAnimate = this.RelativePosition;

        #region Animations setup
        // A missing Animation component is added so both clips have a component to play on.
        Animation animation = this.animation;
        if (animation == null)
        {
            animation = this.gameObject.AddComponent<Animation>();
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, showAnim);

        showAnimState = animation[showAnim.name];
        showAnimState.wrapMode = WrapMode.Once;
        // Counting show as already played means the first state update will only play hide, which
        // happens when IsCollapsed is computed as true below.
        lastAnimationPlayed = showAnimState;


        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, hideAnim);

        hideAnimState = animation[hideAnim.name];
        hideAnimState.wrapMode = WrapMode.Once;
        #endregion
        
        foreach (IControl child in GetChildren())
        {
            child.OnVisibleChanged += ChildControl_OnVisibleChanged;
        }

        // Run once directly, with null args, so IsCollapsed is set before the first update; with
        // no children at all the result is collapsed.
        ChildControl_OnVisibleChanged(this, null);
    }

    void ChildControl_OnVisibleChanged(object sender, OnVisibleChangedControlEventArgs e)
    {
        // Starts as collapsed and stays so unless at least one child reports Visible.
        bool shouldBeCollapsed = true;
        foreach (IControl childControl in GetChildren())
        {
            if (childControl.Visible)
            {
                shouldBeCollapsed = false;
                break;
            }
        }
        IsCollapsed = shouldBeCollapsed;
    }

    void LateUpdate()
    {
        // A zero frame time, as when paused, skips both the state update and the position write.
        if (Time.deltaTime == 0)
        {
            return;
        }

        UpdateState();

        RelativePosition = relativePositionToAnimate;
    }

    void OnEnable()
    {
        // Forgetting the last clip lets enabling replay whichever clip matches the current state.
        lastAnimationPlayed = null;
        UpdateState();
    }

    void UpdateState()
    {
        // Requiring both clips to be idle lets a running transition finish; if the state flipped
        // meanwhile, a later frame plays the opposite clip.
        if (IsCollapsed && lastAnimationPlayed != hideAnimState  &&
            !showAnimState.enabled && !hideAnimState.enabled)
        {
            this.animation.Play(hideAnimState.name);
            lastAnimationPlayed = hideAnimState;
        }
        if (!IsCollapsed && lastAnimationPlayed != showAnimState &&
            !showAnimState.enabled && !hideAnimState.enabled)
        {
            this.animation.Play(showAnimState.name);
            lastAnimationPlayed = showAnimState;
        }
    }
    #endregion
}
