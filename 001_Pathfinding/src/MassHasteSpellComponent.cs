/*
 * Global haste: on taking action it applies Haste technology data to every character the relations
 * manager reports as the player's ally, at any distance, then destroys its object.
 */
using UnityEngine;

public class MassHasteSpellComponent : BaseSpellComponent
{
    protected override void OnTakeAction()
    {
        base.OnTakeAction();

        // Get technology data to fill hasteData
        var technology = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.Haste);
        var hasteData = new HasteSpellData(technology);

        // Find all ally characters on the map
        var relationsManager = GameRoot.Instance.CharactersRelationsManager;

        var relationsCharacters =
            GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => relationsManager.GetPlayerRelation(x) == CharactersRelation.Ally);

        foreach (var character in relationsCharacters)
        {
            // Allies without a haste target component above their agent root are skipped.
            var hasteTargetComponent = character.AgentRoot.transform.FindComponentUp<HasteSpellTargetComponent>();
            if (hasteTargetComponent != null)
            {
                hasteTargetComponent.HasteSpellTarget.Haste(hasteData);
            }
        }

        // Destroy spell game object
        ObjectUtils.Destroy(gameObject);
    }
}
