/*
 * Drives a light's intensity from a curve sampled at the seconds elapsed, advancing the time by
 * the frame delta in each Update. The light defaults to one on this object and must exist.
 */
using UnityEngine;


public class SetLightIntensityByTimeComponent : MonoBehaviour
{
    public Light targetLight;
    public AnimationCurve intensity = AnimationCurve.Linear(0, 0, 1, 1);
    
    public float CurrentTime
    {
        get;
        set;
    }
    
    void Awake()
    {
        if(targetLight == null)
        {
            targetLight = GetComponent<Light>();
        }
        if(targetLight == null)
        {
            throw new System.NullReferenceException("targetLight");
        }
        
        targetLight.intensity = intensity.Evaluate(CurrentTime);
    }
    
    void Update()
    {
        CurrentTime += Time.deltaTime;
        targetLight.intensity = intensity.Evaluate(CurrentTime);
    }
}
