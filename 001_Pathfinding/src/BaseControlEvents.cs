using System;

/// <summary>
/// Get enabled control event args
/// </summary>
public class OnEnabledChangedControlEventArgs : EventArgs
{
}

/// <summary>
/// Enter value changed event args
/// </summary>
public class OnEnterControlEventArgs : EventArgs
{
}

/// <summary>
/// Exit value changed event args
/// </summary>
public class OnExitControlEventArgs : EventArgs
{
}

/// <summary>
/// Is hovered value changed event args
/// </summary>
public class OnIsHoveredChangedControlEventArgs : EventArgs
{
    /// <summary>
    /// Carries the new hover state, so handlers need not query the control back.
    /// </summary>
    public OnIsHoveredChangedControlEventArgs(bool isHovered)
    {
        IsHovered = isHovered;
    }

    /// <summary>
    /// Protected setter: subclasses may adjust the flag, other code only reads it.
    /// </summary>
    public bool IsHovered { get; protected set; }
}


/// <summary>
/// Relative position value changed event args
/// </summary>
public class OnRelativePositionChangedControlEventArgs : EventArgs
{
}

/// <summary>
/// Get visible event args
/// </summary>
public class OnVisibleChangedControlEventArgs : EventArgs
{
}
