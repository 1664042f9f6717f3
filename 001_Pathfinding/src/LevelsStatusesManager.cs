/*
 * Stores which levels are completed as an XML-serialized LevelStatusData array under one
 * PlayerPrefs key. Reads go through an in-memory cache filled on first use; writes reload the
 * array from PlayerPrefs, change or append one entry, save it, replace the cache and raise
 * LevelsStatusesChanged. A missing key, or XML that fails to deserialize, reads as an empty array.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;
using UnityEngine;

public class LevelsStatusesManager : ILevelsStatusesManager
{
    public LevelsStatusesManager()
    {
    }

    public event EventHandler LevelsStatusesChanged;

    private LevelStatusData[] CachedLevelsStatusesData { get; set; }

    public LevelStatusData GetLevelStatusData(string levelName)
    {
        if (string.IsNullOrEmpty(levelName))
        {
            throw new ArgumentException("levelName is null or empty.");
        }

        // Loaded once; later reads use the cache even if PlayerPrefs were changed elsewhere.
        if (CachedLevelsStatusesData == null)
        {
            CachedLevelsStatusesData = GetLevelsStatusesData();
        }

        foreach (LevelStatusData levelStatusData in CachedLevelsStatusesData)
        {
            if (levelStatusData.LevelName == levelName)
            {
                // This is the cached instance, so setting its properties changes what later reads
                // return without saving it.
                return levelStatusData;
            }
        }

        // Unknown levels get a fresh, unsaved entry whose IsCompleted is false.
        return new LevelStatusData() { LevelName = levelName };
    }

    public void SetLevelStatusData(string levelName, bool isCompleted)
    {
        if (string.IsNullOrEmpty(levelName))
        {
            throw new ArgumentException("levelName is null or empty.");
        }

        // Reads PlayerPrefs rather than the cache, so the write starts from the stored array.
        LevelStatusData[] levelsStatusesData = GetLevelsStatusesData();

        LevelStatusData levelStatusData = Array.Find(
            levelsStatusesData,
            (x) => x.LevelName == levelName);

        if (levelStatusData == null)
        {
            levelStatusData = new LevelStatusData();
            levelStatusData.LevelName = levelName;

            levelsStatusesData = ArrayTools.PushLast(levelsStatusesData, levelStatusData);
        }

        levelStatusData.IsCompleted = isCompleted;

        SetLevelsStatusesData(levelsStatusesData);
    }

    private LevelStatusData[] GetLevelsStatusesData()
    {
        // The key string is the enum member's name, so renaming that member changes where data is
        // stored.
        string levelsStatusPlayerPrefKey =
            Enum.GetName(typeof(PlayerPrefsKey), PlayerPrefsKey.LevelsStatus);

        if (!PlayerPrefs.HasKey(levelsStatusPlayerPrefKey))
        {
            return new LevelStatusData[0];
        }

        string xmlString = PlayerPrefs.GetString(levelsStatusPlayerPrefKey);

        XmlSerializer xmlSerializer = new XmlSerializer(typeof(LevelStatusData[]));
        using (StringReader stringReader = new StringReader(xmlString))
        using (XmlTextReader xmlReader = new XmlTextReader(stringReader))
        {
            // With no resolver, the reader fetches no external DTDs or entities referenced by the
            // stored XML.
            xmlReader.XmlResolver = null;
            xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
            xmlReader.Normalization = true;

            // XmlSerializer reports malformed input as InvalidOperationException; other exceptions
            // propagate.
            try
            {
                return xmlSerializer.Deserialize(xmlReader) as LevelStatusData[];
            }
            catch (InvalidOperationException ex)
            {
                Debug.LogError(new StringBuilder()
                    .Append("There was an error during deserializing LevelStatusData[]: ")
                    .Append(ex.Message)
                    .ToString());
            }
        }

        return new LevelStatusData[0];
    }

    private void SetLevelsStatusesData(LevelStatusData[] levelsStatusesData)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(LevelStatusData[]));

        using (StringWriter stringWriter = new StringWriter())
        {
            xmlSerializer.Serialize(stringWriter, levelsStatusesData);

            string levelsStatusPlayerPrefKey =
                Enum.GetName(typeof(PlayerPrefsKey), PlayerPrefsKey.LevelsStatus);

            PlayerPrefs.SetString(levelsStatusPlayerPrefKey, stringWriter.ToString());
            PlayerPrefs.Save();
        }

        CachedLevelsStatusesData = levelsStatusesData;

        if (LevelsStatusesChanged != null)
        {
            LevelsStatusesChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Writes an empty array rather than deleting the key, so reads return no entries and the
    /// change event fires.
    /// </summary>
    public void ResetLevelsStatuses()
    {
        SetLevelsStatusesData(new LevelStatusData[0]);
    }
}

public class LevelStatusData
{
    public LevelStatusData()
    {
    }

    public string LevelName { get; set; }

    public bool IsCompleted { get; set; }
}
