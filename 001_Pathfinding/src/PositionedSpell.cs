/*
 * Spawns the spell prefab at CastPosition with no rotation when cast, then raises Casted;
 * CastPosition should be set before Cast, or the default zero vector is used.
 */
using UnityEngine;

public class PositionedSpell : IPositionedSpell, ISpell
{
    public PositionedSpell(GameObject spellPrefab, TechnologyName technologyName, SpellType spellType)
    {
        this.TechnologyName = technologyName;
        this.SpellPrefab = spellPrefab;
        this.SpellType = spellType;
    }

    public event System.EventHandler Casted;

    public TechnologyName TechnologyName { get; protected set; }

    public SpellType SpellType { get; protected set; }

    public GameObject SpellPrefab { get; protected set; }

    public Vector3 CastPosition { get; set; }

    public void Cast()
    {
        var go = Object.Instantiate(this.SpellPrefab, this.CastPosition, Quaternion.identity) as GameObject;

        // Skips raising the event when no handler is subscribed.
        if (this.Casted != null)
        {
            this.Casted(this, System.EventArgs.Empty);
        }
    }
}
