using System;
using System.ComponentModel;

using UnityEngine;

/// <summary>
/// Represents GUI action cancel event arguments.
/// </summary>
public class GUIActionCancelEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GUIActionCancelEventArgs"/> class.
    /// </summary>
    /// <param name="control">Control</param>
    /// <param name="gameObject">Game object</param>
    public GUIActionCancelEventArgs(IControl control, GameObject gameObject)
    {
        Control = control;
        GameObject = gameObject;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the event should be cancelled.
    /// </summary>
    /// <value>
    ///     <c>true</c> if about to be cancelled; otherwise, <c>false</c>.
    /// </value>
    public bool Cancel
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the control.
    /// </summary>
    public IControl Control
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets the game object.
    /// </summary>
    public GameObject GameObject
    {
        get;
        protected set;
    }
}

/// <summary>
/// Manages user input.
/// </summary>
public class InputManager : IInputManager
{
    /// <summary>
    /// Used to ignore first frames when user clicks GUI. This is needed because user may click for example Play button and while removing of this button by Unity
    /// and detecting of UI input these frames may overlap and cause player to act when GUI is hidden. To prevent it this flag is used.
    /// </summary>
    bool wasOnGui;

    /// <summary>
    /// Initializes a new instance of the <see cref="InputManager"/> class.
    /// </summary>
    public InputManager()
    {
    }

    /// <summary>
    /// Occurs when action is performing.
    /// </summary>
    public event EventHandler<CancelEventArgs> PerformingAction;

    /// <summary>
    /// Occurs when secondary action is performing.
    /// </summary>
    public event EventHandler<CancelEventArgs> PerformingSecondaryAction;

    /// <summary>
    /// Occurs when cancel action is performing.
    /// </summary>
    public event EventHandler<CancelEventArgs> PerformingCancelAction;

    /// <summary>
    /// Occurs when action is performing on GUI.
    /// </summary>
    public event EventHandler<GUIActionCancelEventArgs> PerformingGUIAction;

    /// <summary>
    /// Initiates the perform action.
    /// </summary>
    public void InitiatePerformAction()
    {
        // The cursor observer is refreshed first, so handlers and listeners see the cell under the
        // cursor as it is at the moment of the click.
        UpdateTerrainCursorObserver();

        if (PerformingAction != null)
        {
            var arguments = new CancelEventArgs(false);
            PerformingAction(this, arguments);

            // Any handler that sets Cancel stops the broadcast, so no game listener receives the
            // action.
            if (arguments.Cancel)
            {
                return;
            }
        }

        // A PerformActionMessage is broadcast only when no handler has cancelled.
        Messenger.Broadcast<PerformActionMessage>(MessangerMessage.PerformAction, new PerformActionMessage());
    }

    /// <summary>
    /// Scenes without terrain (menus, the loader) have no cursor observer to refresh.
    /// </summary>
    private void UpdateTerrainCursorObserver()
    {
        if (GameRoot.Instance.TerrainCursorObserver != null)
        {
            GameRoot.Instance.TerrainCursorObserver.Update();
        }
    }

    /// <summary>
    /// Initiates the perform secondary action.
    /// </summary>
    public void InitiatePerformSecondaryAction()
    {
        UpdateTerrainCursorObserver();

        if (PerformingSecondaryAction != null)
        {
            var arguments = new CancelEventArgs(false);
            PerformingSecondaryAction(this, arguments );

            if (arguments.Cancel)
            {
                return;
            }
        }

        Messenger.Broadcast<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, new PerformActionMessage());
    }

    /// <summary>
    /// Initiates the cancel action.
    /// </summary>
    public void InitiateCancelAction()
    {
        UpdateTerrainCursorObserver();

        if (PerformingCancelAction != null)
        {
            var arguments = new CancelEventArgs(false);
            PerformingCancelAction(this, arguments );

            if (arguments.Cancel)
            {
                return;
            }
        }

        Messenger.Broadcast<CancelActionMessage>(MessangerMessage.CancelAction, new CancelActionMessage());
    }

    /// <summary>
    /// Asks PerformingGUIAction handlers whether a click on a GUI control may go ahead; with no
    /// handlers it is always allowed. Both arguments must be non-null.
    /// </summary>
    public bool CanPerformGUIAction( IControl control, GameObject gameObject )
    {
        if ( control == null )
        {
            throw new ArgumentNullException( "control" );
        }
        if ( gameObject == null )
        {
            throw new ArgumentNullException( "gameObject" );
        }

        var arguments = new GUIActionCancelEventArgs( control, gameObject );
        if ( PerformingGUIAction != null )
        {
            PerformingGUIAction( this, arguments );
        }

        return !arguments.Cancel;
    }

    private bool PreviousLeftMouseButtonState { get; set; }

    private bool PreviousRightMouseButtonState { get; set; }

    public void Update( float dTime )
    {
        // Cancel is checked before the GUI test, so a cancel key still works while the pointer is
        // over GUI.
        if ( GameRoot.Instance.ControlsManager.IsCancelPressed() )
        {
            GameRoot.Instance.InputManager.InitiateCancelAction();
        }

        if ( GameRoot.Instance.IsOnGUI )
        {
            wasOnGui = true;
            return;
        }
        else if ( wasOnGui )
        {
            // After leaving the GUI, the current button state is taken as the baseline, so a
            // button still held from a GUI click does not count as a new press in the game world.
            PreviousLeftMouseButtonState = Input.GetMouseButton( 0 );
            PreviousRightMouseButtonState = Input.GetMouseButton(1);
            wasOnGui = false;
        }

        bool leftMouseButtonPressed = Input.GetMouseButton( 0 );
        // Acts only on the frame a button goes from released to pressed, not on every frame it is
        // held.
        if ( leftMouseButtonPressed && !PreviousLeftMouseButtonState )
        {
            GameRoot.Instance.InputManager.InitiatePerformAction();
        }
        PreviousLeftMouseButtonState = leftMouseButtonPressed;

        bool rightMouseButtonPressed = Input.GetMouseButton(1);
        bool middleMouseButtonPressed = Input.GetMouseButton( 2 );
        // A right press made while the middle button is held does not trigger the secondary
        // action.
        if ( rightMouseButtonPressed && !PreviousRightMouseButtonState && !middleMouseButtonPressed )
        {
            GameRoot.Instance.InputManager.InitiatePerformSecondaryAction();
        }
        PreviousRightMouseButtonState = rightMouseButtonPressed;
    }
}
