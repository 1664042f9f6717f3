/*
 * Damages characters hit by this object's particle system. A collision event counts when its
 * collider leads, through ObjectUtils.FindComponentUp, to a character that is not destroyed, is
 * enabled and passes the targets predicate. Each such event deals damagePerHit to the character's
 * AI, but only when that AI is an IStatusAI.
 */
using UnityEngine;

public class ParticleInflictorComponent : MonoBehaviour {

    public CharacterPredicate targets;
    public int damagePerHit = 1;

    void OnParticleCollision(GameObject other) {
        int aL = this.particleSystem.safeCollisionEventSize;
        if (aL > 0) {
            ParticleSystem.CollisionEvent[] aCollisionEvents = new ParticleSystem.CollisionEvent[aL];
            this.particleSystem.GetCollisionEvents(other, aCollisionEvents);
            // Damage is applied per collision event. For example, three particles that hit one
            // character in the same callback deal 3 × damagePerHit.
            foreach (ParticleSystem.CollisionEvent collisionEvent in aCollisionEvents) {
                if (collisionEvent.collider == null) {
                    continue;
                }
                var character = ObjectUtils.FindComponentUp<ICharacterComponent>(collisionEvent.collider.transform);
                if (character != null) {
                    ICharacter chara = character.Character;
                    if (!chara.IsDestroyed && chara.Enabled && targets.Result(chara)) {
                        var ai = chara.AgentAI as IStatusAI;
                        if (ai != null) {
                            ai.SufferDamage(this.damagePerHit);
                        }
                    }
                }
            }
        }
    }
}
