/*
 * Turns the characters that are within range when this object starts into another prefab after a
 * delay, then removes itself. Start collects the matching characters once, and
 * AddCharacterToChange gives each one an effect that follows it and a countdown entry. Update
 * counts the entries down, swaps each character for the prefab at its pose, and destroys this game
 * object once no entries remain. Characters that come into range later are never picked up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChangeCharactersInRangeComponent : MonoBehaviour
{
    public CharacterPredicatesCollection targetPredicate;
    public GameObject changeIntoThisPrefab;
    public GameObject changeEffect;
    public float range = 3f;
    public float changeTime = 0.5f;

    private List<ChangeData> CharactersToChange { get; set; }

    private void Start ()
    {
        CharactersToChange = new List<ChangeData>();

        if (changeIntoThisPrefab == null)
        {
            throw new NullReferenceException("changeIntoThisPrefab");
        }

        var charactersInRange = GetCharactersInrange();
        foreach (var character in charactersInRange)
        {
            // Each character in range is queued once, because the list comes from a single query.
            AddCharacterToChange(character);
        }
    }

    private List<ICharacter> GetCharactersInrange()
    {
        var center = transform.position;
        // Comparing squared distances avoids a square root. Example: with range 3, a character at
        // offset (2, 0, 2) has a squared distance of 8, which is within 9, so it is included.
        var sqrRange = range * range;
        // Destroyed and disabled characters are filtered out here, together with those failing the
        // predicate.
        return GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => !x.IsDestroyed && x.Enabled && targetPredicate.Result(x) && (x.Position - center).sqrMagnitude <= sqrRange);
    }

    private void AddCharacterToChange(ICharacter character)
    {
        var status = character.AgentAI as IStatusAI;
        var effect = Instantiate(changeEffect) as GameObject;
        var followTransformComponent = effect.AddComponent<FollowTransformComponent>();
        followTransformComponent.target = character.AgentRoot.transform;

        var data = new ChangeData(character, changeTime, followTransformComponent);
        CharactersToChange.Add(data);
    }

    private void Update()
    {
        var deltaTime = Time.deltaTime;
        // A backward loop keeps indexes valid while entries are removed.
        for (int i = CharactersToChange.Count - 1; i >= 0; i--)
        {
            CharactersToChange[i].TimeLeft -= deltaTime;
            // if game object was provocated and removed by other conditions
            if (CharactersToChange[i].Character.IsDestroyed)
            {
                CharactersToChange.RemoveAt(i);
            }
            else if (CharactersToChange[i].TimeLeft <= 0)
            {
                var character = CharactersToChange[i].Character;
                var changeEffect = Instantiate(changeIntoThisPrefab, character.Position, character.Orientation) as GameObject;
                CharactersToChange[i].FollowTransformComponent.SetTarget(character.AgentRoot.transform);
                CharactersToChange[i].Character.Destroy();
                CharactersToChange.RemoveAt(i);
            }
        }

        // If nothing matched at Start, the list is already empty on the first Update and the
        // object destroys itself on that frame. The effects were instantiated as separate objects
        // and are not destroyed with it.
        if (CharactersToChange.Count == 0)
        {
            gameObject.Destroy();
        }
    }

    public class ChangeData
    {
        public ChangeData(ICharacter character, float timeLeft, FollowTransformComponent followTransformComponent)
        {
            Character = character;
            TimeLeft = timeLeft;
            FollowTransformComponent = followTransformComponent;
        }

        public ICharacter Character { get; set; }
        public float TimeLeft { get; set; }
        public FollowTransformComponent FollowTransformComponent { get; set; }
    }
}
