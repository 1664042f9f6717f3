/*
 * Stores one set of options: display mode, resolution, quality, anti-aliasing, both volumes and
 * difficulty. SaveOptionsDataInPlayerPrefs serializes it to XML and writes the text to
 * PlayerPrefs. LoadOptionsDataFromPlayerPrefs reads it back, falling back to GetDefault when
 * nothing is stored or the XML cannot be read. Apply pushes the values to the quality settings,
 * sound and difficulty managers held by GameRoot.Instance.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System;

public class OptionsData
{
    #region Properties

    /// <summary>
    /// These public get/set properties are what XmlSerializer writes and reads, one XML element
    /// each.
    /// </summary>
    public bool FullScreen { get; set; }
    public bool VSync { get; set; }
    public Resolution Resolution { get; set; }
    public int QualityLevel { get; set; }
    public int AntiAliasing { get; set; }
    public float Volume { get; set; }
    public float MusicVolume { get; set; }
    public int DifficultyLevel { get; set; }

    #endregion Properties
    #region Methods

    /// <summary>
    /// XmlSerializer also calls this constructor when loading, so GameRoot.Instance must exist
    /// then. Stored XML without a DifficultyLevel element keeps the current difficulty.
    /// </summary>
    public OptionsData ()
    {
        this.DifficultyLevel = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
    }

    /// <summary>
    /// Graphics values come from the current settings, and both volumes start at full, 1.0.
    /// </summary>
    private static OptionsData GetDefault ()
    {
        OptionsData result = new OptionsData();
        QualitySettingsData qualitySettingsData = GameRoot.Instance.QualitySettingsManager.GetQualitySettings();
        result.Resolution = qualitySettingsData.Resolution;
        result.FullScreen = qualitySettingsData.FullScreen;
        result.VSync = qualitySettingsData.VSync;
        result.QualityLevel = qualitySettingsData.QualityLevel;
        result.AntiAliasing = qualitySettingsData.AntiAliasing;
        result.Volume = 1.0f;   
        result.MusicVolume = 1.0f;
        result.DifficultyLevel = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
        return result;
    }

    #endregion Methods
    #region Serialization

    public void SaveOptionsDataInPlayerPrefs ()
    {
        // The whole object becomes one XML string under the enum-name key. PlayerPrefs.Save writes
        // it to storage at once instead of waiting for the application to quit.
        XmlSerializer serializer = new XmlSerializer(typeof(OptionsData));
        using (StringWriter textWriter = new StringWriter())
        {
            serializer.Serialize(textWriter, this);
            string key = Enum.GetName(typeof(PlayerPrefsKey), PlayerPrefsKey.OptionsData);
            PlayerPrefs.SetString(key, textWriter.ToString());
            PlayerPrefs.Save();
        }
    }

    public static OptionsData LoadOptionsDataFromPlayerPrefs ()
    {
        string key = Enum.GetName(typeof(PlayerPrefsKey), PlayerPrefsKey.OptionsData);
        // With no stored entry, the defaults are returned.
        if (PlayerPrefs.HasKey(key) == false)
        {
            return GetDefault();
        }
        string serializedObject = PlayerPrefs.GetString(key);
        XmlSerializer serializer = new XmlSerializer(typeof(OptionsData));
        using (StringReader textReader = new StringReader(serializedObject))
        {
            try
            {
                OptionsData result = serializer.Deserialize(textReader) as OptionsData;
                return result;
            }
            catch (System.InvalidOperationException e)
            {
                Debug.LogError("There was an error during deserializing OptionsData: " + e.Message);
            }
        }
        return GetDefault();
    }

    #endregion Serialization
    #region Irregular methods

    /// <summary>
    /// Starts from the current quality settings and overwrites only the five graphics values, so
    /// fields not set here keep the values GetQualitySettings returned. Difficulty is always
    /// overwritten, with whatever this object holds.
    /// </summary>
    public void Apply ()
    {
        QualitySettingsData qualitySettingsData = GameRoot.Instance.QualitySettingsManager.GetQualitySettings();
        qualitySettingsData.Resolution = this.Resolution;
        qualitySettingsData.FullScreen = this.FullScreen;
        qualitySettingsData.VSync = this.VSync;
        qualitySettingsData.QualityLevel = this.QualityLevel;
        qualitySettingsData.AntiAliasing = this.AntiAliasing;
        GameRoot.Instance.QualitySettingsManager.SetQualitySettings(qualitySettingsData);
        GameRoot.Instance.SoundManager.Volume = this.Volume;
        GameRoot.Instance.SoundManager.MusicVolume = this.MusicVolume;
        GameRoot.Instance.DifficultyLevelManager.DifficultyLevel = this.DifficultyLevel;
    }

    #endregion Irregular methods
}
