/*
 * Target that can burn from burn spell data at a given position.
 */
using UnityEngine;
public interface IBurnSpellTarget
{
    void Burn(BurnSpellData burnSpellData, IVector3 burnPosition);
}
