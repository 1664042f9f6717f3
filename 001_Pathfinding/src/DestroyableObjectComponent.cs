using UnityEngine;


	/// <summary>
	/// Links a GameObject to its IDestroyable. Destroying the GameObject forwards to the
	/// IDestroyable unless it is already destroyed.
	/// </summary>
	public class DestroyableObjectComponent : MonoBehaviour 
	{
		
		//============================
		// API
		//============================

		public IDestroyable DestroyableObject { get; set; }

		/// <summary>
		/// Destroy and IsDestroyed need DestroyableObject to be set; otherwise they throw.
		/// </summary>
		public void Destroy()
		{
			DestroyableObject.Destroy();
		}

        public bool IsDestroyed
        {
            get
            {
                return DestroyableObject.IsDestroyed;
            }
        }
		

		//============================
		// Static
		//============================

		public static DestroyableObjectComponent AddToTarget(GameObject target, IDestroyable controller)
		{
			// Always adds a new component, even if the target already has one.
			var component = target.AddComponent<DestroyableObjectComponent>();
			component.DestroyableObject = controller;
			return component;
		}

		/// <summary>
		/// Returns the existing component or adds one. An added component has no DestroyableObject
		/// until one is assigned.
		/// </summary>
		public static DestroyableObjectComponent Retrive(GameObject parent)
		{
			var component = parent.GetComponent<DestroyableObjectComponent>();

			if (component == null)
				component = parent.AddComponent<DestroyableObjectComponent>();

			return component;
		}


		//============================
		// Messages
		//============================

		void OnDestroy()
		{
            // In editor, when domain is reloaded (not in play mode) OnDestroy method can be invoked 
            // before Awake (when exception has occured and awake did not completed by example)
            // therefore it's worth to check if Destroyable is not null
		
			if (DestroyableObject != null && IsDestroyed == false)
				DestroyableObject.Destroy();
		}
	}
