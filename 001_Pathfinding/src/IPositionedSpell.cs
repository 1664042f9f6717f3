/*
 * Spell cast at a world position that can be set.
 */
using UnityEngine;

public interface IPositionedSpell : ISpell
{
    Vector3 CastPosition { get; set; }
}
