/*
 * Character status: health and stamina, idling, damage or stamina loss with an optional source,
 * and replenishment.
 */
using UnityEngine;

public interface IStatusAI
{
    ICharacter LastDamageInflictor { get; }

    IHealth HealthStatus { get; }
    IStamina StaminaStatus { get; }

    bool IsIdling { get; }

    void StartIdling();
    void StopIdling();

    void SufferDamage(int damage);
    void SufferDamage(ICharacter inflictor, int damage);
	/// <summary>
	/// Overload that takes a position for damage that has no character source.
	/// </summary>
	void SufferDamage(IVector3 fromPosition, int damage);

    void SufferStamina(int stamina);
    void SufferStamina(ICharacter inflictor, int stamina);

    void ReplenishHealth(int health);
    void ReplenishStamina(int stamina);
}
