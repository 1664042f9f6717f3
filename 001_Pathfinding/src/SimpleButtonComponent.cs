/*
 * Mouse-pressed button that raises Clicked, but only while IsButtonEnabled is true. Setting
 * IsButtonEnabled to false deactivates the whole GameObject.
 */
using UnityEngine;
using System;

public class SimpleButtonComponent : MonoBehaviour
{
    #region Events

    public event EventHandler Clicked;

    #endregion Events

    #region Internal types

    #endregion Internal types
    #region Inspector variables

    #endregion Inspector variables
    #region Properties

    public IValueObject<bool> IsButtonEnabled { get; protected set; }

    #endregion Properties
    #region Event handling

    /// <summary>
    /// A deactivated object gets no OnMouseDown, so a disabled button stays inert until something
    /// enables it again.
    /// </summary>
    private void IsButtonEnabled_ValueChanged (object sender, EventArgs args)
    {
        this.gameObject.SetActive(IsButtonEnabled.Value);
    }

    private void OnMouseDown ()
    {
        if (IsButtonEnabled.Value == false)
        {
            return;
        }
        if (Clicked != null)
        {
            Clicked(this, EventArgs.Empty);
        }
    }

    #endregion Event handling
    #region Unity methods

    private void Awake ()
    {
        // The handler is attached after the initial true is set, so Awake does not call SetActive
        // through it.
        IsButtonEnabled = new ValueObject<bool>(this, false);
        IsButtonEnabled.Value = true;
        IsButtonEnabled.ValueChanged += IsButtonEnabled_ValueChanged;
    }

    #endregion Unity methods
    #region Methods
    #endregion Methods
}
