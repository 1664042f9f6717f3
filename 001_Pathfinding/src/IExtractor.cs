/*
 * Structure that extracts fruit: a throwing point and the closest one to a position, fruit intake,
 * a working flag with a change event, and a capacity check.
 */
using System;
public interface IExtractor : IStructure, IDestroyable, IDestroyed
{
    event EventHandler<ValueChangedEventArgs<bool>> IsWorkingChanged;
    IVector3 GetThrowingPoint();
    UnityEngine.Vector3 GetClosestThrowingPoint(UnityEngine.Vector3 position);
    void ExtractFruit(IFruit fruit);
    bool IsWorking { get; }
    bool CanReceiveFruits();
}
