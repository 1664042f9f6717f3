/*
 * Fades the alpha of colorPropertyName on each of the renderer's shared materials by evaluating
 * fadeCurve at the elapsed time. Once the time reaches the curve's last key, it spawns
 * prefabOnComplete if one is set and destroys itself. The default curve goes from 1 to 0 over 3
 * seconds.
 */
using UnityEngine;


	public class FadeAndDestroyObjectComponent : MonoBehaviour 
	{
		
		public Renderer observedRenderer;

		public GameObject prefabOnComplete;
		
		public AnimationCurve fadeCurve = AnimationCurve.Linear(0.0f, 1.0f, 3.0f, 0.0f);

		public string colorPropertyName = "_Color";
		
		
		//============================
		// Attributes
		//============================

		float CurrentTime {get; set;}
		
		
		//============================
		// Messages
		//============================
		
		void Awake()
		{
			if (observedRenderer == null)
				observedRenderer = renderer;
		}

		void Start()
		{
			CurrentTime = 0.0f;
		}

		void Update()
		{
			// With no renderer the timer never advances, so the object is never destroyed.
			if (observedRenderer != null)
			{
				var deltaTime = Time.deltaTime;

				CurrentTime += deltaTime;

				var val = fadeCurve.Evaluate(CurrentTime);

				foreach(var m in observedRenderer.sharedMaterials)
				{
					if (m.HasProperty(colorPropertyName))
					{
						var c = m.GetColor(colorPropertyName);
						c.a = val;
						m.SetColor(colorPropertyName, c);
					}
				}

				if (CurrentTime >= fadeCurve.keys.Last().time)
				{
					if (prefabOnComplete != null)
						Instantiate(prefabOnComplete, transform.position, transform.rotation);

					ObjectUtils.Destroy(gameObject);
				}
			}
		}
	}
