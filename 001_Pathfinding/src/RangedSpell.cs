/*
 * Works like PositionedSpell but also reads a Range from the prefab's RangedSpellComponent at
 * construction; Cast itself never checks that range, it only instantiates at CastPosition and
 * raises Casted.
 */
using System;
using UnityEngine;

/// <summary>
/// Ranged spell, can be cast only in range
/// </summary>
public class RangedSpell : IPositionedSpell, IRangedSpell, ISpell
{
    public RangedSpell(GameObject spellPrefab, TechnologyName technologyName, SpellType spellType)
    {
        this.TechnologyName = technologyName;
        this.SpellPrefab = spellPrefab;

        // The prefab must carry a RangedSpellComponent; its range is copied here once, so later
        // edits to the component do not change Range.
        var rangedSpellScript = spellPrefab.GetComponent<RangedSpellComponent>();

        this.Range = rangedSpellScript.range;

        this.SpellType = spellType;
    }

    public event EventHandler Casted;

    public TechnologyName TechnologyName { get; protected set; }

    public SpellType SpellType { get; protected set; }

    public GameObject SpellPrefab { get; protected set; }

    public Vector3 CastPosition { get; set; }

    public float Range { get; protected set; }

    public void Cast()
    {
        var go = UnityEngine.Object.Instantiate(this.SpellPrefab, this.CastPosition, Quaternion.identity) as GameObject;

        if (this.Casted != null)
        {
            this.Casted(this, EventArgs.Empty);
        }
    }
}
