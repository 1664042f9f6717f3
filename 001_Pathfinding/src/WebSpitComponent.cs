/*
 * Drives a spit projectile. On initialization it is launched with a velocity computed from its
 * position, the target's position and timeToHit. When it touches something it explodes: it leaves
 * a web on a character it hit, spawns an optional explosion effect, and destroys itself. Contact
 * with its owner, with unavailable targets or with ignored characters is passed through. Any other
 * contact, including objects that are not targets, explodes without a web.
 */
using System;
using UnityEngine;

public class WebSpitComponent : AttackObjectComponent
{
    public GameObject webPrefab;

    public GameObject spitExplosionPrefab;

    public CharacterPredicatesCollection ignoredCharacters;

    public float timeToHit = 0.5f;

    protected override void OnInitialize(ICharacter owner, IAttackTarget attackTarget, int damage)
    {
        base.OnInitialize(owner, attackTarget, damage);

        Vector3 realHitPosition = attackTarget.Position.Vector3;
        Vector3 hitDirection = realHitPosition - transform.position;
        Vector3 initialVelocity = PhysicsUtils.ThrowVelocity(transform.position, realHitPosition, timeToHit);

        ICharacter hitCharacter = attackTarget.Object as ICharacter;

        if (hitCharacter != null)
        {
            Rigidbody hitCharacterRigidbody = hitCharacter.AgentRoot.rigidbody;

            initialVelocity += hitCharacterRigidbody.velocity;
        }

        // VelocityChange applies the vector as an instant change of speed, ignoring mass. A
        // character target's own velocity is added above; other targets get the plain throw.
        rigidbody.AddForce(initialVelocity, ForceMode.VelocityChange);
    }

    private void Update()
    {
        if (Time.deltaTime == 0)
        {
            return;
        }
     
        Vector3 speedInLocalSpace = Transform.TransformDirection(rigidbody.velocity);
    }

    private void OnTriggerEnter(Collider other)
    {
        SomethingHit(other.gameObject);
    }

    private void OnCollisionEnter(Collision collisionInfo)
    {
        SomethingHit(collisionInfo.gameObject);
    }

    private void SomethingHit(GameObject something)
    {
        // The lookup starts at the hit object's transform. A null result means the object is not a
        // target and leads to an explosion without a web.
        IAttackTargetComponent attackTargetComponent = ObjectUtils.FindComponentUp<IAttackTargetComponent>(something.transform);

        // Contact with the owner's own target is ignored, so the spit does not burst on the
        // character that threw it.
        if(attackTargetComponent != null && attackTargetComponent.AttackTarget.Object == Owner)
        {
            return;
        }

        if (attackTargetComponent != null)
        {
            if(!attackTargetComponent.AttackTarget.IsAvailable)
            {
                return; // target not available, exit.
            }

            ICharacter hitCharacter = attackTargetComponent.AttackTarget.Object as ICharacter;

            if(hitCharacter != null)
            {
                // Ignored characters let the projectile keep flying instead of exploding.
                if (ignoredCharacters.Result(hitCharacter))
                {
                    return;
                }

                Explode(hitCharacter);

                return;
            }
        }

        Explode(null);
    }

    private void Explode(ICharacter hitCharacter)
    {
        // A web needs both a hit character and a web prefab; the explosion effect and
        // self-destruction happen in every case.
        if (hitCharacter != null && webPrefab != null)
        {
            GameObject createdWeb = Instantiate(webPrefab, Transform.position, Transform.rotation) as GameObject;

            WebComponent webComponent = ObjectUtils.SafeGetComponent<WebComponent>(createdWeb);

            webComponent.Initialize(hitCharacter);
        }

        if (spitExplosionPrefab != null)
        {
            Instantiate(spitExplosionPrefab, Transform.position, Transform.rotation);
        }

        ObjectUtils.Destroy(gameObject);
    }

}
