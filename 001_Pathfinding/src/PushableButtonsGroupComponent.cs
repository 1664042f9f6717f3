/*
 * Makes a set of pushable buttons behave as one choice, keeping at most one pushed at a time. A
 * click raises CurrentlyPushedButtonChanging with the old and new button. The current button
 * itself changes only when a button's IsButtonPushed value changes. After every such change,
 * UpdateButtonsState sets each button's pushed value to whether it is the current one. With
 * allowUnpushing, pressing the current button again leaves none selected.
 */
using UnityEngine;
using System;

public class PushableButtonsGroupComponent : MonoBehaviour
{
    #region Events

    /// <summary>
    /// Raised before the selection changes. NewButton is null when the current button is being
    /// unpushed.
    /// </summary>
    public event EventHandler<CurrentlyPushedButtonChangingEventArgs> CurrentlyPushedButtonChanging;

    #endregion Events

    #region Internal types

    public class CurrentlyPushedButtonChangingEventArgs : EventArgs
    {
        public CurrentlyPushedButtonChangingEventArgs (PushableButtonComponent oldButton, PushableButtonComponent newButton)
        {
            this.OldButton = oldButton;
            this.NewButton = newButton;
        }

        public PushableButtonComponent OldButton { get; protected set; }
        public PushableButtonComponent NewButton { get; protected set; }
    }

    #endregion Internal types
    #region Inspector variables

    public PushableButtonComponent[] pushableButtons;
    public bool allowUnpushing = false;

    #endregion Inspector variables
    #region Properties

    public PushableButtonComponent CurrentlyPushedButton { get; protected set; }

    #endregion Properties

    #region Event handling
    #endregion Event handling
    #region Unity methods

    /// <summary>
    /// Subscribes in Start, after each button's Awake has created its IsButtonPushed. The first
    /// button starts pushed. An empty array leaves none current.
    /// </summary>
    private void Start ()
    {
        foreach (PushableButtonComponent button in pushableButtons)
        {
            button.ButtonClicked += PushableButton_Clicked;
            button.IsButtonPushed.ValueChanged += IsButtonPushed_ValueChanged;
        }
        if (pushableButtons.Length > 0)
        {
            CurrentlyPushedButton = pushableButtons[0];
        }
        UpdateButtonsState();
    }

    /// <summary>
    /// Runs before the clicked button flips its own pushed value. The event fires only when there
    /// are subscribers, and only when a change would follow. Clicking the current button without
    /// allowUnpushing raises nothing.
    /// </summary>
    private void PushableButton_Clicked(object sender, EventArgs e)
    {
        if (CurrentlyPushedButtonChanging != null)
        {
            if (allowUnpushing == true && CurrentlyPushedButton == sender)
            {
                if (CurrentlyPushedButtonChanging != null)
                {
                    CurrentlyPushedButtonChanging(this, new CurrentlyPushedButtonChangingEventArgs(CurrentlyPushedButton, null));
                }
            }
            else if (sender != CurrentlyPushedButton)
            {
                if (CurrentlyPushedButtonChanging != null)
                {
                    CurrentlyPushedButtonChanging(this, new CurrentlyPushedButtonChangingEventArgs(CurrentlyPushedButton, sender as PushableButtonComponent));
                }
            }
        }
    }

    /// <summary>
    /// Trace: A is current and B is clicked. B flips to true, becomes current, and
    /// UpdateButtonsState sets A to false. That re-enters this handler with false for a non-current
    /// button, which only reapplies the state. Clicking A again without allowUnpushing flips it to
    /// false, and UpdateButtonsState sets it back to true.
    /// </summary>
    private void IsButtonPushed_ValueChanged (object sender, ValueChangedEventArgs<bool> e)
    {
        if (e.Value == true)
        {
            // Owner is the button that passed itself when it created the value object.
            this.CurrentlyPushedButton = (sender as IValueObject<bool>).Owner as PushableButtonComponent;
        }
        else if (allowUnpushing == true && (object)CurrentlyPushedButton == (sender as IValueObject<bool>).Owner)
        {
            CurrentlyPushedButton = null;
        }
        UpdateButtonsState();
    }

    #endregion Unity methods
    #region Methods

    private void UpdateButtonsState()
    {
        foreach (PushableButtonComponent button in pushableButtons)
        {
            // Every button is written, which pushes the current one and releases all the others.
            button.IsButtonPushed.Value = (button == CurrentlyPushedButton);
        }
    }

    #endregion Methods
}
