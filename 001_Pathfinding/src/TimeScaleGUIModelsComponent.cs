/*
 * Builds the time scale GUI models on Awake from three inspector-set speeds, defaulting to 1, 2
 * and 3.
 */
using UnityEngine;

public class TimeScaleGUIModelsComponent : MonoBehaviour
{
    public float timeScale1 = 1;
    public float timeScale2 = 2;
    public float timeScale3 = 3;

    private TimeScaleGUIModels TimeScaleGuiModels { get; set; }

    private void Awake()
    {
        TimeScaleGuiModels = new TimeScaleGUIModels(timeScale1, timeScale2, timeScale3);
    }
}
