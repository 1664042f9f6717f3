using UnityEngine;

/// <summary>
/// Activate objects when is structure destroyed
/// </summary>
public class ActivateWhenStructureDestroyedComponent : MonoBehaviour
{
    public int cellX = 0;
    public int cellZ = 0;

    public GameObjectsActivation activateObjects = null;

    private IStructure Structure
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
        // No structure at the beginning situation - try find it
        Messenger.AddListener<StructureDestroyedMessage>(
            MessangerMessage.StructureDestroyed, Messenger_StructureDestroyed);


        // The added listener stays only until a structure is found on the cell.
        Messenger.AddListener<StructureAddedMessage>(
            MessangerMessage.StructureAdded, Messenger_StructureAdded);

        this.Structure = this.GetStructureAtProbedPoint();
        // A structure already present at start is taken at once, so the added listener is dropped.
        if (this.Structure != null)
        {
            Messenger.RemoveListener<StructureAddedMessage>(
                MessangerMessage.StructureAdded, Messenger_StructureAdded);
        }
    }

    /// <summary>
    /// Messenger_s the structure added.
    /// </summary>
    /// <param name="message">The message.</param>
    private void Messenger_StructureAdded(StructureAddedMessage message)
    {
        if (this.Structure == null)
        {
            // Any added structure triggers a new probe, because the message is not checked for the
            // cell itself.
            this.Structure = this.GetStructureAtProbedPoint();
            if (this.Structure != null)
            {
                Messenger.RemoveListener<StructureAddedMessage>(
                    MessangerMessage.StructureAdded, Messenger_StructureAdded);
            }
        }
    }

    /// <summary>
    /// Messenger_s the structure destroyed.
    /// </summary>
    /// <param name="message">The message.</param>
    private void Messenger_StructureDestroyed(StructureDestroyedMessage message)
    {
        // Reference comparison ties this to the exact instance found earlier; a different
        // structure later placed on the cell is not watched.
        if (ReferenceEquals(message.Structure, this.Structure))
        {
            this.Activation();
        }
    }
    #endregion
    #endregion

    #region Private Methods

    /// <summary>
    /// Gets the structure at probed point.
    /// </summary>
    /// <returns></returns>
    private IStructure GetStructureAtProbedPoint()
    {
        Cell probedCell = new Cell(this.cellX, this.cellZ);
        return GameRoot.Instance.PlacementGrid.GetStructureAt(probedCell);
    }

    /// <summary>
    /// Performs activation, deactivation.
    /// </summary>
    private void Activation()
    {
        this.activateObjects.Activate();

        // No more use
        Messenger.RemoveListener<StructureDestroyedMessage>(
            MessangerMessage.StructureDestroyed, Messenger_StructureDestroyed); 
    }

    #endregion

}
