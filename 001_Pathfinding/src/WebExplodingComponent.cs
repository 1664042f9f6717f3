/*
 * For each collider found by PhysicsUtils.OverlapSphereFix, the ICharacterComponent is searched
 * downward from that collider. Each character that passes the ignore check gets its own web prefab
 * instance, and WebComponent.Initialize moves that instance onto the character. Colliders are not
 * grouped by character, so a character reached through two colliders is webbed twice. The optional
 * spit explosion is spawned before the object destroys itself.
 */
using UnityEngine;

/// <summary>
/// One-shot effect that webs every character within radius on its layer mask, except the ignored
/// ones, as soon as it starts, then destroys itself.
/// </summary>
public class WebExplodingComponent : MonoBehaviour
{
	// Prefabs
	public GameObject webPrefab;
	public GameObject spitExplosionPrefab;

	// Predicates
	public CharacterPredicatesCollection ignoredCharacters;

	// Parameters
	public float radius = 2.0F;
	public LayerMask layerMask;

	// Methods
	private void Start ()
	{
		this.Explode ();
	}

	private void Explode ()
	{
		var explosionCenter = transform.position;
		
		var characterColliders = PhysicsUtils.OverlapSphereFix (explosionCenter, this.radius, this.layerMask);
		foreach (var characterCollider in characterColliders)
		{
			var characterComponent = ObjectUtils.FindComponentDown<ICharacterComponent>(characterCollider.transform);
			if (characterComponent != null && characterComponent.Character != null
				&& !this.ignoredCharacters.Result (characterComponent.Character)) {
				this.WebCharacter (characterComponent.Character);
			}
		}
		
		var currTransform = this.transform;
		if(this.spitExplosionPrefab != null) {
			Instantiate(this.spitExplosionPrefab, currTransform.position, currTransform.rotation);
		}
		
		ObjectUtils.Destroy(this.gameObject);
	}

	private void WebCharacter (ICharacter character)
	{
		// Without a web prefab the explosion still runs but webs nobody.
		if (character != null && this.webPrefab != null) {
			var currTransform = this.transform;

			var WebObject = Instantiate(this.webPrefab, currTransform.position, currTransform.rotation) as GameObject;
			var webComponent = ObjectUtils.SafeGetComponent<WebComponent>(WebObject);
			webComponent.Initialize(character);
		}
	}
}
