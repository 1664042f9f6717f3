/*
 * Replaces characters that receive a replenish spell with another prefab after a short delay.
 * Start subscribes to the replenish-spell message, and each receiver that passes the predicate
 * gets an effect object that follows it plus a ChangeData entry holding its countdown. Update
 * ticks every entry down by frame time; at zero it spawns the replacement at the character's
 * position and orientation and destroys the character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChangeCharacterOnReplenishComponent : MonoBehaviour
{
    public CharacterPredicatesCollection targetPredicate;
    public GameObject changeIntoThisPrefab;
    public GameObject changeEffect;
    public float changeTime = 0.5f;

    private List<ChangeData> CharactersToChange { get; set; }

    private void Start ()
    {
        CharactersToChange = new List<ChangeData>();

        if (changeIntoThisPrefab == null)
        {
            // Throwing here happens before the listener is added, so a misconfigured component
            // never receives spell messages.
            throw new NullReferenceException("changeIntoThisPrefab");
        }

        Messenger.AddListener<SpellReceivedMessage<ICharacter>>(MessangerMessage.ReplenishSpellReceived, ReplenishSpellReceived);
    }

    private void ReplenishSpellReceived(SpellReceivedMessage<ICharacter> message)
    {
        var receiver = message.Target;
        // Receivers that fail the predicate are ignored. No check for an existing entry is made,
        // so a character hit twice before its change completes is queued twice.
        if (targetPredicate.Result(receiver))
        {
            var effect = Instantiate(changeEffect) as GameObject;
            var followTransformComponent = effect.AddComponent<FollowTransformComponent>();
            followTransformComponent.target = receiver.AgentRoot.transform;
            
            var data = new ChangeData(receiver, changeTime, followTransformComponent);
            CharactersToChange.Add(data);
        }
    }

    private void Update()
    {
        var deltaTime = Time.deltaTime;
        // Iterating backwards lets RemoveAt drop the current entry without shifting entries not
        // yet visited.
        for (int i = CharactersToChange.Count - 1; i >= 0; i--)
        {
            // Example: with changeTime 0.5 at 60 frames per second, the entry reaches zero after
            // about 30 frames.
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
                // The character's position and orientation are read above, before Destroy runs, so
                // the replacement appears where the character stood.
                CharactersToChange[i].Character.Destroy();
                CharactersToChange.RemoveAt(i);
            }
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
