/*
 * Maps technology names to display strings, with each name added at most once.
 */
using System;
using System.Collections.Generic;


public class TechnologyNameTranslator {
    public TechnologyNameTranslator() {
        TranslatorDictionary = new Dictionary<TechnologyName, string>();
    }
    private Dictionary<TechnologyName, string> TranslatorDictionary { get; set; }
    public  void Add(TechnologyName technologyName, string translatedName) {
        // The duplicate check comes before the null check, so re-adding a name with a null string
        // throws the duplicate-name GameException.
        if(TranslatorDictionary.ContainsKey(technologyName)) {
            throw new GameException("TechnologyName: " + technologyName.ToString() + " already added");
        }
        // Nulls are refused, so a successful lookup never yields a null translation.
        if(translatedName == null) {
            throw new ArgumentNullException("translatedName");
        }
        TranslatorDictionary.Add(technologyName, translatedName);
    }
    public bool TryGetTranslation(TechnologyName technologyName, out string translation) {
        return TranslatorDictionary.TryGetValue(technologyName, out translation);
    }
    
}
