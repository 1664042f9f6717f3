/*
 * Makes matching characters inside a trigger remember this object's position as a threat for a
 * randomized time. While a character stays in the trigger, its memory unit's lifetime is reset on
 * each callback, so the fear lasts until about that duration after it leaves. Update forgets
 * entries whose lifetime has run out, so a later visit adds a fresh memory.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnFearAreaComponent : MonoBehaviour
{
    public TriggerEventsComponent trigger;
    public CharacterPredicatesCollection target;
    public float fearDuration = 3f;
    public float fearDurationDeviation = 0.1f;

    private Dictionary<ICharacter, MemoryUnitAboutPosition> influencedCharacters = new Dictionary<ICharacter, MemoryUnitAboutPosition>();

    private IVector3 SpawnFearPosition
    {
        get;
        set;
    }

    void Awake()
    {
        SpawnFearPosition = new Vector3Transform(transform);

        trigger.TriggerStay += Trigger_TriggerStay;
    }

    private void Trigger_TriggerStay(object sender, TriggerStayEventArgs args)
    {
        // The character component is searched upward from the collider's transform, and destroyed
        // characters are ignored.
        ICharacterComponent character = ObjectUtils.FindComponentUp<ICharacterComponent>(args.Other.transform);
        if (character != null && character.Character != null && !character.Character.IsDestroyed)
        {
            ICharacter otherCharacter = character.Character;

            if (!target.Result(otherCharacter))
            {
                return;
            }

            MemoryUnitAboutPosition memUnit;
            if (influencedCharacters.TryGetValue(otherCharacter, out memUnit))
            {  
                memUnit.ResetLiftime();
            }
            else
            {
                
                var memory = (otherCharacter.AgentAI as ISensesAI).ThreatsMemory;
                memUnit = memory.AddPosition(SpawnFearPosition);
                // Each character gets its own duration, fearDuration varied by
                // fearDurationDeviation, for example around 3 seconds with the defaults.
                memUnit.BaseLifetime = MathUtils.RandomDeviation(fearDuration, fearDurationDeviation);
                memUnit.ResetLiftime();
                influencedCharacters.Add(otherCharacter, memUnit);
            }
        }
    }

    void Update()
    {
        if (influencedCharacters.Count == 0)
        {
            return;
        }

        // A counting pass first avoids allocating when nothing has expired. Removal then goes
        // through a separate key list because a Dictionary cannot be changed while it is
        // enumerated.
        int removalCount = 0;
        foreach (var otherChar in influencedCharacters.Values)
        {
            if (otherChar.Lifetime <= 0)
            {
                removalCount++;
            }
        }

        if (removalCount > 0)
        {
            List<ICharacter> removeList = new List<ICharacter>(removalCount);

            foreach (var otherChar in influencedCharacters)
            {
                if (otherChar.Value.Lifetime <= 0)
                {
                    removeList.Add(otherChar.Key);
                }
            }

            foreach (var otherChar in removeList)
            {
                influencedCharacters.Remove(otherChar);
            }
        }
    }
}
