/*
 * A projectile whose collider forwards both collision and trigger enters. The first hit that is
 * not in IgnoredColliders disables the collider's object, stops the tail particles and spawns
 * onHitPrefab at the tail's position. Update turns the collider to face its velocity. It destroys
 * the whole object once the tail has no live particles or maxLifetime has run out.
 */
using System;
using UnityEngine;

public class FallingMeteorComponent : MonoBehaviour {
	public Collider meteorCollider;
	public Transform meteorModel;
	public ParticleSystem meteorTail;

	public float maxLifetime = 10f;

	public GameObject onHitPrefab;

	private GameObject OnHitObject { get; set; }
	private CollisionEventsComponent CollisionEvents { get; set; }
	private TriggerEventsComponent TriggerEvents { get; set; }

	public Collider[] IgnoredColliders { get; set; }

	void Awake() {
		if(this.meteorCollider == null)
			throw new NullReferenceException("meteorCollider");
		if(this.meteorModel == null)
			throw new NullReferenceException("meteorModel");
		if(this.meteorTail == null)
			throw new NullReferenceException("meteorTail");

		// AddOrRetriveComponent reuses an existing event forwarder on the collider object instead
		// of adding a duplicate.
		this.CollisionEvents = this.meteorCollider.gameObject.AddOrRetriveComponent<CollisionEventsComponent>();
		this.CollisionEvents.CollisionEnter += this.Meteor_CollisionEnter;
		this.TriggerEvents = this.meteorCollider.gameObject.AddOrRetriveComponent<TriggerEventsComponent>();
		this.TriggerEvents.TriggerEnter += this.Meteor_TriggerEnter;
	}

	void Meteor_CollisionEnter(object sender, CollisionEnterEventArgs args) {
		// Ignored colliders produce no impact at all.
		if(this.IgnoredColliders != null && this.IgnoredColliders.Contains(args.CollisionInfo.Collider))
			return;

		// Deactivating the collider's object prevents further enter events, so a normal hit spawns
		// one impact effect.
		this.meteorCollider.gameObject.SetActive(false);
		this.meteorTail.Stop(true);

		OnHitObject = Instantiate(this.onHitPrefab, this.meteorTail.transform.position, Quaternion.identity) as GameObject;
	}

	void Meteor_TriggerEnter(object sender, TriggerEnterEventArgs args) {
		if(this.IgnoredColliders != null && this.IgnoredColliders.Contains(args.Other))
			return;

		this.meteorCollider.gameObject.SetActive(false);
		this.meteorTail.Stop(true);

		OnHitObject = Instantiate(this.onHitPrefab, this.meteorTail.transform.position, Quaternion.identity) as GameObject;
	}

	// Update is called once per frame
	void Update () {
		this.maxLifetime -= Time.deltaTime;

		if(this.meteorCollider != null) {
			// LookRotation needs a non-zero direction, so the rotation is left unchanged while the
			// body is at rest.
			Rigidbody rigidbody = this.meteorCollider.rigidbody;
			if(rigidbody.velocity != Vector3.zero)
				this.meteorCollider.transform.rotation = Quaternion.LookRotation(rigidbody.velocity.normalized);
		}

		// After Stop(true) the tail emits nothing new, so IsAlive turns false once the remaining
		// particles fade. maxLifetime destroys the meteor even if it never hits anything.
		if((this.meteorTail != null && !this.meteorTail.IsAlive())
		|| maxLifetime <= 0f)
			Destroy(this.gameObject);
	}

	void OnDestroy() {
		this.CollisionEvents.CollisionEnter -= this.Meteor_CollisionEnter;
	}
}
