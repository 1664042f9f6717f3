using UnityEngine;
			
namespace Pathfinding {
	/** Defines the shape of the graph. Different colliders have different uses. */
	public enum ColliderType {
		/// <summary>
		/// Sphere is 0 and so the default; values follow declaration order.
		/// </summary>
		Sphere,		/** Uses a Sphere Collider. */
		Capsule,	/** Uses a Capsule Collider. */
		Ray,		/** Uses a Raycast or Linecast to check for collision. */
	}

	/** Determines the direction of a raycast/graph scan for a grid graph. */
	public enum RayDirection {
		/// <summary>
		/// Up is 0 and Both is 2. Both is a value of its own, not a flag combining Up and Down.
		/// </summary>
		Up,		/** A raycast will be made from the bottom to the top */
		Down,	/** A raycast will be made from the top to the bottom */
		Both,	/** Raycasts will be made in both directions */
	}

	/** Number of neighbours for a single grid node. */
	public enum NumNeighbours {
		/** 4 neighbours for a node */
		Four,
		
		/** 8 neighbours for a node */
		Eight,
	}
}
