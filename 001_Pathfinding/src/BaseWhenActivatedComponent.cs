using UnityEngine;

/// <summary>
/// Base clas for components with activation value.
/// </summary>
public class BaseWhenActivatedComponent : MonoBehaviour
{
    #region MonoBehaviour Members
    #region Private
    /// <summary>
    /// Gets or sets the IsActive value object.
    /// </summary>
    /// <value>
    /// The is active.
    /// </value>
    private IValueObject<bool> IsActive
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="BaseWhenActivatedComponent"/> is started.
    /// </summary>
    /// <value>
    /// <c>true</c> if started; otherwise, <c>false</c>.
    /// </value>
    private bool StartCalled
    {
        get;
        set;
    }

    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // The value starts false, so only a change to true after Start is reported.
        this.IsActive = new ValueObject<bool>(this, false);
        this.IsActive.ValueChanged += IsActive_ValueChanged;

        this.OnAwake();
    }
    #endregion

    #region Protected
    /// <summary>
    /// Called when [awake].
    /// </summary>
    protected virtual void OnAwake()
    {
    }
    #endregion
    #region Private
    /// <summary>
    /// Handles the ValueChanged event of the IsActive control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">The <see cref="ValueChangedEventArgs{T}"/> instance containing the event data.</param>
    private void IsActive_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        this.OnIsActive(args.Value);
    }

    #endregion
    #region Protected
    /// <summary>
    /// Raises the is active event.
    /// </summary>
    /// <param name="isActive">if set to <c>true</c> is active.</param>
    protected virtual void OnIsActive(bool isActive)
    {
    }

    #endregion
    #region Private
    /// <summary>
    /// Enable this instance.
    /// </summary>
    void OnEnable()
    {
        // Enable and disable are ignored before Start, which sets the first value itself.
        if (this.StartCalled)
        {
            this.IsActive.Value = true; 
        }
    }

    /// <summary>
    /// Called when the behaviour becomes disabled or inactive.
    /// </summary>
    void OnDisable()
    {
        if (this.StartCalled)
        {
            this.IsActive.Value = false;
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // The flag is set first so that later enable and disable calls are recorded.
        this.StartCalled = true;

        // Initialize activation
        this.IsActive.Value = this.gameObject.activeSelf;

        this.OnStart();
    }
    #endregion
    #region Protected
    /// <summary>
    /// Called when [start].
    /// </summary>
    protected virtual void OnStart()
    {
    }
    #endregion
    #endregion
        
}
