/*
 * Makes every evil plant character spit once when the action runs. Characters are picked by having
 * an EvilPlantCharacterComponent on their root. The same component is then fetched again to call
 * SpitObject. This class adds no cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvilPlantSpitCutsceneActionComponent : ICutsceneActionComponent
{
    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        List<ICharacter> evilPlants = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.AgentRoot.GetComponent<EvilPlantCharacterComponent>() != null);

        foreach (ICharacter evilPlantCharacter in evilPlants)
        {
            EvilPlantCharacterComponent evilPlantComponent = evilPlantCharacter.AgentRoot.GetComponent<EvilPlantCharacterComponent>();

            evilPlantComponent.SpitObject();
        }
    }
}
