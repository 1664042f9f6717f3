using System ;
using UnityEngine ;

/// <summary>
/// Base implementation for destroyable MonoBehaviours
/// </summary>
public class BaseDestroyableMonoBehaviour :
    MonoBehaviour ,
    IDestroyable ,
    IDestroyed 
{
    #region MonoBehaviour Members
    #region Public
    /// <summary>
    /// Event raised when object is destroyed
    /// </summary>
    public event EventHandler < EventArgs > Destroyed;

    /// <summary>
    /// Gets a value indicating whether this instance is destroyed.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is destroyed; otherwise, <c>false</c>.
    /// </value>
    public bool IsDestroyed { get ; protected set ; }
    #endregion
    #endregion
    #region MonoBehaviour Members

    #region Protected
    /// <summary>
    /// Gets a value indicating whether this instance is destroying.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is destroying; otherwise, <c>false</c>.
    /// </value>
    protected bool IsDestroying { get ; private set ; }

    #endregion
    #region Public
    /// <summary>
    /// Destroy this instance.
    /// </summary>
    public void Destroy ()
    {
        // A second call during or after destruction does nothing, including calls made from
        // Destroyed handlers.
        if ( this.IsDestroyed ||
            this.IsDestroying )
        {
            return ;
        }

        // Prevent multiple destroying
        this.IsDestroying = true ;

        // Call destroy on derived implementations
        this.OnDestroyInDestroyable () ;

        // Public destroying
        this.IsDestroyed = true ;
        // IsDestroyed is already true when Destroyed is raised, so handlers see the object as
        // destroyed.
        if ( this.Destroyed != null )
        {
            this.Destroyed (
                this ,
                EventArgs.Empty );
        }

        // Erase event
        this.Destroyed = null ;

        // All done
        this.IsDestroying = false ;
    }
    #endregion
    #endregion
    #region MonoBehaviour Members
    #region Protected
    /// <summary>
    /// Called when the destroyable is being destroyed.
    /// </summary>
    protected virtual void OnDestroyInDestroyable () { }
    #endregion
    #endregion
}
