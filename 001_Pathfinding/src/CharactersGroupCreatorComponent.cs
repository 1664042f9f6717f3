/*
 * Groups nearby characters once when the object wakes, then removes the object. Awake gathers
 * distinct, live characters on the target layer within range that pass the predicate. When that
 * option is on, it skips characters whose behavior is not interruptable by the player. If at least
 * two characters remain, they are ordered by squared distance and all assigned one new
 * CharactersGroup. The object destroys itself after 100 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharactersGroupCreatorComponent : MonoBehaviour {

    public float range;

    public LayerMask targetLayer;

    public CharacterPredicatesCollection targets;

    public bool interruptableByPlayerOnly = true;

    private void Awake() {
        var position = transform.position;
        var alreadyAdded = new List<ICharacter>();
        var results = PhysicsUtils.OverlapSphereFix(position, range, targetLayer.value);
        for (var i = 0; i < results.Length; i++) {
            // The hit collider may belong to a child object, so the search walks up to the
            // character. A character with several colliders is added only once, through
            // alreadyAdded.
            var comp = results[i].transform.FindComponentUp<ICharacterComponent>();
            if (comp != null && comp.Character != null && !comp.Character.IsDestroyed) {
                var character = comp.Character;
                // Characters with no behavior are never skipped by this check.
                if (interruptableByPlayerOnly && character.AgentAI.Behavior != null && !character.AgentAI.Behavior.InterruptableByPlayer) {
                    continue;
                }
                if(!alreadyAdded.Contains(character) &&  targets.Result(character)) {
                    alreadyAdded.Add(character);
                }
            }
        }
        // With zero or one match, no group is created.
        if (alreadyAdded.Count > 1) {
            var queue = new SortedListWithDuplicates<float, ICharacter>();
            foreach (var item in alreadyAdded) {
                queue.Add(new KeyValuePair<float, ICharacter>((item.Position - position).sqrMagnitude, item));
            }

            var group = new CharactersGroup();
            // Members are assigned nearest first. Example: squared distances of 4, 1 and 9 are
            // visited in the order 1, 4, 9.
            foreach (var character in queue.Values) {
                character.Group.CharactersGroup = group;
            }
        }                
        Destroy(gameObject, 100f);
    }
}
