/*
 * Inspector-serializable descriptions of info-window pages. They are converted into the runtime
 * IInfoWindowData that InfoWindowComponent.SetData takes, and each page's text key is resolved
 * through the game's text manager during conversion.
 */
using System;

using UnityEngine;

[Serializable]
public class InfoWindowDataObject
{
    public InfoWindowPageDataObject[] pages;

    public IInfoWindowData ConvertToInfoWindowData()
    {
        IInfoWindowPageData[] pagesData = pages.Convert(x => x.ConvertToInfoWindowPageData());
        return new InfoWindowData(pagesData);
    }
}

[Serializable]
public class InfoWindowPageDataObject
{
    public string textKey;

    public Material image;

    public IInfoWindowPageData ConvertToInfoWindowPageData()
    {
        // A null or empty key gives empty text without calling the text manager.
        string text = String.IsNullOrEmpty(textKey) ? String.Empty : GameRoot.Instance.TextManager.GetText(textKey);
        return new InfoWindowPageData(text, image);
    }
}
