/*
 * In Awake, moves the default clip of the Animation component to a chosen point, given either in
 * seconds or as a normalized position. The point can optionally be shifted by a random offset
 * centred on it. Objects without a clip are left untouched.
 */
using UnityEngine;


public class SetAnimationPositionComponent : MonoBehaviour
{
    public enum AnimationPositionType
    {
        Time,
        NormalizedPosition
    }
    
    public AnimationPositionType animationPositionType;
    public float position;
    public bool randomPosition = false;
    public float randomRateOfPositionType;
    
    void Awake()
    {
        AnimationClip clip = animation.clip;
        if(clip == null)
        {
            return;
        }
        
        float randomRange = 0;
        if(randomPosition)
        {
            if(animationPositionType == AnimationPositionType.Time)
            {
                randomRange = clip.length * randomRateOfPositionType;
            }
            else if(animationPositionType == AnimationPositionType.NormalizedPosition)
            {
                randomRange = randomRateOfPositionType;
            }
            // The offset lies between minus and plus half the range. For example, with Time, a 10
            // s clip and a rate of 0.2, the range is 2 s, so position 3 becomes a value from 2 to
            // 4.
            position = position + ((Random.value * randomRange) - (randomRange * 0.5f));
        }
        
        if(animationPositionType == AnimationPositionType.Time)
        {
            animation[clip.name].time = position;
        }
        else if(animationPositionType == AnimationPositionType.NormalizedPosition)
        {
            animation[clip.name].normalizedTime = position;
        }
    }
}
