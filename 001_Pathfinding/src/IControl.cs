/*
 * Base GUI control: a parent container, a position relative to it plus a setter and getter for the
 * real position, bounds, hover state, and enabled and visible flags. Hover, enabled, visibility
 * and relative position each have a change event, and entering and leaving the control raise
 * OnEnter and OnExit.
 */
using UnityEngine;
using System;
public interface IControl : IDestroyable, IDestroyed
{
    event EventHandler<OnIsHoveredChangedControlEventArgs> OnIsHoveredChanged;
    event EventHandler<OnEnabledChangedControlEventArgs> OnEnabledChanged;
    event EventHandler<OnVisibleChangedControlEventArgs> OnVisibleChanged;
    event EventHandler<OnEnterControlEventArgs> OnEnter;
    event EventHandler<OnExitControlEventArgs> OnExit;
    event EventHandler<OnRelativePositionChangedControlEventArgs> OnRelativePositionChanged;

    IContainer Parent { get; set; }
    Vector3 RelativePosition { get; set; }

    Bounds Bounds { get; }
    bool IsHovered { get; }

    bool Enabled { get; set; }
    bool Visible { get; set; }

    void SetRealPosition(Vector3 realPosition);
    Vector3 GetRealPosition();
}
