/*
 * Shows an objectives window from info data, taking a callback for when it closes.
 */
using UnityEngine;
using System;

public interface IObjectivesWindowManager
{
    void Show(IInfoWindowData infoWindowData, Action closed);
}
