/*
 * Turns off spitting on every evil plant while the action is active and turns it back on during
 * cleanup. The plants found in OnDoAction are kept in EvilPlants, so cleanup re-enables exactly
 * that set and not plants that appeared later. Plants destroyed in the meantime are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseEvilPlantSpittingCutsceneActionComponent : ICutsceneActionComponent
{
    private List<ICharacter> EvilPlants
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        List<ICharacter> evilPlants = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.AgentRoot.GetComponent<EvilPlantCharacterComponent>() != null);

        // The new list is a separate copy, so the stored set does not depend on the list
        // GetCharacters returned.
        this.EvilPlants = new List<ICharacter>(evilPlants);

        foreach (ICharacter evilPlantCharacter in this.EvilPlants)
        {
            EvilPlantCharacterComponent evilPlantComponent = evilPlantCharacter.AgentRoot.GetComponent<EvilPlantCharacterComponent>();

            evilPlantComponent.SpittingEnabled = false;
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        foreach (ICharacter evilPlant in EvilPlants)
        {
            if (evilPlant.IsDestroyed)
            {
                continue;
            }

            EvilPlantCharacterComponent evilPlantComponent = evilPlant.AgentRoot.GetComponent<EvilPlantCharacterComponent>();

            evilPlantComponent.SpittingEnabled = true;
        }
    }
}
