/*
 * Stores localized strings by string key. PredefinedText overloads use the enum member's name as
 * the key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
 
public class TextManager : ITextManager{
    public      TextManager() {
        // StringDictionary ignores letter case in keys and stores them in lowercase.
        Texts = new StringDictionary();
    }
    private     StringDictionary      Texts      { get; set; }
    /// <summary>
    /// Throws a GameException for a missing key. TryGetText is the variant that does not throw.
    /// </summary>
    public      string  GetText(string key) {
        string text;
        if(!TryGetText(key, out text)) {
            throw new GameException("Missing key: " + key);
        }
        return text;
    }
    public  string GetText(PredefinedText key) {
        return GetText(key.ToString());
    }
    public  bool TryGetText(PredefinedText key, out string text ) {
        return TryGetText(key.ToString(), out text);
    }
    public  bool TryGetText(string key, out string text) {
        if(!Texts.ContainsKey(key)) {
            text = null;
            return false;
        }
        text = Texts[key];
        return true;
    }
    public bool ContainsKey(PredefinedText key) {
        return ContainsKey(key.ToString());
    }
    public bool ContainsKey(string key) {
        return Texts.ContainsKey(key);
    } 
    public void AddText(PredefinedText key, string text) {
        AddText(key.ToString(), text);
    }
    public      void    AddText(string key, string text) {
        // StringDictionary.Add throws for a key that is already present, ignoring case, and for a
        // null key.
        Texts.Add(key, text);
    }
    public      string[]    GetTextKeys() {
        int length = Texts.Keys.Count;
        string[] array = new string[length];
        // The keys come back in their stored lowercase form, not in the case used to add them.
        Texts.Keys.CopyTo(array, 0);
        return array;
    }
}
