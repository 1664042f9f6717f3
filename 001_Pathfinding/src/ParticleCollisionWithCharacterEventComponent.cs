/*
 * Turns hits from this object's particle system into CollidedWithCharacter events. On each
 * collision callback it reads the collision events against the hit object. For each event with a
 * collider, it looks for an ICharacterComponent with ObjectUtils.FindComponentUp and raises the
 * event for that character if it is not destroyed and is enabled.
 */
using UnityEngine;
using System;

public class ParticleCollisionWithCharacterEventComponent : MonoBehaviour {

    public event EventHandler<ParticleCollisionWithCharacterEventArgs> CollidedWithCharacter;

    public ParticleSystem ParticleSystem { get; set; }

    void Awake() {
        // Exposes the built-in particleSystem shortcut through a settable property.
        this.ParticleSystem = this.particleSystem;
    }

    void OnParticleCollision(GameObject other) {
        // safeCollisionEventSize sets the buffer length; when it is zero, the callback does
        // nothing.
        int aL = this.particleSystem.safeCollisionEventSize;
        if (aL > 0) {
            ParticleSystem.CollisionEvent[] aCollisionEvents = new ParticleSystem.CollisionEvent[aL];
            this.particleSystem.GetCollisionEvents(other, aCollisionEvents);
            // The event is raised once for each collision event, so several particles that hit one
            // character in one callback raise it several times.
            foreach (ParticleSystem.CollisionEvent collisionEvent in aCollisionEvents) {
                if (collisionEvent.collider == null) {
                    continue;
                }
                var character = ObjectUtils.FindComponentUp<ICharacterComponent>(collisionEvent.collider.transform);
                if (character != null) {
					ICharacter characterBase = character.Character;
					if(!characterBase.IsDestroyed && characterBase.Enabled) {
                        if (this.CollidedWithCharacter != null) {
							this.CollidedWithCharacter(this, new ParticleCollisionWithCharacterEventComponent.ParticleCollisionWithCharacterEventArgs(characterBase));
						}
                    }
				}
			}
		}
	}
	
	/// <summary>
	/// Carries the character that was hit to the subscribers.
	/// </summary>
	public class ParticleCollisionWithCharacterEventArgs : EventArgs {
        public ParticleCollisionWithCharacterEventArgs(ICharacter character) {
			this.Character = character;
		}
		
		public ICharacter Character { get; set; }
	}
}
