/*
 * Object that can receive a replenish spell's data.
 */
using UnityEngine;

public interface IReplenishSpellTarget 
{
    void Replenish(ReplenishSpellData replenishSpellData);
}
