/*
 * While any collider stays inside triggerCollider, which defaults to this object's collider, a
 * live gem found on it through CollectibleObjectComponent is handled: its value is added to the
 * gem storage and the gem is exploded. Awake reuses the TriggerEventsComponent on the collider's
 * object or adds one, then subscribes to TriggerStay.
 */
using UnityEngine;


	public class GemsConsumerComponent : MonoBehaviour 
	{
		
		public Collider triggerCollider;
		
		
		//============================
		// Messages
		//============================

		void Awake()
		{
			if (triggerCollider == null)
				triggerCollider = collider;
			
			var tec = triggerCollider.gameObject.GetComponent<TriggerEventsComponent>();
			
			if (tec == null)
				tec = triggerCollider.gameObject.AddComponent<TriggerEventsComponent>();

			tec.TriggerStay += TriggerCollider_TriggerStay;
		}


		//============================
		// Handlers
		//============================
		
		void TriggerCollider_TriggerStay (object sender, TriggerStayEventArgs args)
		{
			var other = args.Other.gameObject;
			
			var cc = other.GetComponent<CollectibleObjectComponent>();
			
			if (cc != null)
			{
				var gem = cc.CollectibleObject as IGem;
				
				// Destroyed gems are skipped, so their value is not added.
				if (gem != null && gem.IsDestroyed == false)
				{
					GameRoot.Instance.ResourcesManager.GemsStorageManager.Add(gem.Value);
					gem.Explode();
				}
			}
		}
	}
