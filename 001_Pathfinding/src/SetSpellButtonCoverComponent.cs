/*
 * At Start, broadcasts a single message asking for the cover of the chosen spell's button to be
 * set to coverState.
 */
using UnityEngine;

public class SetSpellButtonCoverComponent : MonoBehaviour 
{
    public SpellsGUIModels spellGUIModel;
    public bool coverState;

    private void Start()
    {
        SetSpellCoverStateMessage message = new SetSpellCoverStateMessage(spellGUIModel, coverState);
        Messenger.Broadcast<SetSpellCoverStateMessage>(MessangerMessage.SetSpellCoverState, message);
    }
}
