/*
 * Gem registry: a read-only list, the nearest available gem with optional exclusions, a Monte
 * Carlo sampled variant, and a random gem.
 */
using System.Collections.Generic;
using UnityEngine;
public interface IGemsManager
{
    System.Collections.ObjectModel.ReadOnlyCollection<IGem> Gems { get; }
    IGem GetCloserAvailableGem(Vector3 origin);
    IGem GetCloserAvailableGem(Vector3 origin, List<IGem> excludedList);
    IGem GetEstimatelyCloserAvailableGem(Vector3 origin, int monteCarloCount);
    IGem GetRandomGem();
}
