using UnityEngine;

/// <summary>
/// Maps configured key lists to actions; each action counts as pressed when any one of its bound
/// keys is pressed.
/// </summary>
public class ControlsManager : IControlsManager
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ControlsManager"/> class.
    /// </summary>
    public ControlsManager()
    {
    }

    /// <summary>
    /// Gets a value indicating whether rotate left key is pressed.
    /// </summary>
    public bool IsRotateLeftPressed()
    {
        // Config is reached through GameRoot.Instance on every call, so the bindings are read
        // fresh each time they are checked.
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.RotateLeftKeys);
    }

    /// <summary>
    /// Gets a value indicating whether rotate right key is pressed.
    /// </summary>
    public bool IsRotateRightPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.RotateRightKeys);
    }

    /// <summary>
    /// Gets a value indicating whether strafe left key is pressed.
    /// </summary>
    public bool IsStrafeLeftPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.StrafeLeftKeys);
    }

    /// <summary>
    /// Gets a value indicating whether strafe right key is pressed.
    /// </summary>
    public bool IsStrafeRightPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.StrafeRightKeys);
    }

    /// <summary>
    /// Gets a value indicating whether pitch up key is pressed.
    /// </summary>
    public bool IsPitchUpPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.PitchUpKeys);
    }

    /// <summary>
    /// Gets a value indicating whether pitch down key is pressed.
    /// </summary>
    public bool IsPitchDownPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.PitchDownKeys);
    }

    /// <summary>
    /// Gets a value indicating whether forward key is pressed.
    /// </summary>
    public bool IsForwardPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.ForwardKeys);
    }

    /// <summary>
    /// Gets a value indicating whether backward key is pressed.
    /// </summary>
    public bool IsBackwardPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.BackwardKeys);
    }

    /// <summary>
    /// Gets a value indicating whether forward on plane key is pressed.
    /// </summary>
    public bool IsForwardOnPlanePressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.ForwardOnPlaneKeys);
    }

    /// <summary>
    /// Gets a value indicating whether backward on plane key is pressed.
    /// </summary>
    public bool IsBackwardOnPlanePressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.BackwardOnPlaneKeys);
    }

    /// <summary>
    /// Gets a value indicating whether level up key is pressed.
    /// </summary>
    public bool IsLevelUpPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.LevelUpKeys);
    }

    /// <summary>
    /// Gets a value indicating whether level down key is pressed.
    /// </summary>
    public bool IsLevelDownPressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.LevelDownKeys);
    }

    /// <summary>
    /// Gets a value indicating whether attack move key is pressed.
    /// </summary>
    public bool IsAttackMovePressed()
    {
        return IsKeyFromArrayPressed(GameRoot.Instance.Config.AttackMoveKeys);
    }

    /// <summary>
    /// Gets a value indicating whether cancel key has been released.
    /// </summary>
    public bool IsCancelPressed()
    {
        // Uses key release rather than a held key, so a single press triggers cancel once instead
        // of on every frame it is held.
        return IsKeyFromArrayPressedUp(GameRoot.Instance.Config.CancelKeys);
    }

    /// <summary>
    /// Determines if any key from array is pressed.
    /// </summary>
    /// <param name="keys">The keys to check.</param>
    /// <returns>A value indicating if any key from array is pressed.</returns>
    private bool IsKeyFromArrayPressed(KeyCode[] keys)
    {
        // An empty key array never reports a press; a null array throws.
        foreach (KeyCode key in keys)
        {
            if (Input.GetKey(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines if any key from array is pressed up.
    /// </summary>
    /// <param name="keys">The keys to check.</param>
    /// <returns>A value indicating if any key from array is pressed up.</returns>
    private bool IsKeyFromArrayPressedUp(KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            if (Input.GetKeyUp(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines if any key from array is pressed down.
    /// </summary>
    /// <param name="keys">The keys to check.</param>
    /// <returns>
    /// A value indicating if any key from array is pressed down.
    /// </returns>
    private bool IsKeyFromArrayPressedDown(KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            if (Input.GetKeyDown(key))
            {
                return true;
            }
        }
        return false;
    }
}
