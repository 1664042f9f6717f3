/*
 * Pulls rigidbodies that enter a trigger toward this object's position with a fixed acceleration
 * on each physics step. Trigger enter and exit events from the assigned TriggerEventsComponent add
 * and remove entries in a collider-to-rigidbody map. Entries can be limited to characters that
 * match a predicate set. FixedUpdate then pushes each tracked body and drops bodies that have been
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class GravitationPointComponent : MonoBehaviour {
	#region Properties

	private Transform Transform { get; set; }
	private Dictionary<Collider, Rigidbody> Bodies { get; set; }

	#endregion

	#region Fields
	public TriggerEventsComponent trigger;
	public bool specifiedCharactersOnly;
	public CharacterPredicatesCollection targets;
	public float acceleration = 9.81f;
	#endregion

	private void Awake() {
		Transform = transform;
		Bodies = new Dictionary<Collider, Rigidbody>();

		if (trigger == null) {
			throw new System.NullReferenceException("trigger");
		}

		trigger.TriggerEnter += Trigger_TriggerEnter;
		trigger.TriggerExit += Trigger_TriggerExit;
	}

	private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs args) {
		if (IsColliderInfluenced(args.Other)) {
			// Dictionary.Add throws if the same collider enters again before it exits. A collider
			// without a rigidbody is stored with a null value and is removed on the next physics
			// step.
			Bodies.Add(args.Other, args.Other.rigidbody);
		}
	}

	private void Trigger_TriggerExit(object sender, TriggerExitEventArgs args) {
		Bodies.Remove(args.Other);
	}

	private bool IsColliderInfluenced(Collider collider) {
		if (specifiedCharactersOnly) {
			// The search goes downward from the collider to find the character root. A missing or
			// destroyed character is never influenced.
			var characterRoot = ObjectUtils.FindComponentDown<BaseCharacterComponent>(collider.transform);

			if (characterRoot != null && characterRoot.Character != null && !characterRoot.Character.IsDestroyed) {
				return targets.Result(characterRoot.Character);
			}
			return false;
		}
		return true;
	}

	private void FixedUpdate() {
		// The values are copied to an array first, so entries can be removed from the dictionary
		// inside the loop without breaking its enumeration.
		var rigidbodies = new Rigidbody[Bodies.Count];
		Bodies.Values.CopyTo(rigidbodies, 0);
		for (int i = rigidbodies.Length - 1; i >= 0; i--) {
			var body = rigidbodies[i];

			if (body == null) {
				// A destroyed body compares equal to null through Unity's operator. The matching
				// key is then found by reference and removed.
				Collider colliderKey = null;
				foreach (var kvp in Bodies) {
					if (object.Equals(kvp.Value, body)) {
						colliderKey = kvp.Key;
						break;
					}
				}
				Bodies.Remove(colliderKey);
				continue;
			}

			// The direction is normalized, so the pull has the same strength at any distance. A
			// body sitting exactly on the point gets no pull.
			Vector3 gravitation = (Transform.position - body.position).normalized * acceleration;
			if (body.useGravity) {
				// Subtracting world gravity cancels it. With gravity (0, -9.81, 0) and the point
				// straight above, the result is (0, 9.81, 0) - (0, -9.81, 0) = (0, 19.62, 0).
				gravitation -= Physics.gravity;
			}
			body.AddForce(gravitation, ForceMode.Acceleration);
		}
	}
}
