/*
 * Keeps a list of the rocks in play: RockAppeared messages add them and each rock's Destroyed
 * event removes it. It answers nearest and random queries. A rock counts as available when it is
 * not destroyed, is collectible and is not carried; candidates are ranked by squared distance from
 * origin, and unavailable ones score float.MaxValue.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using System;

public class RocksManager : IRocksManager
{
    protected List<IRock> rocks;

    public RocksManager()
    {
        rocks = new List<IRock>();

        Messenger.AddListener<RockAppearedMessage>(
            MessangerMessage.RockAppeared,
            new Callback<RockAppearedMessage>(Messenger_RockAppeared));
    }

    public ReadOnlyCollection<IRock> Rocks { get { return rocks.AsReadOnly(); } }

    public IRock GetCloserAvailableRock(Vector3 origin, List<IRock> excludedList)
    {
        // The copy keeps the stored list unchanged; List.Remove drops one occurrence per excluded
        // rock.
        List<IRock> rocksList = new List<IRock>(rocks);

        foreach (IRock rock in excludedList)
        {
            rocksList.Remove(rock);
        }

        return GetCloserAvailableRock(rocksList, origin);
    }

    public IRock GetCloserAvailableRock(Vector3 origin)
    {
        return GetCloserAvailableRock(rocks, origin);
    }

    protected IRock GetCloserAvailableRock(List<IRock> rocksList, Vector3 origin)
    {
        IRock result =
            rocksList.Min<IRock, double>((rockItem) =>
            {
                if (rockItem.IsDestroyed || !rockItem.IsCollectible || rockItem.IsCarried)
                {
                    return float.MaxValue;
                }

                return (rockItem.Rigidbody.position - origin).sqrMagnitude;
            });

        // Needed because, if no rock is available, the lowest-scoring item is still an unavailable
        // one.
        if (result == null || result.IsDestroyed || !result.IsCollectible || result.IsCarried)
        {
            return null;
        }

        return result;
    }

    public IRock GetEstimatelyCloserAvailableRock(Vector3 origin, int monteCarloCount)
    {
        if (monteCarloCount <= 0)
        {
            throw new GameException("monteCarloCount must be greater than 0");
        }

        // Valid only for a positive monteCarloCount; a rock count within it runs the exact nearest
        // search.
        if (rocks.Count <= monteCarloCount)
        {
            return GetCloserAvailableRock(origin);
        }
        else
        {
            throw new NotImplementedException("Not implemented when montecarlo");
        }
    }

    /// <summary>
    /// Any stored rock may be returned, available or not; an empty list gives null.
    /// </summary>
    public IRock GetRandomRock()
    {
        if (rocks == null || rocks.Count == 0)
        {
            return null;
        }

        return rocks[UnityEngine.Random.Range(0, rocks.Count)];
    }

    private void Messenger_RockAppeared(RockAppearedMessage message)
    {
        IRock rock = message.Rock;
        AddAndRegister(rock);
    }

    private void AddAndRegister(IRock rock)
    {
        rocks.Add(rock);
        rock.Destroyed += RockDestroyed;
    }

    private void RockDestroyed(object sender, EventArgs args)
    {
        // The rock is expected to pass itself as sender.
        IRock rock = sender as IRock;
        rocks.Remove(rock);
    }

    private void RemoveAndDeregister(IRock rock)
    {
        rock.Destroyed -= RockDestroyed;
        rocks.Remove(rock);
    }
}
