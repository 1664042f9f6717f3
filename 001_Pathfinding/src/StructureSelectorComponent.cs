using UnityEngine;

/// <summary>
/// Makes the level's StructureSelector from the structure prefabs set in the inspector and announces
/// it on Awake, as the other scene services announce themselves.
/// </summary>
public class StructureSelectorComponent : MonoBehaviour
{
    public GameObject[] structures;

    private void Awake()
    {
        var structureSelector = new StructureSelector(this.structures);
        Messenger.Broadcast<CreationMessage<StructureSelector>>(MessangerMessage.StructureSelectorCreated, new CreationMessage<StructureSelector>(MessangerMessage.StructureSelectorCreated, structureSelector));
    }
}
