/*
 * Spawns a character at this action's position and rotation, either from a prefab or by
 * broadcasting a creation request for a character type. It can register the character on the
 * cutscene controller under a name for later actions, and destroys it on cleanup unless
 * dontDestroyOnCleanup is set. The prefab takes priority: characterType is used only when
 * characterPrefab is null, and leaving both unset is an error.
 */
using System;
using UnityEngine;

public class GenerateCharacterCutsceneActionComponent : ICutsceneActionComponent
{
    public string nameToRegister;

    public bool registerCharacter;

    public CharacterType characterType;

    public GameObject characterPrefab;

    private ICharacter Character
    {
        get;
        set;
    }

    public bool dontDestroyOnCleanup;

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        // Rejects the one case with nothing to spawn: an undefined type and no prefab.
        if(characterType == CharacterType.undefined && characterPrefab == null)
        {
            throw new GameException("characterType must be diffeent than CharacterType.undefined or characterPrefab must not be null.");
        }

        if (characterPrefab != null)
        {
            this.Character = this.GenerateCharacter(characterPrefab, this.transform.position, this.transform.rotation);
        }
        else
        {
            this.Character = this.GenerateCharacter(characterType, this.transform.position, this.transform.rotation);
        }

        if(registerCharacter)
        {
            // A name is required only when registerCharacter is set; the check runs after the
            // character has been spawned.
            if(string.IsNullOrEmpty(nameToRegister))
            {
                throw new GameException("nameToRegister cannot be null or empty when registering character");
            }

            controller.RegisterObject(nameToRegister, Character);
        }
    }

    private ICharacter GenerateCharacter(CharacterType characterType, Vector3 position, Quaternion rotation)
    {
        CharacterCreationData characterCreationData = new CharacterCreationData();

        characterCreationData.CharacterType = characterType;

        ICharacter createdCharacter = null;

        // The character arrives through the message callback, which writes into the local
        // variable. The method returns whatever that variable holds once Broadcast returns.
        CreateCharecterMessage createCharMessage = new CreateCharecterMessage(characterCreationData, new Vector3Wrapper(position), new QuaternionWrapper(rotation),
            character => { createdCharacter = character; });

        Messenger.Broadcast(MessangerMessage.CreateCharacter, createCharMessage);

        return createdCharacter;
    }

    private ICharacter GenerateCharacter(GameObject characterPrefab, Vector3 position, Quaternion rotation)
    {
        GameObject createdGameObject = Instantiate(characterPrefab, position, rotation) as GameObject;

        // The lookup starts at the spawned root's transform. A prefab without a character
        // component, or whose component has no Character, throws.
        ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(createdGameObject.transform);

        if(characterComponent == null)
        {
            throw new GameException("Missing ICharacterComponent on characterPrefab, probbably this is not a character prefab");
        }

        if(characterComponent.Character == null)
        {
            throw new NullReferenceException("characterComponent.Character");
        }

        return characterComponent.Character;
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        if(!dontDestroyOnCleanup)
        {
            Character.Destroy();
        }
    }
}
