/*
 * Island info window shown with a closed callback, and its data: average wind strength and lists
 * of pest and predator ranges.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public interface IIslandInfoWindowManager { void Show(IIslandInfoWindowData infoWindowData, Action closed); }
public interface IIslandInfoWindowData
{
    float AverageWindStrength { get; }
    List<IslandInfoWindowData_AnimalRange> PestsData { get; }
    List<IslandInfoWindowData_AnimalRange> PredatorsData { get; }
}
