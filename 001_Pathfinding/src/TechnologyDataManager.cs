/*
 * Stores one data entry per technology name and produces its information text. When an entry is
 * added, its format string is filled in from the text manager if a text key is set.
 */
using System;
using System.Collections.Generic;

 
public class TechnologyDataManager {
    public      TechnologyDataManager() {
        TechnologyData = new Dictionary<TechnologyName, TechnologyData>();
    }
    private     Dictionary<TechnologyName, TechnologyData>  TechnologyData      { get; set; }
    public      void            AddTechnologyData(TechnologyName technologyName, TechnologyData data) {
        if(this.TechnologyData.ContainsKey(technologyName)) {
            // Duplicate names are rejected before any text lookup, so a rejected entry is left
            // unmodified.
            throw new GameException("Key of that name already preasent " + technologyName.ToString());
        }
        if(!String.IsNullOrEmpty(data.informationTextFormatKey)) {
            // The passed-in object itself is modified. An empty key keeps whatever
            // informationTextFormat it already had.
            data.informationTextFormat = GameRoot.Instance.TextManager.GetText(data.informationTextFormatKey);
        }
        this.TechnologyData.Add(technologyName, data);
        
    }
    /// <summary>
    /// Throws for an unknown name. GetInformation is the variant that returns false instead of
    /// throwing.
    /// </summary>
    public TechnologyData             GetTechnologyData(TechnologyName technologyName) {
        TechnologyData technologyData;
        if(!this.TechnologyData.TryGetValue(technologyName, out technologyData)) {
            throw new GameException("Key of that name is not preasent " + technologyName.ToString());
        }
        return technologyData;
    }
    public  bool            GetInformation(TechnologyName technologyName, out string text) {
        TechnologyData technologyData;
        if(this.TechnologyData.TryGetValue(technologyName, out technologyData)) {
            text = technologyData.GetInformationText();
            return true;
        }
        // On a miss, text is the empty string, not null.
        text = string.Empty;
        return false;
    }

}
