/*
 * Text table keyed by strings or PredefinedText values, with lookups, try-get, presence checks,
 * additions and key listing.
 */
using UnityEngine;

public interface ITextManager
{
    string GetText(string key);
    string GetText(PredefinedText key);

    bool TryGetText(string key, out string text);
    bool TryGetText(PredefinedText key, out string text);

    bool ContainsKey(string key);
    bool ContainsKey(PredefinedText key);

    void AddText(string key, string text);
    void AddText(PredefinedText key, string text);

    string[] GetTextKeys();
}
