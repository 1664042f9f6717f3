using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replace ICharacter if it dies.
/// </summary>
public class ChangeCharacterOnCharacterDiesComponent : MonoBehaviour
{
    public CharacterPredicatesCollection targetPredicate = null;
    public CharacterPredicatesCollection killedByPredicate = null;
    public GameObject changeIntoThisPrefab = null;
    public GameObject changeEffect = null;

    public float changeTime = 0.5F;

    /// <summary>
    /// Gets the characters to change.
    /// </summary>
    /// <value>The characters to change.</value>
    private List<ChangeData> CharactersToChange
    {
        get;
        set;
    }

    #region MonoBehaviour Members

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        this.CharactersToChange = new List<ChangeData>();

        if (this.changeIntoThisPrefab == null)
        {
            throw new System.NullReferenceException("changeIntoThisPrefab");
        }

        // The prefab is checked before subscribing so no death is handled without a prefab to
        // spawn.
        Messenger.AddListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, CharacterDies);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, CharacterDies);
    }

    /// <summary>
    /// Characters the dies.
    /// </summary>
    /// <param name="message">The message.</param>
    private void CharacterDies(CharacterDiesMessage message)
    {
        ICharacter character = message.Character;

        if (this.targetPredicate.Result(character))
        {
            IStatusAI statusAI = character.AgentAI as IStatusAI;

            // With killer predicates, a death whose inflictor is unknown is ignored.
            if (this.killedByPredicate.predicates.Length != 0)
            {
                // If we are unable reach who the damage inflictor is, why even bother...
                if (statusAI == null || statusAI.LastDamageInflictor == null)
                {
                    return;
                }
            }

            // It's not character AI
            // It's not inflictor we should monitor...
            if (statusAI != null && !this.killedByPredicate.Result(statusAI.LastDamageInflictor))
            {
                return;
            }

            // The effect is required here, though it is not checked in Start.
            GameObject newEffect = Instantiate(this.changeEffect) as GameObject;

            // Fix it's position
            FollowTransformComponent followTransform = newEffect.AddComponent<FollowTransformComponent>();
            // The effect follows the character root during the delay.
            followTransform.target = character.AgentRoot.transform;


            ChangeData data = new ChangeData(character, this.changeTime, followTransform);
            CharactersToChange.Add(data);
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        float deltaTime = Time.deltaTime;
        for (int index = this.CharactersToChange.Count - 1; index >= 0; index--)
        {
            this.CharactersToChange[index].TimeLeft -= deltaTime;

            // Character might be destroyed by message
            if (this.CharactersToChange[index].Character.IsDestroyed)
            {
                this.CharactersToChange.RemoveAt(index);
            }

            // Do change
            else if (this.CharactersToChange[index].TimeLeft <= 0)
            {
                ICharacter character = CharactersToChange[index].Character;
                GameObject newObject = Instantiate(this.changeIntoThisPrefab, character.Position, character.Orientation) as GameObject;
                // Sets the follow target again just before the character is destroyed.
                CharactersToChange[index].FollowTransformComponent.SetTarget(character.AgentRoot.transform);
                // Destroying the character after spawning the replacement means the position and
                // orientation read above are still valid.
                CharactersToChange[index].Character.Destroy();

                // The loop runs backwards, so RemoveAt does not skip any entries.
                this.CharactersToChange.RemoveAt(index);
            }
        }
    }
    #endregion

    /// <summary>
    /// Data for tracking objects to change
    /// </summary>
    public class ChangeData
    {
        #region Constructors        
        /// <summary>
        /// Holds one character waiting to be replaced, the seconds left and the effect that follows
        /// it.
        /// </summary>
        public ChangeData(ICharacter character, float timeLeft, FollowTransformComponent followTransformComponent)
        {
            this.Character = character;
            this.TimeLeft = timeLeft;
            this.FollowTransformComponent = followTransformComponent;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the character.
        /// </summary>
        /// <value>The character.</value>
        public ICharacter Character
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the time left.
        /// </summary>
        /// <value>The time left.</value>
        public float TimeLeft
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the follow transform component.
        /// </summary>
        /// <value>The follow transform component.</value>
        public FollowTransformComponent FollowTransformComponent
        {
            get;
            set;
        }
        #endregion
    }
}
