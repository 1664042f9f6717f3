using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Activate game objects if there is sufficent count of ICharacters
/// </summary>
public class ActivateOnCharactersCountComponent : MonoBehaviour
{
    public CharacterPredicatesCollection targetCharacters = null;
    public GameObjectsActivation activate = null;
    public EqualityType equality = EqualityType.Equal;
    public int targetCharactersCount = 1;
    /// <summary>
    /// Gets or sets the characters.
    /// </summary>
    /// <value>The characters.</value>
    private List<ICharacter> Characters
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ActivateOnCharactersCountComponent"/> is performed.
    /// </summary>
    /// <value><c>true</c> if performed; otherwise, <c>false</c>.</value>
    private bool Performed
    {
        get;
        set;
    }

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Created in Awake so the message handlers always find a list, even if a message arrives
        // before Start.
        Characters = new List<ICharacter>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Listen to character creation and destruction to update state of component
        Messenger.AddListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, CharacterCreated);
        // Subscribes before the initial scan so a character created between the two steps is still
        // seen.
        Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, CharacterDestroyed);

        // Initilaize characters
        this.Characters.AddRange(
            GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(
            x => targetCharacters.Result(x)));

        // Evaluates at once, so a count already met at start, including zero with an equal
        // comparison, fires without waiting for a message.
        this.UpdateState();
    }
    #endregion
    #endregion

    #region Private

    /// <summary>
    /// Characters the created.
    /// </summary>
    /// <param name="message">The message.</param>
    private void CharacterCreated(CreationMessage<ICharacter> message)
    {
        ICharacter character = message.GetObject();

        // The predicate is asked again on destruction, so a character whose state changed since
        // creation may not match any more and may stay counted.
        if (this.targetCharacters.Result(character))
        {
            this.Characters.Add(character);
            this.UpdateState();
        }
    }

    /// <summary>
    /// Characters the destroyed.
    /// </summary>
    /// <param name="message">The message.</param>
    private void CharacterDestroyed(DestroyedMessage<ICharacter> message)
    {
        ICharacter character = message.GetObject();

        if (this.targetCharacters.Result(character))
        {
            this.Characters.Remove(character);
            this.UpdateState();
        }
    }

    /// <summary>
    /// Updates the state.
    /// </summary>
    private void UpdateState()
    {
        if (this.Performed)
        {
            return;
        }

        // For example, equality Equal with a target of 1 fires only when exactly one tracked
        // character exists.
        bool compared = EqualityTypeUtils.Compare(this.Characters.Count, this.targetCharactersCount, this.equality);

        if (compared)
        {
            // Set before activation so any message raised during Activate returns early instead of
            // firing twice.
            this.Performed = true;

            // Unsubscribe
            Messenger.RemoveListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, CharacterCreated);
            Messenger.RemoveListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, CharacterDestroyed);

            // No more use
            this.Characters.Clear();

            // Do activation
            activate.Activate();
        }
    }
    #endregion
}
