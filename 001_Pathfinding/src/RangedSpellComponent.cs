/*
 * Base for sphere-shaped spells; range is the radius passed to their overlap queries.
 */
using UnityEngine;

public class RangedSpellComponent : BaseSpellComponent
{
    public float range = 5;
}
