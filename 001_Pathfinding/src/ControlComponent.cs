/*
 * Base control that keeps hover, enabled and visible flags plus a position relative to its parent
 * container, and raises an event when one of them actually changes. Awake runs OnAwake, which
 * loads initialRelativePosition, and then takes an access handle on the game root's IsOnGUI
 * semaphore. Hovering signals that handle and leaving releases it. On Start, a control without a
 * parent places itself at its transform position plus RelativePosition; a parented control is
 * placed by its container instead. Setting Parent keeps the containers' child lists in step by
 * calling RemoveChild on the old container and AddChild on the new one.
 */
using System;
using UnityEngine;

public class ControlComponent : BaseDestroyableMonoBehaviour, IControl
{
    #region Admin
    public event EventHandler<OnIsHoveredChangedControlEventArgs>  OnIsHoveredChanged;
    public event EventHandler<OnEnabledChangedControlEventArgs>    OnEnabledChanged;

    /// <summary>
    /// Occurs when on visible changed.
    /// Be aware of the fact that Visible flag set to false should set gameObject visible param too.
    /// </summary>
    public event EventHandler<OnVisibleChangedControlEventArgs>    OnVisibleChanged;
    public event EventHandler<OnEnterControlEventArgs>             OnEnter;
    public event EventHandler<OnExitControlEventArgs>              OnExit;
    public event EventHandler<OnRelativePositionChangedControlEventArgs>   OnRelativePositionChanged;
    #endregion

    #region Private attributes
    IContainer parent;

    Vector3    relativePosition;

    bool       isHovered = false;
    bool       isEnabled = true;
    bool       visible = true;
    #endregion

    #region Properties
    /// <summary>
    /// Signalled when hover starts and released when it ends; the IsHovered setter skips unchanged
    /// values, so each Signal is followed by at most one Release.
    /// </summary>
    SemaphoreAccess IsOnGuiSemaphoreAccess
    {
        get;
        set;
    }
    #endregion

    #region Attributes
    /// <summary>
    /// Initial Position value that is set on this object if isRelativeToParent flag is true. If parent is set before control initialization, this value will be treated as RelativePosition Vector.
    /// Used only for saved defined gui.
    /// </summary>
    public Vector3  initialRelativePosition;
    #endregion
    
    #region Methods of Unity
    void Awake()
    {
        OnAwake();

        // Taken after OnAwake, so overrides of OnAwake run before the handle exists.
        IsOnGuiSemaphoreAccess = GameRoot.Instance.IsOnGUISemaphore.GetSemaphoreAccess();
    }

    protected virtual void OnAwake()
    {
        RelativePosition = initialRelativePosition;
    }
    
    void Start()
    {
        #region Control initialization
        // A parented control is skipped, because its container places it in the container's Start
        // and on every position change.
        if (this.Parent == null)
        {
            // Example: a transform at (1,2,3) with RelativePosition (4,0,9) lands at (5,2,3),
            // because the current z is kept.
            SetRealPosition(this.transform.position + RelativePosition);
        }
        #endregion

        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    #endregion
    
    #region Public methods 
    #region IControl implementation
    public IContainer Parent
    {
        get
        {
            return parent;
        }
        set
        {
            if (parent == value)
            {
                return;
            }

            if (parent != null)
            {
                parent.RemoveChild(this);
            }

            // The field is set before AddChild, so when the container's RegisterChild sets Parent
            // back to itself, the equality check above returns at once instead of looping.
            parent = value;

            if (value != null)
            {
                value.AddChild(this);
            }
        }
    }

    public Vector3 RelativePosition
    {
        get
        {
            return relativePosition;
        }
        set
        {
            // Unity's Vector3 equality is approximate, so very small moves do not raise
            // OnRelativePositionChanged.
            if (value == relativePosition)
            {
                return;
            }

            relativePosition = value;

            #region Invoke event
            if (OnRelativePositionChanged != null)
            {
                // Containers listen to this event and re-place all their children.
                OnRelativePositionChanged(this, new OnRelativePositionChangedControlEventArgs());
            }
            #endregion
        }
    }

    public Bounds Bounds
    {
        get;
        protected set;
    }

    public bool IsHovered
    {
        get
        {
            return isHovered;
        }
        protected set
        {
            if (isHovered == value)
            {
                return;
            }

            isHovered = value;

            #region Signal/Release IsOnGuiSemaphore
            // Only real changes reach this point, so Signal and Release alternate.
            if (isHovered)
            {
                IsOnGuiSemaphoreAccess.Signal();
            }
            else
            {
                IsOnGuiSemaphoreAccess.Release();
            }
            #endregion

            #region Invoke event
            if (OnIsHoveredChanged != null)
            {
                OnIsHoveredChanged(this, new OnIsHoveredChangedControlEventArgs(isHovered));
            }
            #endregion
        }
    }

    public bool Enabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }

            isEnabled = value;

            #region Invoke event
            if (OnEnabledChanged != null)
            {
                OnEnabledChanged(this, new OnEnabledChangedControlEventArgs());
            }
            #endregion
        }
    }

    public bool Visible
    {
        get
        {
            return visible;
        }
        set
        {
            if (visible == value)
            {
                return;
            }

            visible = value;

            #region Set visible
            // Unity's overloaded null check is false for a destroyed object, so setting Visible
            // after destruction skips SetActive but still raises the event.
            if ((this != null) && (this.gameObject != null))
            {
                // Deactivating the object runs OnDisable, which ends any hover in progress.
                this.gameObject.SetActive(visible);
            }
            #endregion

            #region Invoke event
            if (OnVisibleChanged != null)
            {
                OnVisibleChanged(this, new OnVisibleChangedControlEventArgs());
            }
            #endregion
        }
    }


    /// <summary>
    /// Sets the object position in scene. The Z axis value is set to this object real Z axis position.
    /// </summary>
    /// <param name="realPosition">Real position.</param>
    public void SetRealPosition(Vector3 realPosition)
    {
        realPosition.z = this.transform.position.z;
        OnSetRealPosition(realPosition);
    }

    /// <summary>
    /// Gets the real position of control.
    /// </summary>
    /// <returns>The real position.</returns>
    public Vector3 GetRealPosition()
    {
        return OnGetRealPosition();
    }
    #endregion
    #endregion

    #region Protected methods 
    /// <summary>
    /// Containers override this to re-place their children after the move.
    /// </summary>
    protected virtual void OnSetRealPosition(Vector3 realPosition)
    {
        realPosition.z = this.transform.position.z;

        this.gameObject.transform.position = realPosition;
    }

    Vector3 OnGetRealPosition()
    {
        return this.gameObject.transform.position;
    }
    #endregion

    #region Private methods 
    void OnMouseEnter()
    {
        IsHovered = true;

        #region Invoke event
        if (OnEnter != null)
        {
            OnEnter(this, new OnEnterControlEventArgs());
        }
        #endregion
    }

    void OnMouseExit()
    {
        IsHovered = false;

        #region Invoke event
        if (OnExit != null)
        {
            OnExit(this, new OnExitControlEventArgs());
        }
        #endregion
    }

    /// <summary>
    /// Disabling while hovered runs the exit path, so the semaphore handle is released and OnExit
    /// is raised.
    /// </summary>
    void OnDisable()
    {
        if (IsHovered)
        {
            OnMouseExit();
        }
    }

    /// <summary>
    /// Starts a hover whenever the pointer is over the control while IsHovered is false, for
    /// example after OnDisable cleared it.
    /// </summary>
    void OnMouseOver()
    {
        if (!IsHovered)
        {
            OnMouseEnter();
        }
    }

    /// <summary>
    /// Re-runs OnAwake so an editor rebuild reloads initialRelativePosition and any subclass setup
    /// without taking a second semaphore handle.
    /// </summary>
    public void InitializeForEditor()
    {
        #region Exceptions!
        if (!Application.isEditor)
        {
            throw new GameException("Can be called only in editor!");
        }
        #endregion


        OnAwake();
    }
    #endregion
}
