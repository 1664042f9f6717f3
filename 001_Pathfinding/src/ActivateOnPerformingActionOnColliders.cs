using UnityEngine;

/// <summary>
/// Perform action when colliders recieve specified action
/// </summary>
public class ActivateOnPerformingActionOnColliders : MonoBehaviour
{
    public PerformActionOnColliderListenerComponent[] observedColliders = null;
    public bool singleActionSufficent = false;
    public bool toggleOnAction = false;
    public GameObjectsActivation objectsToActivate = null;
    public GameObjectsActivation objectsToDeactivate = null;

    /// <summary>
    /// Gets or sets the state of the colliders.
    /// </summary>
    /// <value>The state of the colliders.</value>
    private bool[] CollidersStates
    {
        get;
        set;
    }

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // The flags are indexed in the same order as observedColliders, so the array must not be
        // reordered after Start.
        this.CollidersStates = new bool[this.observedColliders.Length];

        foreach (PerformActionOnColliderListenerComponent collider in this.observedColliders)
        {
            collider.ActionPerformed += Listener_ActionPerformed;
        }
    }

    /// <summary>
    /// Handles the ActionPerformed event of the Listener control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">The <see cref="PerformActionOnColliderListenerComponent+PerformActionOnColliderListenerEventArgs"/> instance containing the event data.</param>
    private void Listener_ActionPerformed(object sender, PerformActionOnColliderListenerComponent.PerformActionOnColliderListenerEventArgs args)
    {
        // The sender must be one of the observed colliders, or the returned index will not address
        // a valid flag.
        int index = this.observedColliders.FindIndex(sender as PerformActionOnColliderListenerComponent);

        // With toggling, a second action on the same collider clears its flag; otherwise a flag
        // stays set once raised.
        this.CollidersStates[index] = this.toggleOnAction ? !this.CollidersStates[index] : true;

        this.UpdateState();
    }

    /// <summary>
    /// Updates the state.
    /// </summary>
    private void UpdateState()
    {
        bool activationState;

        if (this.singleActionSufficent)
        {
            activationState = false;
            foreach (bool colliderState in this.CollidersStates)
            {
                if (colliderState)
                {
                    activationState = true;
                    break;
                }
            }
        }
        else
        {
            activationState = true;
            foreach (bool colliderState in this.CollidersStates)
            {
                if (!colliderState)
                {
                    activationState = false;
                    break;
                }
            }
        }

        // Nothing is undone when the condition stops holding, and activation repeats on each
        // action while it still holds.
        if (activationState)
        {
            this.objectsToActivate.Activate();
            this.objectsToDeactivate.Deactivate();
        }
    }

    #endregion

    #endregion
}
