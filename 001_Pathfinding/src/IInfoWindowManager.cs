/*
 * Info window shown from paged data, each page a text and a material image, with a closed callback
 * and a Close call.
 */
using System;
using UnityEngine;
public interface IInfoWindowManager
{
    void Show(IInfoWindowData infoWindowData, Action closed);
    void Close();
}
public interface IInfoWindowData
{
    IInfoWindowPageData[] Pages { get; }
}
public interface IInfoWindowPageData
{
    string Text { get; }
    Material Image { get; }
}
