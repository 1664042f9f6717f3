/*
 * Instantiates the spell prefab with the prefab's own position and rotation, since no position is
 * passed, then notifies Casted subscribers.
 */
using System;
using UnityEngine;

public class Spell : ISpell
{
	public Spell(GameObject spellPrefab, TechnologyName technologyName, SpellType spellType)
	{
        this.TechnologyName = technologyName;
		this.SpellPrefab = spellPrefab;
        this.SpellType = spellType;
    }

    public event EventHandler Casted;

    public TechnologyName TechnologyName { get; protected set; }

    public SpellType SpellType { get; protected set; }
    
    public GameObject SpellPrefab { get; protected set; }

    public void Cast()
	{
        var go = UnityEngine.Object.Instantiate(this.SpellPrefab) as GameObject;

        // Subscribers run after the instance exists, but the instance is not passed to them.
        if (this.Casted != null)
        {
            this.Casted(this, EventArgs.Empty);
        }
    }
}
