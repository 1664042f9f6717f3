/*
 * Takes a GUI semaphore access on Awake and stores the StructureSelector announced by a creation
 * message.
 */
using UnityEngine;

public class StructuresGUIComponent : MonoBehaviour
{
    public GUISkin guiSkin;

    public LayerMask noStucturesPlacingLayer;

    private StructureSelector structureSelector;
    private SemaphoreAccess isOnGUISemaphoreAccess;
    private bool visible;

    private void Awake()
    {
        isOnGUISemaphoreAccess = GameRoot.Instance.IsOnGUISemaphore.GetSemaphoreAccess();
        Messenger.AddListener<CreationMessage<StructureSelector>>(MessangerMessage.StructureSelectorCreated, StructureSelectorCreated);
    }

    private void StructureSelectorCreated(CreationMessage message)
    {
        // The as cast leaves the field null if the message carries another type.
        structureSelector = message.GetObject() as StructureSelector;
    }
}
