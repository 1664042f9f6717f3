/*
 * Creates one hidden cover object per supported spell button and shows or hides it when a
 * SetSpellCoverState message arrives. OnAwake builds the spell-to-cover dictionary that the
 * message handler later reads, so the handler depends on OnAwake having filled it first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellsButtonsCoverGUIComponent : BaseButtonsCoversGUIComponent
{
    private Dictionary<SpellsGUIModels, GameObject> Covers { get; set; }

    protected override void OnAwake()
    {
        base.OnAwake();

        Covers = new Dictionary<SpellsGUIModels, GameObject>();

        Messenger.AddListener<SetSpellCoverStateMessage>(MessangerMessage.SetSpellCoverState, SetSpellCoverState);

        foreach (var supportedObject in supportedObjects)
        {
            var spell = supportedObject.GetSafeComponent<SpellButtonControlComponent>().registeredSpellModel;
            var coverPos = supportedObject.transform.position + coverShift;
            GameObject cover = Instantiate(coverPrefab, coverPos, supportedObject.transform.rotation) as GameObject;
            cover.transform.parent = supportedObject.transform;
            cover.SetActive(false);

            // Dictionary.Add throws if two supported objects register the same spell model.
            Covers.Add(spell, cover);
        }

    }

    private void SetSpellCoverState(SetSpellCoverStateMessage message)
    {
        GameObject cover;
        // A spell with no cover is treated as an error here rather than ignored.
        if (!Covers.TryGetValue(message.SpellGUIModel, out cover))
        {
            throw new GameException(string.Format("Missing {0} in SpellsButtonsCoverGUIComponent", message.SpellGUIModel));
        }

        cover.SetActive(message.CoverState);

    }
}
