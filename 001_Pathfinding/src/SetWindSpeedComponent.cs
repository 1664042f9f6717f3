/*
 * Copies the inspector minimum and maximum wind speeds into the environment manager once at Start.
 */
using UnityEngine;

public class SetWindSpeedComponent : MonoBehaviour
{
    public float minWindSpeed = 1.0f;
    public float maxWindSpeed = 2.0f;

    void Start()
    {
        GameRoot.Instance.EnvironmentManager.MinWindSpeed = minWindSpeed;
        GameRoot.Instance.EnvironmentManager.MaxWindSpeed = maxWindSpeed;
    }

}
