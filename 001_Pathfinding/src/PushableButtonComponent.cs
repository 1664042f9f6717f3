/*
 * Toggle button pressed with the mouse. It shows either the normalState or the pushedState object,
 * depending on IsButtonPushed. Setting IsButtonEnabled to false deactivates the whole button.
 * ButtonClicked fires before the pushed value flips, which lets a group react to the click first.
 */
using UnityEngine;
using System;

public class PushableButtonComponent : MonoBehaviour
{
    #region Events

    public event EventHandler ButtonClicked;

    #endregion Events

    #region Internal types

    #endregion Internal types
    #region Inspector variables

    public Transform normalState;
    public Transform pushedState;

    #endregion Inspector variables
    #region Properties

    /// <summary>
    /// When false, mouse presses are ignored and the GameObject is deactivated.
    /// </summary>
    public IValueObject<bool> IsButtonEnabled { get; protected set; }

    public IValueObject<bool> IsButtonPushed { get; protected set; }

    #endregion Properties
    #region Event handling

    private void IsButtonEnabled_ValueChanged (object sender, EventArgs args)
    {
        // A deactivated object no longer gets OnMouseDown, so the button stays inert until
        // something else enables it.
        this.gameObject.SetActive(IsButtonEnabled.Value);
    }

    private void IsButtonPushed_ValueChanged (object sender, EventArgs args)
    {
        UpdateVisibility();
    }

    /// <summary>
    /// Listeners run while IsButtonPushed still holds its old value. The XOR with true then flips
    /// it, for example false ^ true gives true.
    /// </summary>
    private void OnMouseDown ()
    {
        bool newValue = true;
        if (IsButtonEnabled.Value == false)
        {
            return;
        }
        if (ButtonClicked != null)
        {
            ButtonClicked(this, EventArgs.Empty);
        }
        IsButtonPushed.Value ^= newValue;
    }

    #endregion Event handling
    #region Unity methods

    private void Awake ()
    {
        if (normalState == null)
        {
            throw new System.NullReferenceException("normalState");
        }
        if (pushedState == null)
        {
            throw new System.NullReferenceException("pushedState");
        }

        // Both handlers are attached only after the initial values are set, so Awake does not
        // toggle the object or call UpdateVisibility through them.
        IsButtonEnabled = new ValueObject<bool>(this, false);
        IsButtonEnabled.Value = true;
        IsButtonEnabled.ValueChanged += IsButtonEnabled_ValueChanged;

        IsButtonPushed = new ValueObject<bool>(this, false);
        IsButtonPushed.Value = false;
        IsButtonPushed.ValueChanged += IsButtonPushed_ValueChanged;

        // Called directly because the pushed handler was attached after the initial value was set.
        UpdateVisibility();
    }

    #endregion Unity methods
    #region Methods

    private void UpdateVisibility ()
    {
        bool isPushed = IsButtonPushed.Value;
        normalState.gameObject.SetActive(isPushed == false);
        pushedState.gameObject.SetActive(isPushed);
    }

    #endregion Methods
}
