using UnityEngine;

/// <summary>
/// Contains data about character arrival to island.
/// </summary>
public class CharacterArrivalData : ICharacterArrivalData
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="characterType">The type of the characters</param>
    /// <param name="isPest">Indicator of whether the character is a pest</param>
    /// <param name="isPredator">Indicator of whether the character is a predator</param>
    /// <param name="minArrivalSmell">The minimal smell at which the characters approach.</param>
    /// <param name="maxArrivalSmell">The maximum smell at which the characters approach.</param>
    public CharacterArrivalData( CharacterType characterType, bool isPest, bool isPredator, float minArrivalSmell, float maxArrivalSmell )
    {
        // Values are stored as given; nothing here checks that min is no greater than max.
        CharacterType = characterType;
        IsPest = isPest;
        IsPredator = isPredator;
        MinArrivalSmell = minArrivalSmell;
        MaxArrivalSmell = maxArrivalSmell;
    }

    /// <summary>
    /// Whether the characters could be described as pests (as in: tomato plants, potatoes, wheat, aphids, etc.)
    /// </summary>
    public bool IsPest
    {
        get;
        protected set;
    }

    /// <summary>
    /// Whether the characters could be described as predators (as in: birds, lizards, wolves, etc.)
    /// </summary>
    public bool IsPredator
    {
        get;
        protected set;
    }

    /// <summary>
    /// The type of the characters
    /// </summary>
    public CharacterType CharacterType
    {
        get;
        protected set;
    }

    /// <summary>
    /// The minimum smell at which the characters arrive (used for fruit/animal smell that is actually a sphere, so the minimum is actually the minimal possible smell and the maximum is the maximal possible one)
    /// </summary>
    public float MinArrivalSmell
    {
        // Divided by the island's maximum smell to place the start of the bar in the island info
        // window.
        get;
        protected set;
    }

    /// <summary>
    /// The maximum smell at which the characters arrive
    /// </summary>
    public float MaxArrivalSmell
    {
        get;
        protected set;
    }
}
