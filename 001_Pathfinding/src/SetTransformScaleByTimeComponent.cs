/*
 * Drives the target's local scale from an animation curve over fixed-step time, writing the curve
 * value only to the selected axes and leaving the others as they were.
 */
using UnityEngine;

public class SetTransformScaleByTimeComponent : MonoBehaviour
{
    public Transform target;
    public bool scaleX = true;
    public bool scaleY = true;
    public bool scaleZ = true;
    public AnimationCurve scalebyTime = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private float CurrentTime { get; set; }

    void Awake()
    {
        if (target == null)
        {
            target = transform;
        }
    }

    void FixedUpdate()
    {
        // Time counts from zero on the first fixed step; with the default linear curve the scale
        // is 0.5 after half a second and 1 after one second.
        CurrentTime += Time.fixedDeltaTime;

        float scale = scalebyTime.Evaluate(CurrentTime);
        Vector3 localScale = target.localScale; 
        if (scaleX)
        {
            localScale.x = scale;
        }       
        if (scaleY)
        {
            localScale.y = scale;
        }        
        if (scaleZ)
        {
            localScale.z = scale;
        }
        target.localScale = localScale;
    }
}
