/*
 * Tracks the fruits in play in four lists, one per fruit CollectibleType, and answers nearest and
 * random queries over them. A fruit enters through the FruitAppeared message, which puts it in the
 * list for its type and subscribes to its Destroyed event; that event takes it out again and
 * unsubscribes. The nearest queries share one protected helper that ranks candidates by squared
 * distance and skips fruits that are destroyed, not collectible or carried.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FruitsManager : IFruitsManager
{
    protected List<IFruit> bioFruits;
    protected List<IFruit> redFruits;
    protected List<IFruit> blackFruits;
    protected List<IFruit> violetFruits;

    public FruitsManager()
    {
        bioFruits = new List<IFruit>();
        redFruits = new List<IFruit>();
        blackFruits = new List<IFruit>();
        violetFruits = new List<IFruit>();

        Messenger.AddListener<FruitAppearedMessage>(
            MessangerMessage.FruitAppeared,
            new Callback<FruitAppearedMessage>(FruitAppeared));
    }

    public ReadOnlyCollection<IFruit> BioFruits { get { return bioFruits.AsReadOnly(); } }

    public ReadOnlyCollection<IFruit> RedFruits { get { return redFruits.AsReadOnly(); } }

    public ReadOnlyCollection<IFruit> BlackFruits { get { return blackFruits.AsReadOnly(); } }

    public ReadOnlyCollection<IFruit> VioletFruits { get { return violetFruits.AsReadOnly(); } }

    public IFruit GetCloserAvailableFruit(
        Vector3 origin,
        CollectibleType fruitType,
        List<IFruit> excludedList)
    {
        // The range check relies on the enum's numeric order; a value inside the range that
        // GetFruitList does not map still throws there.
        if (fruitType < CollectibleType.BioFruit || fruitType > CollectibleType.VioletFruit)
        {
            throw new GameException("unsupported fruitType");
        }

        // Works on a copy, so removing excluded fruits leaves the stored list intact; List.Remove
        // drops only the first occurrence of each excluded fruit.
        List<IFruit> fruitsList = new List<IFruit>(GetFruitList(fruitType));

        foreach (IFruit fruit in excludedList)
        {
            fruitsList.Remove(fruit);
        }

        return GetCloserAvailableFruit(fruitsList, origin);
    }

    public IFruit GetCloserAvailableFruit(
        Vector3 origin,
        CollectibleType fruitType,
        Predicate<IFruit> condition)
    {
        if (fruitType < CollectibleType.BioFruit || fruitType > CollectibleType.VioletFruit)
        {
            throw new GameException("unsupported fruitType");
        }

        List<IFruit> fruitsList = new List<IFruit>(GetFruitList(fruitType));

        fruitsList.RemoveAll(x => !condition(x));

        return GetCloserAvailableFruit(fruitsList, origin);
    }

    public IFruit GetCloserAvailableFruit(Vector3 origin, CollectibleType fruitType)
    {
        if (fruitType < CollectibleType.BioFruit || fruitType > CollectibleType.VioletFruit)
        {
            throw new GameException("unsupported fruitType");
        }

        // No filtering is needed here, so the stored list itself is searched without copying.
        List<IFruit> fruitsList = GetFruitList(fruitType);
        
        return GetCloserAvailableFruit(fruitsList, origin);
    }
    
    protected IFruit GetCloserAvailableFruit(List<IFruit> fruitsList, Vector3 origin)
    {
        // Unavailable fruits score float.MaxValue, so any available fruit ranks ahead of them.
        // Squared distance keeps the same order as distance without a square root: fruits 3 and 4
        // units away score 9 and 16, so the first wins.
        IFruit result =
            fruitsList.Min<IFruit, double>((fruitItem) =>
                {
                    if (fruitItem.IsDestroyed || !fruitItem.IsCollectible || fruitItem.IsCarried)
                    {
                        return float.MaxValue;
                    }

                    return (fruitItem.Rigidbody.position - origin).sqrMagnitude;
                });

        // The chosen fruit is checked again because, when every candidate is unavailable, the
        // lowest score still belongs to one of them.
        if (result == null || result.IsDestroyed || !result.IsCollectible || result.IsCarried)
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Requires monteCarloCount &gt; 0; when the list holds at most monteCarloCount fruits the
    /// exact search is used, e.g. 5 fruits with monteCarloCount 10.
    /// </summary>
    public IFruit GetEstimatelyCloserAvailableFruit(
        Vector3 origin,
        CollectibleType fruitType,
        int monteCarloCount)
    {
        if (fruitType < CollectibleType.BioFruit || fruitType > CollectibleType.VioletFruit)
        {
            throw new GameException("unsupported fruitType");
        }

        if (monteCarloCount <= 0)
        {
            throw new GameException("monteCarloCount must be greater than 0");
        }

        List<IFruit> fruitsList = GetFruitList(fruitType);

        if (fruitsList.Count <= monteCarloCount)
        {
            return GetCloserAvailableFruit(origin, fruitType);
        }
        else
        {
            throw new NotImplementedException("Not implemented when montecarlo");
        }
    }

    /// <summary>
    /// Picks uniformly; Random.Range with int arguments excludes the upper bound, so the index
    /// stays within 0..Count-1. Gives null for a non-fruit type or an empty list, and applies no
    /// availability filter.
    /// </summary>
    public IFruit GetRandomFruitOfType(CollectibleType fruitType)
    {
        List<IFruit> fruitsList;

        switch (fruitType)
        {
            case CollectibleType.BioFruit:
                fruitsList = bioFruits;
                break;
                
            case CollectibleType.BlackFruit:
                fruitsList = blackFruits;
                break;
                
            case CollectibleType.RedFruit:
                fruitsList = redFruits;
                break;
                
            case CollectibleType.VioletFruit:
                fruitsList = violetFruits;
                break;
                
            default:
                fruitsList = null;
                break;
        }

        if (fruitsList == null || fruitsList.Count == 0)
        {
            return null;
        }

        return fruitsList[UnityEngine.Random.Range(0, fruitsList.Count)];
    }

    /// <summary>
    /// Draws one random fruit per type and then one of those, so each type that has fruit is
    /// equally likely whatever its size: with 10 bio fruits and 1 red, the red one is picked half
    /// the time.
    /// </summary>
    public IFruit GetRandomFruitOfType(CollectibleType[] fruitTypes)
    {
        List<IFruit> pickableFruits = new List<IFruit>(fruitTypes.Length);
        
        foreach (CollectibleType fruitType in fruitTypes)
        {
            IFruit fruit = GetRandomFruitOfType(fruitType);

            if (fruit != null)
            {
                pickableFruits.Add(fruit);
            }
        }
        
        if (pickableFruits.Count == 0)
        {
            return null;
        }

        return pickableFruits[UnityEngine.Random.Range(0, pickableFruits.Count)];
    }
    
    /// <summary>
    /// Concatenates the lists in bio, red, black, violet order; index holds the offset where the
    /// next list is copied.
    /// </summary>
    public IFruit[] GetAllFruit()
    {
        IFruit[] results = new IFruit[
            bioFruits.Count +
            redFruits.Count +
            blackFruits.Count +
            violetFruits.Count];

        int index = 0;
        
        bioFruits.CopyTo(results, index);
        index = bioFruits.Count;
        redFruits.CopyTo(results, index);
        index += redFruits.Count;
        blackFruits.CopyTo(results, index);
        index += blackFruits.Count;
        violetFruits.CopyTo(results, index);
        index += violetFruits.Count;

        return results;
    }

    private void FruitAppeared(FruitAppearedMessage message)
    {
        IFruit fruit = message.Fruit;
        // A fruit of an unsupported type makes GetFruitList throw GameException inside this
        // handler and is not stored.
        List<IFruit> fruitList = GetFruitList(fruit.CollectibleType);
        AddAndRegister(fruitList, fruit);
    }

    private List<IFruit> GetFruitList(CollectibleType fruitType)
    {
        switch (fruitType)
        {
            case CollectibleType.BioFruit:
                return bioFruits;

            case CollectibleType.BlackFruit:
                return blackFruits;

            case CollectibleType.RedFruit:
                return redFruits;

            case CollectibleType.VioletFruit:
                return violetFruits;

            default:
                throw new GameException("Unsupported fruit type.");
        }
    }

    private void AddAndRegister(List<IFruit> destinationList, IFruit fruit)
    {
        destinationList.Add(fruit);
        fruit.Destroyed += FruitDestroyed;
    }

    private void FruitDestroyed(object sender, EventArgs args)
    {
        IFruit fruit = sender as IFruit;
        RemoveAndDeregister(fruit);
    }

    private void RemoveAndDeregister(IFruit fruit)
    {
        // The list is found from the fruit's current CollectibleType, which must match the type it
        // was added under for Remove to find it.
        List<IFruit> fruitList = GetFruitList(fruit.CollectibleType);
        fruit.Destroyed -= FruitDestroyed;
        fruitList.Remove(fruit);
    }
}
