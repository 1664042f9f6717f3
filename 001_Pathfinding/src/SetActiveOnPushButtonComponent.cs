/*
 * Sets a target object active or inactive when a pushable button reaches a chosen pushed state.
 * When the state does not match, it changes nothing, so each component drives only one direction.
 * The opposite case needs a second component.
 */
using UnityEngine;
using System;

public class SetActiveOnPushButtonComponent : MonoBehaviour
{
    #region Events

    #endregion Events

    #region Internal types

    #endregion Internal types
    #region Inspector variables

    public PushableButtonComponent pushableButton;
    public GameObject target;
    /// <summary>
    /// Example: with buttonState false and activeStateToSet false, the target is hidden whenever
    /// the button is released.
    /// </summary>
    public bool buttonState = true;
    public bool activeStateToSet = true;

    #endregion Inspector variables
    #region Properties

    #endregion Properties
    #region Event handling

    private void IsButtonPushed_ValueChanged (object sender, ValueChangedEventArgs<bool> e)
    {
        UpdateState();
    }

    #endregion Event handling
    #region Unity methods

    private void Awake ()
    {
        if (pushableButton == null)
        {
            throw new System.NullReferenceException("pushableButton");
        }
        if (target == null)
        {
            throw new System.NullReferenceException("target");
        }
    }

    /// <summary>
    /// Subscribes in Start because the button creates IsButtonPushed in its Awake. The first
    /// UpdateState applies the rule to the initial state.
    /// </summary>
    private void Start ()
    {
        pushableButton.IsButtonPushed.ValueChanged += IsButtonPushed_ValueChanged;
        UpdateState();    
    }

    #endregion Unity methods
    #region Methods

    /// <summary>
    /// No else branch, so a non-matching state leaves the target as it was.
    /// </summary>
    private void UpdateState ()
    {
        if (pushableButton.IsButtonPushed.Value == buttonState)
        {
            target.SetActive(activeStateToSet);
        }
    }

    #endregion Methods
}
