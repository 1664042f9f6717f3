/*
 * Makes this component the destroyable controller of every game object that
 * ObjectUtils.GetGameObjects returns for its transform; when its destroy handling runs, it also
 * destroys its own game object.
 */
using UnityEngine;


	public class DestroyWhenChildDestroyedComponent : BaseDestroyableMonoBehaviour 
	{
		
		//============================
		// Messages
		//============================

		void Awake()
		{
			var children = ObjectUtils.GetGameObjects(transform);
		
			foreach(var child in children)
			{
				DestroyableObjectComponent.AddToTarget(child, this);
			}
		}


		//============================
		// Overrides
		//============================
		
		protected override void OnDestroyInDestroyable()
		{
			base.OnDestroyInDestroyable();
			Destroy(gameObject);
		}
	}
