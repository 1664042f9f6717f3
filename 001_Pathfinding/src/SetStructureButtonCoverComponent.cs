/*
 * At Start, broadcasts a single message asking for the cover of the chosen structure's button to
 * be set to coverState.
 */
using UnityEngine;

public class SetStructureButtonCoverComponent : MonoBehaviour 
{
    public StructuresGUIModels structureGUIModel;
    public bool coverState;

    private void Start()
    {
        SetStructureCoverStateMessage message = new SetStructureCoverStateMessage(structureGUIModel, coverState);
        Messenger.Broadcast<SetStructureCoverStateMessage>(MessangerMessage.SetStructureCoverState, message);
    }
}
