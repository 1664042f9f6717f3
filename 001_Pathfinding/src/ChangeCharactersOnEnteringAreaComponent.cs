/*
 * Changes characters that enter a trigger area into another prefab after a delay. Start requires
 * the prefab and a TriggerEventsComponent and subscribes to its enter event. Each entering
 * collider is traced up to its character, checked against the predicate and queued with an effect
 * that follows it. Update counts the entries down; at zero it spawns the prefab at the character's
 * pose, sets the character's health to zero if killBeforeChange is set, and destroys the
 * character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChangeCharactersOnEnteringAreaComponent : MonoBehaviour
{
    public CharacterPredicatesCollection targetPredicate;
    public GameObject changeIntoThisPrefab;
    public TriggerEventsComponent trigger;
    public GameObject changeEffect;
    public bool killBeforeChange = true;
    public float changeTime = 0.5f;

    private List<ChangeData> CharactersToChange { get; set; }

    private void Start ()
    {
        CharactersToChange = new List<ChangeData>();

        if (changeIntoThisPrefab == null)
        {
            throw new NullReferenceException("changeIntoThisPrefab");
        }
        if (trigger == null)
        {
            throw new NullReferenceException("trigger");
        }
        // Only enter events are handled. Leaving the area does not cancel a pending change.
        trigger.TriggerEnter += Trigger_TriggerEnter;
    }

    private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs args)
    {
        // The entering collider may sit on a child object, so the search walks up the hierarchy to
        // the character component. Colliders without one are ignored.
        var comp = args.Other.transform.FindComponentUp<ICharacterComponent>();
        if (comp != null && comp.Character != null)
        {
            if (targetPredicate.Result(comp.Character))
            {
                // No check for an existing entry is made, so a character with several colliders,
                // or one that re-enters, can be queued more than once.
                AddCharacterToChange(comp.Character);
            }
        }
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
                // Health is zeroed before Destroy, so the character's model holds zero health at
                // the moment it is destroyed. With killBeforeChange off, only Destroy runs.
                if (killBeforeChange)
                {
                    character.CharacterModel.Health = 0f;
                }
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
