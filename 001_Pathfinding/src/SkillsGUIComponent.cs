/*
 * At Start, takes a semaphore access from the game root and sorts the spells array in place by
 * object name.
 */
using UnityEngine;
using System;

public class SkillsGUIComponent : MonoBehaviour
{
    public GameObject[] spells;
    private SemaphoreAccess isOnGUISemaphoreAccess;
    private bool visible = false;
    private void Start()
    {
        isOnGUISemaphoreAccess = GameRoot.Instance.IsOnGUISemaphore.GetSemaphoreAccess();
        // String.Compare uses a culture-sensitive comparison, and the array is sorted in place.
        Array.Sort(spells, delegate(GameObject x, GameObject y)
        {
            return String.Compare(x.name, y.name);
        });
    }
}
