/*
 * Tracks, as an observable boolean plus a display text, whether the player owns enough structures
 * of given prefabs at a minimum level. The serializable StructureCondition counts against the
 * game's structure collection. The outer class recomputes that count whenever a structure is
 * added, removed or upgraded, through messenger listeners registered in the constructor. The
 * constructor needs GameRoot.Instance ready, since it reads the text manager and the structure
 * list.
 */
using System;
using UnityEngine;

public class StructureTechCondition : ICondition, IConditionText
{
    [Serializable]
    public class StructureCondition
    {
        public StructureCondition()
        {
            
        }
        
        public GameObject structurePrefab;
        public GameObject[] structurePrefabs;
        public bool reversed = false;
        public int minLevel = 1;
        public int structuresCount = 1;
                
        public EqualityType structuresEqualityType = EqualityType.GreaterOrEqual;      
        public string textFormat = "Name: {0} MinLevel: {1} Count: {2}";
        public string textFormatKey = string.Empty;


        public bool IsFulfilled()
        {
            int cnt = 0;
            foreach (var str in GameRoot.Instance.StructuresCollection.GetAllPlayerStructures())
            {
                // A structure matches if its prefab is the single prefab or any prefab in the
                // array.
                bool structPrefabEqual = (str.PrebuildData.Prefab == structurePrefab) || structurePrefabs.Contains(str.PrebuildData.Prefab);
                
                bool minMaxLvl;
                // A structure level of 0, or a minLevel of 0, passes the level test. Example with
                // minLevel 2: matching structures at levels 1, 3 and 0 give a count of 2.
                if (str.Level == 0 || minLevel == 0)
                {
                    //default value
                    minMaxLvl = true;
                }
                else
                {
                    minMaxLvl = str.Level >= minLevel;
                }
                if (structPrefabEqual && minMaxLvl)
                {
                    ++cnt;
                }
            }
            bool equality = EqualityTypeUtils.Compare(cnt, structuresCount, structuresEqualityType);
            // reversed inverts the comparison. A count of 2 against structuresCount 1 with
            // GreaterOrEqual is true, and false when reversed.
            return equality ^ reversed;
        }
    }

    private ValueObject<bool> isFulfilled;
    public StructureTechCondition(StructureCondition structureCondition)
    {
        ShowCondition = true;
        
        if (structureCondition == null)
        {
            throw new System.ArgumentNullException("structureCondition");
        }
        this.Condition = structureCondition;
       
        isFulfilled = new ValueObject<bool>(this, true);

        Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, OnStructureAdded);
        Messenger.AddListener<StructureRemovedMessage>(MessangerMessage.StructureRemoved, OnStructureRemoved);
        Messenger.AddListener<StructureUpgradedMessage>(MessangerMessage.StructureUpgraded, OnStructureUpgraded);
        
        var textMng = GameRoot.Instance.TextManager;
        // A non-empty key replaces textFormat on the passed StructureCondition object itself, so
        // the looked-up format stays on that object after this call.
        if (!string.IsNullOrEmpty(structureCondition.textFormatKey))
        {
            //build new format text using the key
            structureCondition.textFormat = textMng.GetText(structureCondition.textFormatKey);
        }

        UpdateStructureAvailability();
    }

    public IValueObject<bool> IsFulfilled { get { return this.isFulfilled; } }

    public StructureCondition Condition { get; set; }
    
    private void OnStructureUpgraded(StructureUpgradedMessage message)
    {
        UpdateStructureAvailability();
    }

    private void OnStructureAdded(StructureAddedMessage message)
    {        
        UpdateStructureAvailability();
    }

    private void OnStructureRemoved(StructureRemovedMessage message)
    {
        UpdateStructureAvailability();
    }

    private void UpdateStructureAvailability()
    {
        this.isFulfilled.SetByPassReadOnly(this.Condition.IsFulfilled());
    }

    public bool ShowCondition { get; set; }

    /// <summary>
    /// Takes the name from structurePrefab, or else from the first array entry; with neither set it
    /// throws GameException. When the prefab lacks the provider component or its prebuild data, it
    /// returns a dashed line instead. The format receives name, minLevel and structuresCount as
    /// {0}, {1} and {2}.
    /// </summary>
    public string GetText()
    {
        StructurePrebuildDataProviderComponent structurePrebuildDataProviderComp = null;
        if (this.Condition.structurePrefab != null)
        {
            structurePrebuildDataProviderComp = Condition.structurePrefab.GetComponent<StructurePrebuildDataProviderComponent>();
        }
        else
        {
            //if there is no structurePrefab try with one from the structurePrefabs table (which should only have one item?)
            if (Condition.structurePrefabs.Length == 0)
            {
                throw new GameException("No structure in StructureTechCondition");
            }
            structurePrebuildDataProviderComp = Condition.structurePrefabs[0].GetComponent<StructurePrebuildDataProviderComponent>();
        }
        var prebuildData = structurePrebuildDataProviderComp != null ? structurePrebuildDataProviderComp.PrebuildData : null;
        if (prebuildData != null)
        {
            return string.Format(this.Condition.textFormat, prebuildData.Name, this.Condition.minLevel, Condition.structuresCount);
        }

        return "----------";

    }
}
