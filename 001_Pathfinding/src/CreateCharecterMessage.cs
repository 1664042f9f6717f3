/*
 * Bundles what is needed to create a character: the creation data, a spawn position and rotation,
 * and a callback that receives the created ICharacter. Nothing here invokes OnCreated; whoever
 * handles the message has to call it once the character exists.
 */
using System;
using UnityEngine;

public class CreateCharecterMessage
{
    #region Properties

    #region CharacterCreationData

    public CharacterCreationData CharacterCreationData { get; protected set; }

    #endregion CharacterCreationData

    #region SpawnPoint

    public IVector3 SpawnPoint { get; protected set; }

    #endregion SpawnPoint

    #region SpawnRotation

    public IQuaternion SpawnRotation { get; protected set; }

    #endregion SpawnRotation

    #region OnCreated

    public Action<ICharacter> OnCreated { get; protected set; }

    #endregion OnCreated

    #endregion Properties

    public CreateCharecterMessage(CharacterCreationData characterData, IVector3 spawnPoint,
        IQuaternion spawnRotation, Action<ICharacter> onCreated)
    {
        CharacterCreationData = characterData;
        SpawnPoint = spawnPoint;
        SpawnRotation = spawnRotation;
        // The delegate reference is stored as passed and may be null, so a handler should check it
        // before invoking it.
        OnCreated = onCreated;
    }
}
