/*
 * On start, finds the owning character by searching up the hierarchy and wraps it in a generic
 * orders menu model configured by the inspector flags, group creator and effect prefab, exposing
 * it through OrdersMenuModelProvider.
 */
using UnityEngine;

public class CharacterOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent {
    public bool showHealth = true;
    public bool showEnergy = true;
    public bool showGrowth;
    public bool hasIsAutonomousButton;
    public bool hasAttackMoveButton;

    public CharactersGroupCreator groupCreator;
    public GameObject groupCreationEffectPrefab;

    private void Start() {
        this.OnStart();
    }

    protected override void OnStart() {
        base.OnStart();

        var characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(this.gameObject.transform);
        // A missing character component throws rather than leaving the provider unset.
        if(characterComponent == null) {
            throw new GameException("Could not find characterComponent (searching up)!");
        }
        var character = characterComponent.Character;

        var ordersMenuModel = new GenericCharacterOrdersMenuModel(character, this.showHealth, this.showEnergy, this.showGrowth, this.hasIsAutonomousButton, this.hasAttackMoveButton, this.groupCreator, this.groupCreationEffectPrefab);
        this.OrdersMenuModelProvider = new OrdersMenuModelProvider(character, ordersMenuModel);
    }
}
