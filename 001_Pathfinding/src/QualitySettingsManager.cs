using System;

using UnityEngine;

/// <summary>
/// Contains information about quality settings.
/// </summary>
public class QualitySettingsData
{
    /// <summary>
    /// Initializes a new instance of the <see cref="QualitySettingsData" /> class.
    /// </summary>
    public QualitySettingsData()
    {

    }

    /// <summary>
    /// Gets or sets the resolution.
    /// </summary>
    public Resolution Resolution
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the value indicating if full screen should be used.
    /// </summary>
    public bool FullScreen
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the value indicating if V-Sync should be used.
    /// </summary>
    public bool VSync
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the index to quality level.
    /// </summary>
    public int QualityLevel
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the index to anti aliasing level.
    /// </summary>
    public int AntiAliasing
    {
        get;
        set;
    }
}

/// <summary>
/// Manages quality settings.
/// </summary>
public class QualitySettingsManager : IQualitySettingsManager
{
    /// <summary>
    /// Initializes a new instance of the <see cref="QualitySettingsManager" /> class.
    /// </summary>
    public QualitySettingsManager()
    {

    }

    /// <summary>
    /// Sets the quality settings.
    /// </summary>
    /// <param name="data">Quality settings data.</param>
    public void SetQualitySettings( QualitySettingsData data )
    {
        if ( data == null )
        {
            throw new ArgumentNullException("data");
        }

        // Resolution and full-screen mode are applied in a single call.
        Screen.SetResolution(data.Resolution.width, data.Resolution.height, data.FullScreen);

        // Passing true applies expensive changes as well; the quality level is set first, since it
        // brings in its own V-Sync and anti-aliasing, which the values below then replace.
        QualitySettings.SetQualityLevel(data.QualityLevel, true);
        QualitySettings.vSyncCount = data.VSync ? 1 : 0;
        // The anti-aliasing value is passed to Unity unchanged, so it must be a value Unity
        // accepts.
        QualitySettings.antiAliasing = data.AntiAliasing;
    }

    /// <summary>
    /// Gets the quality settings.
    /// </summary>
    public QualitySettingsData GetQualitySettings()
    {
        QualitySettingsData data = new QualitySettingsData();

        // The refresh rate is taken from the current display mode, while the window size comes
        // from Screen.width and Screen.height, which differ from the display mode when windowed.
        Resolution resolution = Screen.currentResolution;
        resolution.width = Screen.width;
        resolution.height = Screen.height;
        data.Resolution = resolution;

        data.FullScreen = Screen.fullScreen;
        data.VSync = QualitySettings.vSyncCount > 0;
        data.QualityLevel = QualitySettings.GetQualityLevel();
        data.AntiAliasing = QualitySettings.antiAliasing;
       
        return data;
    }
}
