/*
 * Tracks fruit and animal smell levels along with their indicator maximums and progress, all
 * advanced by elapsed time in Update.
 */
using System;
using UnityEngine;

public interface ISmellManager
{
    IValueObject<float> MaxFruitsSmellIndicatorValue { get; }
    IValueObject<float> MaxAnimalsSmellIndicatorValue { get; }
    IValueObject<float> FruitsSmell { get; }
    IValueObject<float> AnimalsSmell { get; }

    IProgress FruitsSmellIndicatorProgress { get; }
    IProgress AnimalsSmellIndicatorProgress { get; }

    void Update(float dTime);
}
