/*
 * Steers a rigidbody projectile toward a target. Each physics step, it applies the force needed to
 * move the velocity toward maxSpeed in the target's direction. Initialize must be called with a
 * non-null target before Start, otherwise Start throws. The projectile explodes when the target
 * becomes unavailable, or when an OnHit handler asks for it on a trigger or collision contact.
 */
using UnityEngine;
using System;

public class GuidedProjectileComponent : MonoBehaviour
{
    public class ProjectileOnHitEventArgs : EventArgs
    {
        public ProjectileOnHitEventArgs(GameObject other)
        {
            Other = other;
        }
        public bool DestroyProjectile { get; set; }
        public GameObject Other { get; protected set; }
    }

    public event EventHandler<ProjectileOnHitEventArgs> OnHit;

    public GameObject explosionPrefab;

    public float maxSpeed = 5.0f;

    public bool IsInitialized { get; protected set; }

    IVector3 Target { get; set; }

    Transform Transform { get; set; }

    void Awake()
    {
        Transform = this.transform;
    }

    void Start()
    {
        if(!IsInitialized)
        {
            throw new GameException("Initialize() was not invoke on this object.");
        }
    }

    public void Initialize(IVector3 target)
    {
        if(target == null)
        {
            throw new NullReferenceException("target");
        }
        Target = target;
        IsInitialized = true;
    }

    void FixedUpdate()
    {
        if (!Target.IsAvailable)
        {
            Explode();
            return;
        }

        var targetDir = (Target.Vector3 - Transform.position).normalized;
        var targetVelocity = targetDir * maxSpeed;
        var force = PhysicsUtils.CalculateForce(rigidbody.mass, rigidbody.velocity, targetVelocity, Time.fixedDeltaTime);
        
        rigidbody.AddForce(force);

        Transform.TransformDirection(targetDir);
    }

    void OnTriggerEnter(Collider other)
    {
        SomethingHit(other.gameObject);
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        SomethingHit(collisionInfo.gameObject);
    }

    /// <summary>
    /// DestroyProjectile starts as false, so a hit destroys the projectile only if a subscriber
    /// sets it to true; with no subscribers, contacts are ignored.
    /// </summary>
    void SomethingHit(GameObject something)
    {
        ProjectileOnHitEventArgs args = new ProjectileOnHitEventArgs(something);
        if(OnHit != null)
            OnHit(this, args);

        if (args.DestroyProjectile)
            Explode();
    }
    
    /// <summary>
    /// OnHit is cleared before destruction so that later contacts in the same frame do not notify
    /// subscribers again.
    /// </summary>
    void Explode()
    {
        if(explosionPrefab != null)
            Instantiate(explosionPrefab, Transform.position, Transform.rotation);

        OnHit = null;
        ObjectUtils.Destroy(this.gameObject);
    }
}
