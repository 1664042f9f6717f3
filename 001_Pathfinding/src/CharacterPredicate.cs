/*
 * Tests whether a character meets a set of optional criteria. A null or empty array means no
 * constraint on that criterion, and every non-empty array must contain the character's matching
 * value.
 */
using System;

[Serializable]
public class CharacterPredicate
{
    public AIType[] aiTypes;
    public CharacterType[] characterTypes;
    public CharactersRelation[] relationsToPlayer;
    public CharactersRelation[] relationsToCharacter;

    public bool Result(ICharacter other)
    {
        if (other == null)
            throw new ArgumentNullException("other");

        // Starts true and ANDs in each active criterion. For example, with only characterTypes
        // set, the AI type and both relations are never read.
        bool result = true;

        if (aiTypes != null && aiTypes.Length > 0)
            result &= aiTypes.Contains(other.AgentAI.AIType);

        if (characterTypes != null && characterTypes.Length > 0)
            result &= characterTypes.Contains(other.CharacterType);

        if (relationsToPlayer != null && relationsToPlayer.Length > 0)
        {
            // Reached only when relationsToPlayer has entries, so GameRoot.Instance must be
            // available in that case.
            var otherCharRelationToPlayer = GameRoot.Instance.CharactersRelationsManager.GetPlayerRelation(other);
            result &= relationsToPlayer.Contains(otherCharRelationToPlayer);
        }
        return result;
    }

    public bool Result(ICharacter current, ICharacter other)
    {
        if (current == null)
            throw new ArgumentNullException("current");

        bool result = true;
        // A null other throws inside Result(other), before any relation lookup.
        result &= Result(other);

        if (relationsToCharacter != null && relationsToCharacter.Length > 0)
        {
            var currentCharRelationWithOther = GameRoot.Instance.CharactersRelationsManager.GetRelation(current, other);
            result &= relationsToCharacter.Contains(currentCharRelationWithOther);
        }
        return result;
    }
}
