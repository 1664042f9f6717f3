/// <summary>
/// Builds a Character from the seeker, model and agent root on awake, links the model back to it
/// and adds an attack target wrapping it; on start it registers the character as destroyable and
/// broadcasts its creation. Destruction, whether from the character's Destroyed event or
/// OnDestroyed, funnels into Destroy, and OnDestroyInDestroyable broadcasts the destroyed message
/// before destroying the game object.
/// </summary>
public class BaseCharacterComponent : ICharacterComponent {
    public Seeker seeker;
    public AnimalModelComponent animalModelComponent;

    protected virtual void OnAwake() {
        var character = new Character {
            AgentRoot = this.gameObject,
            CharacterModel = this.animalModelComponent,
            Seeker = this.seeker
        };
        this.Character = character;
        this.Character.Destroyed += Character_Destroyed;

        this.animalModelComponent.Character = this.Character;

        character.AgentRoot.AddComponent<AttackTargetComponent>().SetAttackTarget(new CharacterAttackTarget(character));
    }

    protected virtual void OnStart() {
        DestroyableObjectComponent.AddToTarget(Character.AgentRoot, Character);

        Messenger.Broadcast(MessangerMessage.CharacterCreated, new CreationMessage<ICharacter>(MessangerMessage.CharacterCreated, Character));
    }

    void Character_Destroyed(object sender, System.EventArgs args) {
        this.Destroy();
    }

    protected virtual void OnDestroyed() {
        this.Destroy();
    }

    protected override void OnDestroyInDestroyable() {
        Messenger.Broadcast(MessangerMessage.CharacterDestroyed, new DestroyedMessage<ICharacter>(MessangerMessage.CharacterDestroyed, Character));
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
