/*
 * When the watched trigger reports an entering collider that has a rigidbody, pushes that body
 * along a random direction around this object's forward axis. The push has a random magnitude, and
 * both the angle and the force are drawn from curves.
 */
using UnityEngine;


public class OnTriggerEnterAddRandomForceComponent : MonoBehaviour
{
    public TriggerEventsComponent trigger;
    public AnimationCurve randomAngle = AnimationCurve.Linear(0, 0, 1, 5);
    public AnimationCurve randomForce = AnimationCurve.Linear(0, 0, 1, 5);
    public ForceMode forceMode = ForceMode.Impulse;
    
    
    void Start()
    {
        if(trigger == null)
        {
            throw new System.NullReferenceException("trigger");
        }
        
        trigger.TriggerEnter += Trigger_TriggerEnter;
    }

    private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs e)
    {
        Rigidbody body = e.Other.rigidbody;
        if(body != null)
        {
            // Each curve is evaluated at a uniform random time across its full span, up to its
            // last key. With the default linear 0 to 5 curve, Random.value 0.4 gives 2.
            float angleTime = randomAngle.keys.Last().time;
            Vector3 direction = MathUtils.RandomVector(
                    transform.forward,
                    randomAngle.Evaluate(Random.value * angleTime));
            
            float forceTime = randomForce.keys.Last().time;
            Vector3 force = direction * randomForce.Evaluate(Random.value * forceTime);                    
            body.AddForce(force, forceMode);
        }
    }
}
