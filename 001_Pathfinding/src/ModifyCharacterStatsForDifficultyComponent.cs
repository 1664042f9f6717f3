/*
 * Listens for character creation. For characters whose relation to the player is Prey or Threat,
 * it scales max health and attack damage by the entry for the current difficulty level, keeping
 * the same health fraction. Levels beyond the last entry use the last entry, and an empty array
 * changes nothing.
 */
using UnityEngine;
using System;

public class ModifyCharacterStatsForDifficultyComponent : MonoBehaviour
{
    #region HelpingClasses

    [Serializable]
    public class DifficultyLevelData
    {
        public float healthRatio;
        public float attackDamageRatio;      
    }

    #endregion

    #region Public fields

    public DifficultyLevelData[] difficultyLevelDataPerLevel;

    #endregion
    
    #region MonoBehaviour

    private void Awake()
    {
        Messenger.AddListener<CreationMessage<ICharacter>>(MessangerMessage.CharacterCreated, this.Messenger_CharacterCreated);      
    }
    
    #endregion

    #region Events handling

    private void Messenger_CharacterCreated(CreationMessage<ICharacter> message)
    {
        int difficultLevel = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
        // Example: 3 entries and level 5 give index 2; an empty array gives -1 and is skipped.
        int levelDataIndex = Mathf.Min(this.difficultyLevelDataPerLevel.Length - 1, difficultLevel);
        if (levelDataIndex >= 0)
        {
            DifficultyLevelData data = this.difficultyLevelDataPerLevel[levelDataIndex];
            ICharacter character = message.GetObject();
            CharactersRelation relation = GameRoot.Instance.CharactersRelationsManager.GetPlayerRelation(character);
            if (relation == CharactersRelation.Prey || relation == CharactersRelation.Threat)
            {
                // The fraction is taken before MaxHealth changes, so a character at half health
                // stays at half health.
                float healthRatio = character.CharacterModel.Health / character.CharacterModel.MaxHealth;
                // Health callbacks are held while MaxHealth and Health change together, and
                // released with the same count.
                character.CharacterModel.SuppressHealthChangeCallbacks.Signals(1);
                // Never below 1.
                character.CharacterModel.MaxHealth = Mathf.Max(1, character.CharacterModel.MaxHealth * data.healthRatio);
                character.CharacterModel.Health = character.CharacterModel.MaxHealth * healthRatio;
                character.CharacterModel.SuppressHealthChangeCallbacks.Release(1);

                // Truncated to an integer with a floor of 1: damage 5 at ratio 0.5 gives 2.
                character.CharacterModel.attackDamage = Mathf.Max(1, (int)(character.CharacterModel.attackDamage * data.attackDamageRatio));
            }
        }
    }

    #endregion
}
