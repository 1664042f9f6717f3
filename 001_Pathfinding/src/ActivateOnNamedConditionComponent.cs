using UnityEngine;

/// <summary>
/// Activate game objects when message NamedConditionCompleted is recieved
/// </summary>
public class ActivateOnNamedConditionComponent : MonoBehaviour
{
    public GameObjectsActivation targetObjects = null;
    public string conditionName = System.String.Empty;
    public bool activate = true;

    #region Public Methods

    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    public void Awake()
    {
        // Subscribes in Awake so conditions completed during other components' Start are not
        // missed.
        Messenger.AddListener<NamedConditionMessage>(MessangerMessage.NamedConditionCompleted, Messenger_NamedConditionCompleted);        
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Enables the objects.
    /// </summary>
    /// <param name="message">The message.</param>
    private void Messenger_NamedConditionCompleted(NamedConditionMessage message)
    {
        // A plain string comparison: case and whitespace must match exactly.
        if (this.conditionName == message.Name)
        {
            this.targetObjects.SetActive(this.activate);
        }
    }
    #endregion
}
