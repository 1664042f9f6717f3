/*
 * Keeps a list of the gems in play, filled by the GemAppeared message and emptied by each gem's
 * Destroyed event, and finds the nearest available gem or a random one. Available means not
 * destroyed, collectible and not carried; ranking uses squared distance from origin, with
 * unavailable gems scored float.MaxValue and rejected again after the search.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using System;

public class GemsManager : IGemsManager
{
    protected List<IGem> gems;

    public GemsManager()
    {
        gems = new List<IGem>();

        Messenger.AddListener<GemAppearedMessage>(
            MessangerMessage.GemAppeared,
            new Callback<GemAppearedMessage>(Messenger_GemAppeared));
    }

    public ReadOnlyCollection<IGem> Gems { get { return gems.AsReadOnly(); } }

    public IGem GetCloserAvailableGem(Vector3 origin, List<IGem> excludedList)
    {
        // Copy, so excluded gems are left out of this search only; each one is removed once.
        List<IGem> gemsList = new List<IGem>(gems);

        foreach (IGem gem in excludedList)
        {
            gemsList.Remove(gem);
        }

        return GetCloserAvailableGem(gemsList, origin);
    }

    public IGem GetCloserAvailableGem(Vector3 origin)
    {
        return GetCloserAvailableGem(gems, origin);
    }

    protected IGem GetCloserAvailableGem(List<IGem> gemsList, Vector3 origin)
    {
        IGem result =
            gemsList.Min<IGem, double>((gemItem) =>
                {
                    if (gemItem.IsDestroyed || !gemItem.IsCollectible || gemItem.IsCarried)
                    {
                        return float.MaxValue;
                    }

                    return (gemItem.Rigidbody.position - origin).sqrMagnitude;
                });

        // Rechecked because, when every gem is unavailable, the lowest score still belongs to one
        // of them.
        if (result == null || result.IsDestroyed || !result.IsCollectible || result.IsCarried)
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// monteCarloCount must be positive; with at most that many gems the exact nearest search is
    /// run.
    /// </summary>
    public IGem GetEstimatelyCloserAvailableGem(Vector3 origin, int monteCarloCount)
    {
        if (monteCarloCount <= 0)
        {
            throw new GameException("monteCarloCount must be greater than 0");
        }

        if (gems.Count <= monteCarloCount)
        {
            return GetCloserAvailableGem(origin);
        }
        else
        {
            throw new NotImplementedException("Not implemented when montecarlo");
        }
    }
    
    /// <summary>
    /// Uniform pick over all gems, including ones that are carried or not collectible; null when
    /// the list is empty.
    /// </summary>
    public IGem GetRandomGem()
    {
        if (gems == null || gems.Count == 0)
        {
            return null;
        }

        return gems[UnityEngine.Random.Range(0, gems.Count)];
    }

    private void Messenger_GemAppeared(GemAppearedMessage message)
    {
        IGem gem = message.Gem;
        AddAndRegister(gem);
    }

    private void AddAndRegister(IGem gem)
    {
        gems.Add(gem);
        gem.Destroyed += GemDestroyed;
    }

    private void GemDestroyed(object sender, EventArgs args)
    {
        // Expects the gem itself as the sender of Destroyed.
        IGem gem = sender as IGem;
        gems.Remove(gem);
    }

    private void RemoveAndDeregister(IGem gem)
    {
        gem.Destroyed -= GemDestroyed;
        gems.Remove(gem);
    }
}
