/*
 * Object that can be slowed using a slow spell's data.
 */
using UnityEngine;

public interface ISlowSpellTarget 
{
    void Slow(SlowSpellData slowSpellData);
}
