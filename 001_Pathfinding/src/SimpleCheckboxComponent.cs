/*
 * Checkbox value component whose value is a boxed bool. A mouse press flips it through SetValue,
 * and the change shows one of two objects and hides the other.
 */
using UnityEngine;
using System;

public class SimpleCheckboxComponent : ISimpleValueComponent
{
    #region Events

    #endregion Events

    #region Internal types

    #endregion Internal types
    #region Inspector variables

    public GameObject activateWhenChecked;
    public GameObject activateWhenNotChecked;
    /// <summary>
    /// Value the checkbox holds when Awake runs, before any SetValue call.
    /// </summary>
    public bool initialState = true;

    #endregion Inspector variables
    #region Properties

    public IValueObject<bool> IsChecked { get; protected set; }

    #endregion Properties
    #region Event handling

    private void IsChecked_ValueChanged (object sender, EventArgs args)
    {
        UpdateState();
    }

    private void OnMouseDown ()
    {
        bool newValue = true;
        // Goes through SetValue rather than IsChecked directly, so the value path runs as it does
        // for external calls. XOR with true flips the state, for example true becomes false.
        SetValue(IsChecked.Value ^ newValue);
    }

    #endregion Event handling
    #region Unity methods

    private void Awake ()
    {
        IsChecked = new ValueObject<bool>(this, false);
        // The handler is attached after the initial value is set, so Start calls UpdateState to
        // sync the visuals.
        IsChecked.Value = initialState;
        IsChecked.ValueChanged += IsChecked_ValueChanged;

        if (activateWhenChecked == null)
        {
            throw new System.NullReferenceException("activateWhenChecked");
        }
        if (activateWhenNotChecked == null)
        {
            throw new System.NullReferenceException("activateWhenNotChecked");
        }
    }

    private void Start()
    {
        UpdateState();
    }

    #endregion Unity methods
    #region Methods

    private void UpdateState()
    {
        activateWhenChecked.SetActive(IsChecked.Value);
        activateWhenNotChecked.SetActive(IsChecked.Value == false);
    }

    protected override object OnGetValue ()
    {
        return this.IsChecked.Value;
    }

    /// <summary>
    /// The value must be a boxed bool, or the cast throws.
    /// </summary>
    protected override void OnSetValue (object value)
    {
        this.IsChecked.Value = (bool)value;
    }

    #endregion Methods
}
