/*
 * Combines CharacterPredicate entries with OR: the result is true as soon as any one predicate
 * passes.
 */
using System;

[Serializable]
public class CharacterPredicatesCollection
{
    public CharacterPredicate[] predicates;

    /// <summary>
    /// Returned for an empty array. predicates itself must not be null, because Length is read
    /// first.
    /// </summary>
    public bool resultTrueWhenNoPredicates = (true);

    public bool Result(ICharacter other)
    {
        if (predicates.Length == 0)
            return resultTrueWhenNoPredicates;

        foreach (var predicate in predicates)
        {
            if (predicate.Result(other))
                return true;
        }

        return false;
    }

    public bool Result(ICharacter current, ICharacter other)
    {
        if (predicates.Length == 0)
            return resultTrueWhenNoPredicates;

        foreach (var predicate in predicates)
        {
            if (predicate.Result(current, other))
                return true;
        }

        return false;
    }
}
