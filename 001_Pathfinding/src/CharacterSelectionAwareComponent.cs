/*
 * Gives a character selection behaviour. Selecting it replaces the game's user-control state with
 * a character-selected state that carries the character and both order flags, and whether it can
 * be selected follows the character's IsSelectable value. Character is only resolved in OnStart.
 */
using UnityEngine;

public class CharacterSelectionAwareComponent : SelectionAwareComponent {

    public bool canGetOrders;

    public bool hasAttackOrder;

    private ICharacter Character {
        get;
        set;
    }

    protected override void OnAwake() {
        base.OnAwake();
    }

    protected override void OnStart() {
        base.OnStart();
        Character = gameObject.SafeGetComponent<ICharacterComponent>().Character;
    }

    protected override void OnSelect() {
        base.OnSelect();
        GameRoot.Instance.UserControlState = new CharacterSelectedUserControlState(Character, canGetOrders, hasAttackOrder);
    }

    protected override bool OnIsSelectable() {
        return Character.IsSelectable.Value;
    }
}
