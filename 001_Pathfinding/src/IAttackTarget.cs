/*
 * Something attackable: its object, availability, position, size, and damage intake, optionally
 * naming the inflictor.
 */
using UnityEngine;
public interface IAttackTarget
{
    object Object { get; }
    bool IsAvailable { get; }
    IVector3 Position { get; }
    float Size { get; }
    void SufferDamage(int damage);
    void SufferDamage(object inflictor, int damage);
}
