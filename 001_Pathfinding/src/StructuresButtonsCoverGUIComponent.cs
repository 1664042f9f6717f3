/*
 * Creates one hidden cover per supported structure button, parented to the button and offset by
 * coverShift. The cover is toggled when a SetStructureCoverState message names that structure.
 */
using System.Collections.Generic;
using UnityEngine;

public class StructuresButtonsCoverGUIComponent : BaseButtonsCoversGUIComponent
{
    private Dictionary<StructuresGUIModels, GameObject> Covers { get; set; }

    protected override void OnAwake()
    {
        base.OnAwake();

        Covers = new Dictionary<StructuresGUIModels, GameObject>();

        Messenger.AddListener<SetStructureCoverStateMessage>(MessangerMessage.SetStructureCoverState, SetStructureCoverState);
        foreach (var supportedObject in supportedObjects)
        {
            var structure = supportedObject.GetSafeComponent<StructureButtonControlComponent>().registeredStructureModel;
            var coverPos = supportedObject.transform.position + coverShift;
            GameObject cover = Instantiate(coverPrefab, coverPos, supportedObject.transform.rotation) as GameObject;
            cover.transform.parent = supportedObject.transform;
            cover.SetActive(false);

            // Two buttons registering the same structure model make Add throw.
            Covers.Add(structure, cover);
        }
    }

    private void SetStructureCoverState(SetStructureCoverStateMessage message)
    {
        // The indexer throws KeyNotFoundException for a structure that had no button when OnAwake
        // ran.
        var cover = Covers[message.StructureGUIModel];
        cover.SetActive(message.CoverState);
    }
}
