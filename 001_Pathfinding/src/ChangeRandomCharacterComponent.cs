/*
 * Picks one random enabled character that matches targetPredicate and attaches a change effect
 * that follows it. After changeTime seconds it spawns changeIntoThisPrefab at the character's
 * position and orientation, destroys the character, and then destroys itself. If the character is
 * destroyed first, the component removes itself without spawning anything. ChangeData carries the
 * chosen character, the countdown and the effect follower from Start to Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para>Component randomly selects a character and change him into a new object.</para>
/// </summary>
public class ChangeRandomCharacterComponent : MonoBehaviour
{
    #region HelpingClasses

    /// <summary>
    /// Per-change state created once in Start; Update decrements TimeLeft in place.
    /// </summary>
    public class ChangeData
    {
        #region Constructos

        public ChangeData(ICharacter character, float timeLeft, FollowTransformComponent followTransformComponent)
        {
            this.Character = character;
            this.TimeLeft = timeLeft;
            this.FollowTransformComponent = followTransformComponent;
        }

        #endregion

        #region Public properties

        public ICharacter Character { get; set; }
        public float TimeLeft { get; set; }
        public FollowTransformComponent FollowTransformComponent { get; set; }
        
        #endregion
    }

    #endregion

    #region Public fields

    public CharacterPredicatesCollection targetPredicate;    
    public GameObject changeIntoThisPrefab;
    public GameObject changeEffect;
    public float changeTime = 0.5f;

    #endregion

    #region Private properties

    private ChangeData CharacterToChangeData { get; set; }

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        if (this.changeIntoThisPrefab == null)
        {
            // Checked before a character is chosen, so no effect is spawned when the prefab is not
            // set.
            throw new NullReferenceException("changeIntoThisPrefab");
        }

        // When no enabled character matches, the component is disabled and removes itself at once,
        // so Update never runs while CharacterToChangeData stays null.
        List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.Enabled && this.targetPredicate.Result(x));
        if (characters.Count == 0)
        {
            this.enabled = false;
            ObjectUtils.Destroy(this.gameObject);
            return;
        }

        // The integer Random.Range excludes its maximum, so the index falls in 0..Count-1.
        ICharacter characterToChange = characters[UnityEngine.Random.Range(0, characters.Count)];

        GameObject changeEffect = Instantiate(this.changeEffect) as GameObject;
        FollowTransformComponent changeEffectTransformFollow = changeEffect.AddComponent<FollowTransformComponent>();
        // The effect tracks the character's AgentRoot while the countdown runs.
        changeEffectTransformFollow.target = characterToChange.AgentRoot.transform;

        this.CharacterToChangeData = new ChangeData(characterToChange, this.changeTime, changeEffectTransformFollow);
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        // The countdown is decremented before the destroyed check, so a character lost on the last
        // frame still spawns nothing.
        this.CharacterToChangeData.TimeLeft -= deltaTime;
        if (this.CharacterToChangeData.Character.IsDestroyed)
        {
            ObjectUtils.Destroy(this.gameObject);
            return;
        }

        // Example: with changeTime 0.5 at 60 frames per second this fires after about 30 frames.
        if (this.CharacterToChangeData.TimeLeft <= 0.0f)
        {
            ICharacter character = this.CharacterToChangeData.Character;
            // Position and orientation are read here, before the character is destroyed two lines
            // below.
            GameObject changedCharacterObj = Instantiate(this.changeIntoThisPrefab, character.Position, character.Orientation) as GameObject;
            this.CharacterToChangeData.FollowTransformComponent.SetTarget(character.AgentRoot.transform);

            this.CharacterToChangeData.Character.Destroy();
            ObjectUtils.Destroy(this.gameObject);
        }
    }

    #endregion
}
