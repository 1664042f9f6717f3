/*
 * Command structure with a range and a test for points inside it.
 */
using UnityEngine;
public interface ICommand : IStructure, IDestroyable, IDestroyed
{
    float GetCommandRange();
    bool IsPointInRange(Vector3 point);
}
