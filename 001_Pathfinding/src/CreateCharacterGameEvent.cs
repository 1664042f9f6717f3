/*
 * A one-shot timed event. When it activates, it picks a random grid cell matching the pathfinding
 * tag mask, takes that cell's centre and broadcasts a create-character message for the stored
 * character type at that point. It then destroys itself.
 */
using UnityEngine;

public class CreateCharacterGameEvent : GameEvent {

    #region Fields

    /// <summary>
    /// Upper bound on how many random cells are tried when searching for one that matches the tags.
    /// </summary>
    private int maxRandomTries = 100;

    #endregion // Fields

    #region Properties

    private CharacterType CharacterType { get; set; }

    private Pathfinding.TagMask TagMask { get; set; }

    #endregion // Properties

    #region Constructors

    public CreateCharacterGameEvent(GameEventType eventType, float timeToActivate, CharacterType characterType,
        Pathfinding.TagMask tagMask)
        : base(eventType, timeToActivate) {
        TagMask = tagMask;
        CharacterType = characterType;
    }

    #endregion // Constructors

    #region Methods

    protected override void OnActivation() {
        base.OnActivation();
        GenerateCharacter();
        Destroy();
    }

    private void GenerateCharacter() {
        Cell cell;
        // The mask's tagsChange value is cast to uint and used as the tag filter for the random
        // cell search.
        MovementUtils.GetRandomCell((uint)TagMask.tagsChange, maxRandomTries, out cell);

        Vector3 position;
        GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out position);
        Debug.Log(position);

        CharacterCreationData data = new CharacterCreationData();
        data.CharacterType = CharacterType;

        // The character is created with identity rotation, and the message's last argument is
        // null.
        CreateCharecterMessage message = new CreateCharecterMessage(data, new Vector3Wrapper(position), new QuaternionWrapper(Quaternion.identity), null);
        Messenger.Broadcast<CreateCharecterMessage>(MessangerMessage.CreateCharacter, message);
    }

    #endregion // Methods
}
