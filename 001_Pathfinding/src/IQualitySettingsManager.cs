/*
 * Applies graphics quality settings and reads them back as a data object.
 */
using UnityEngine;

public interface IQualitySettingsManager
{
    void SetQualitySettings(QualitySettingsData data);
    QualitySettingsData GetQualitySettings();
}
