/*
 * After the action is taken, spawns random collectible prefabs at generationTransform at
 * generationFrequency per second, marks them as decaying and launches them. This continues until
 * fruitsCount reaches zero and the spell object is destroyed.
 */
using UnityEngine;

public class GenerateColectiblesSpellComponent : BaseSpellComponent 
{
	public GameObject[] colectiblePrefabs;
	public Transform generationTransform;
	public float generationFrequency = 1;
	public int fruitsCount = 5;
	public Vector3 initialRelativeVelocity = Vector3.up *10;
	public bool enableDecay = true;

	private Interval GenerationInterval{ get; set;}

	protected override void OnAwake ()
	{
		base.OnAwake ();
		if (this.generationTransform == null)
		{
			generationTransform = this.transform;
		}
		// The period is the inverse of the frequency: 2 per second gives 0.5 seconds between
		// spawns.
		GenerationInterval = new Interval (1 / generationFrequency);
	}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (IsActionTaken == false) 
		{
			return;
		}

		// One collectible is spawned for each count Interval.Update returns, so several may spawn
		// in one frame.
		int iterations = GenerationInterval.Update (dTime);
		while (iterations > 0) 
		{
			--iterations;

			--fruitsCount;
			var randomIndex = Random.Range (0, colectiblePrefabs.Length);
			var obj = Instantiate (colectiblePrefabs[randomIndex], generationTransform.position, generationTransform.rotation) as GameObject;
			CollectibleObjectComponent collectibleComponent = ObjectUtils.FindComponentDown<CollectibleObjectComponent>(obj.transform);

			if (enableDecay && collectibleComponent != null) {
				IDecayable decayableObject = collectibleComponent.CollectibleObject as IDecayable;
				decayableObject.IsDecaying = true;
			}

			Rigidbody rigidbodyComponent = ObjectUtils.FindComponentDown<Rigidbody>(obj.transform);
			if(rigidbodyComponent != null && !rigidbodyComponent.isKinematic)
			{
				// VelocityChange ignores mass, so every collectible leaves with the same speed
				// along its own local axes.
				rigidbodyComponent.AddRelativeForce(initialRelativeVelocity, ForceMode.VelocityChange);
			}

			if(fruitsCount <= 0)
			{
				ObjectUtils.Destroy (gameObject);
			}
		}
	}
}
