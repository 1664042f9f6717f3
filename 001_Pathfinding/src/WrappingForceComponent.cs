/*
 * A visual wrap that follows a collectible's body and fades out when released. SetCollectible must
 * run before Start: it picks where the body centre comes from and scales the wrap to the body's
 * bounds. Each LateUpdate moves the wrap to that centre, switching to releasing once the centre is
 * unavailable. Update then waits for the fade-in to finish, plays the fade-out, and destroys the
 * object when the fade-out completes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WrappingForceComponent : MonoBehaviour {
	public AnimationClip fadeIn;
	public AnimationClip fadeOut;
	private ICollectibleObject Collectible { get; set; }

	private IVector3 WrappedBodyCenter { get; set; }
	private Transform Transform { get; set; }

	private AnimationState fadeInAnim;
	private AnimationState fadeOutAnim;

	private bool releasing;

	private void Awake()
	{
		if (animation == null)
		{
			throw new MissingComponentException("Animation");
		}

		if (fadeIn == null)
		{
			throw new NullReferenceException("fadeIn");
		}

		if (fadeOut == null)
		{
			throw new NullReferenceException("fadeOut");
		}
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, fadeIn);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, fadeOut);

		fadeInAnim = animation[fadeIn.name];
		fadeOutAnim = animation[fadeOut.name];
		fadeInAnim.enabled = true;
		// ClampForever keeps normalizedTime growing past 1 while holding the last frame, which the
		// checks in Update rely on.
		fadeInAnim.wrapMode = WrapMode.ClampForever;
		fadeInAnim.weight = 1f;

		// The fade-out stays disabled until the fade-in has finished during release.
		fadeOutAnim.enabled = false;
		fadeOutAnim.wrapMode = WrapMode.ClampForever;
		fadeOutAnim.weight = 1f;
	}

	private void Start()
	{
		Transform = gameObject.transform;
		if (WrappedBodyCenter == null)
		{
			throw new NullReferenceException("WrappedBodyCenter");
		}
	}

	private void Update()
	{
		// The destroy check runs before the switch, so the fade-out gets at least one frame after
		// being enabled.
		if (releasing && fadeOutAnim.normalizedTime >= 1.0f)
		{
			ObjectUtils.Destroy(this.gameObject);
		}
		if (releasing && fadeInAnim.enabled && fadeInAnim.normalizedTime >= 1.0f && fadeInAnim.enabled)
		{
			fadeInAnim.enabled = false;
			fadeOutAnim.enabled = true;
		}
	}

	private void LateUpdate()
	{
		// Does nothing when the game is paused
		if (Time.deltaTime == 0.0f)
		{
			return;
		}

		if (WrappedBodyCenter.IsAvailable)
		{
			// Runs after all Update calls, so the wrap uses the body's position for this frame.
			Transform.position = WrappedBodyCenter.Vector3;
		}
		else
		{
			releasing = true;
		}
	}

	public void SetCollectible(ICollectibleObject collectibleObject)
	{
		if (collectibleObject == null)
		{
			throw new ArgumentNullException("collectibleObject");
		}

		Collectible = collectibleObject;
		if (Collectible.Rigidbody.collider)
		{
			// A collider gives the centre when present; otherwise the rigidbody does.
			WrappedBodyCenter = new Vector3Collider(Collectible.Rigidbody.collider);
		}
		else
		{
			WrappedBodyCenter = new Vector3Rigidbody(Collectible.Rigidbody);
		}

		// calculates data for scaling
		Bounds bounds;
		bool boundsCalculated = ObjectUtils.CalculateBounds(Collectible.Rigidbody.transform, out bounds);
		if (boundsCalculated)
		{
			// The scale is 0.8 of the bounds diagonal: bounds sized (1, 2, 2) have a diagonal of
			// 3, giving a uniform scale of 2.4.
			float maxSize = bounds.size.magnitude * 0.8f;

			gameObject.transform.localScale = Vector3.one * maxSize;
		}
	}

	public void ReleaseAndDestroy()
	{
		releasing = true;
	}

	private void OnDestroy()
	{
		//Destroy all materials
		List<Renderer> childRenderers = ObjectUtils.FindComponentsDown<Renderer>(this.gameObject.transform);
		foreach(Renderer renderer in childRenderers)
		{
			// Reading renderer.material gives this renderer its own material instance, so each one
			// is destroyed here along with the object.
			Destroy(renderer.material);
		}
	}
}
