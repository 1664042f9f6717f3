/*
 * Fruit registry with a read-only list per fruit color and lookups for a fruit near an origin.
 * GetCloserAvailableFruit comes plain, with an exclusion list or with a predicate, while
 * GetEstimatelyCloserAvailableFruit takes a Monte Carlo sample count instead. Random picks take
 * one type or an array of types, and GetAllFruit returns an array.
 */
using System.Collections.Generic;
using UnityEngine;
public interface IFruitsManager
{
    System.Collections.ObjectModel.ReadOnlyCollection<IFruit> BioFruits { get; }
    System.Collections.ObjectModel.ReadOnlyCollection<IFruit> RedFruits { get; }
    System.Collections.ObjectModel.ReadOnlyCollection<IFruit> BlackFruits { get; }
    System.Collections.ObjectModel.ReadOnlyCollection<IFruit> VioletFruits { get; }
    IFruit GetCloserAvailableFruit(Vector3 origin, CollectibleType fruitTyp);
    IFruit GetCloserAvailableFruit(Vector3 origin, CollectibleType fruitTyp, List<IFruit> excludedList);
    IFruit GetCloserAvailableFruit(Vector3 origin, CollectibleType fruitTyp, System.Predicate<IFruit> condition);
    IFruit GetEstimatelyCloserAvailableFruit(Vector3 origin, CollectibleType fruitType, int monteCarloCount);
    IFruit GetRandomFruitOfType(CollectibleType fruitType);
    IFruit GetRandomFruitOfType(CollectibleType[] fruitTypes);
    IFruit[] GetAllFruit();
}
