/*
 * Builds an info window with one page per text key from the text manager and shows it once at
 * Start with no close callback. Keys are first dropped by startIndex and, optionally, by a regular
 * expression.
 */
using UnityEngine;

public class ShowTextsInInfoWindowComponent : MonoBehaviour
{
    public int startIndex;
    public string displayFormat = "FOR KEYNAME: {0}\n{1}";
    public string keyRegexMatch = string.Empty;
    public System.Text.RegularExpressions.RegexOptions[] keyRegexOptionsList;
    public Material image;

    void Start()
    {
        ITextManager textManager = GameRoot.Instance.TextManager;
        string[] textKeys = textManager.GetTextKeys();
        textKeys = ArrayTools.RemoveRange(textKeys, 0, startIndex - 1);

        if (!string.IsNullOrEmpty(keyRegexMatch))
        {
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

            foreach (var option in keyRegexOptionsList)
            {
                // The chosen options are combined with bitwise OR, so IgnoreCase plus Multiline
                // apply together.
                options = options | option;
            }

            System.Text.RegularExpressions.Regex keyMatch = new System.Text.RegularExpressions.Regex(keyRegexMatch, options);
            // Keys that do not match the pattern are removed; an empty pattern keeps every key.
            textKeys = textKeys.RemoveAll(x => { return !keyMatch.IsMatch(x); });
        }

        IInfoWindowPageData[] pagesList = textKeys.Convert<string, IInfoWindowPageData>((x) => {
            // With the default format, key A with text Hi becomes a page reading FOR KEYNAME: A, a
            // line break, then Hi, shown with the image material.
            return new InfoWindowPageData(string.Format(displayFormat, x, textManager.GetText(x)), image);
        });
         
        InfoWindowData data = new InfoWindowData(pagesList);
        GameRoot.Instance.InfoWindowManager.Show(data, null);
    }
}
