/*
 * Removes whatever enters this trigger or collides with it. A character found up the hierarchy has
 * its health set to 0 instead of being destroyed, and anything else goes through
 * DestroyFindDestroyableUp.
 */
using UnityEngine;


	public class GameBoundaryComponent : MonoBehaviour 
	{

		//============================
		// Messages
		//============================

		void OnTriggerEnter(Collider other)
		{
			DestroyAction(other.gameObject);
		}

		void OnCollisionEnter(Collision collisionInfo)
		{
			DestroyAction(collisionInfo.gameObject);
		}

		
		//============================
		// Helpers
		//============================

		void DestroyAction(GameObject other)
		{
			var c = other.transform.FindComponentUp<ICharacterComponent>();
			
			if (c != null && c.Character != null)
			{
				c.Character.CharacterModel.Health = 0;
				return;
			}

			other.DestroyFindDestroyableUp();
		}
	}
