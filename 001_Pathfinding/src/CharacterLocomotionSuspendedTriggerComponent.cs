/*
 * Suspends automatic locomotion of characters while one of their colliders is inside a trigger
 * area. An entering collider whose character has a movement AI gets an access to that AI's
 * LocomotionSuspended semaphore, stored in a dictionary keyed by collider. The dictionary's change
 * event signals an access when it is added and releases it when it is removed, so adding and
 * removing entries is what toggles suspension. Exit removes the collider's entry, and OnDestroy
 * clears the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serves to dissable charactr auto pathfinding while inside of an area trigger (signaling the semaphore).
/// </summary>
public class CharacterLocomotionSuspendedTriggerComponent : MonoBehaviour {

    public TriggerEventsComponent triggerEventsComponent;

    /// <summary>
    /// Entries are keyed by collider rather than by character, so a character with two colliders
    /// inside the area holds two accesses.
    /// </summary>
    private ConsciousDictionary<Collider, SemaphoreAccess> charactersLocoSemaphoreAccesses = new ConsciousDictionary<Collider, SemaphoreAccess>();
    
    /// <summary>
    /// This counts colliders that hold an access, not distinct characters.
    /// </summary>
    public int CharactersLocomotionSuspendedCount {
        get
        {
            return this.charactersLocoSemaphoreAccesses.Count;
        }
    }

    private void Awake() {
        if (this.triggerEventsComponent == null)
        {
            throw new System.NullReferenceException("triggerEventsComponent");
        }

        this.triggerEventsComponent.TriggerEnter += this.TriggerEvents_TriggerEntered;
        this.triggerEventsComponent.TriggerExit += this.TriggerEvents_TriggerExit;
        // The change handler has to be attached before any entry is added; otherwise an added
        // access would never be signalled.
        this.charactersLocoSemaphoreAccesses.DictionaryChanged += this.CharactersLocoSemaphoreAccessesDictionary_Changed;
    }

    private void CharactersLocoSemaphoreAccessesDictionary_Changed(object sender, DictionaryChangedEventArgs<Collider, SemaphoreAccess> args)
    {
        if (args.DictionaryChangeType == DictionaryChangeType.Added)
        {
            args.Item.Signal();
        }

        if (args.DictionaryChangeType == DictionaryChangeType.Removed)
        {
            args.Item.Release();
        }
    }

    private void TriggerEvents_TriggerEntered(object sender, TriggerEnterEventArgs args) {
        var comp = args.Other.transform.FindComponentUp<ICharacterComponent>();
        if (comp != null && comp.Character != null) {
            var character = comp.Character;
            var movementAI = character.AgentAI as IMovementAI;
            if(movementAI == null) {
                return;
            }
            // Repeated enter events for the same collider are ignored, so its access is signalled
            // only once.
            if (!this.charactersLocoSemaphoreAccesses.ContainsKey(args.Other)) {
                this.charactersLocoSemaphoreAccesses.Add(args.Other, movementAI.LocomotionSuspended.GetSemaphoreAccess());
            }
        }
    }

    private void TriggerEvents_TriggerExit(object sender, TriggerExitEventArgs args) {
        // Colliders that never received an access, such as those whose character lacks a movement
        // AI, are absent here and skipped.
        if (this.charactersLocoSemaphoreAccesses.ContainsKey(args.Other)) {
            this.charactersLocoSemaphoreAccesses.Remove(args.Other);
        }
    }

    private void OnDestroy() {
        this.charactersLocoSemaphoreAccesses.Clear();
    }
}
