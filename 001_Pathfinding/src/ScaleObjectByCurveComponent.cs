/*
 * Scales a transform over time to scaleBase multiplied by a curve sampled at the seconds elapsed
 * since Start, advancing by the frame delta in each Update.
 */
using UnityEngine;


public class ScaleObjectByCurveComponent : MonoBehaviour
{
    public Transform scaledObject;
    /// <summary>
    /// The default curve runs from 0 at 0 s to 1 at 2 s. The object therefore grows from zero to
    /// scaleBase over two seconds and is half of scaleBase at 1 s.
    /// </summary>
    public AnimationCurve scaleCurve = AnimationCurve.Linear(0, 0, 2, 1);
    public Vector3 scaleBase = Vector3.one;
    
    private float CurrentTime
    {
        get;
        set;
    }
    
    
    void Awake()
    {
        if(scaledObject == null)
        {
            scaledObject = transform;
        }
    }
    
    // Use this for initialization
    void Start () {
        CurrentTime = 0f;
        SetScaleByTime(CurrentTime);
    }
    
    // Update is called once per frame
    void Update () {
        float deltaTime = Time.deltaTime;
        CurrentTime += deltaTime;
        SetScaleByTime(CurrentTime);
    }
    
    private void SetScaleByTime(float time)
    {
        if(scaledObject != null)
        {
            float value = scaleCurve.Evaluate(time);
            scaledObject.localScale = scaleBase * value;
        }
    }
}
