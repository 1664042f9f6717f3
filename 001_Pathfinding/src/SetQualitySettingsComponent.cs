/*
 * On Start, sends the quality settings manager a QualitySettingsData that carries only the
 * inspector resolution, 640 by 480 by default.
 */
using UnityEngine;

public class SetQualitySettingsComponent : MonoBehaviour
{
    public int resolutionWidth = 640;
    public int resolutionHeight = 480;

    void Start()
    {
        QualitySettingsData data = new QualitySettingsData();
        data.Resolution = new Resolution() { width = resolutionWidth, height = resolutionHeight };

        GameRoot.Instance.QualitySettingsManager.SetQualitySettings(data);
    }
}
