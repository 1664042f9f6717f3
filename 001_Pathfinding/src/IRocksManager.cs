/*
 * Registry of rocks with nearest-available queries, optional exclusion lists, and random picks.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using System.Collections.Generic;

public interface IRocksManager
{
    ReadOnlyCollection<IRock> Rocks { get; }
    IRock GetCloserAvailableRock(Vector3 origin);
    IRock GetCloserAvailableRock(Vector3 origin, List<IRock> excludedList);

    /// <summary>
    /// Gives an estimate from monteCarloCount samples instead of an exact search.
    /// </summary>
    IRock GetEstimatelyCloserAvailableRock(Vector3 origin, int monteCarloCount);
    IRock GetRandomRock();
}
