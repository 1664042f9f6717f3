/*
 * Castable spell tied to a technology and a prefab, with a Casted event.
 */
using UnityEngine;
using System;

public interface ISpell
{
    event EventHandler Casted;

    TechnologyName TechnologyName { get; }
    SpellType SpellType { get; }

    void Cast();

    GameObject SpellPrefab { get; }
}
