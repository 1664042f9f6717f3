using UnityEngine;

/// <summary>
/// Represents environment manager.
/// Manages wind and potentially in the future amount of light.
/// </summary>
public class EnvironmentManager : IEnvironmentManager
{
    /// <summary>
    /// Backing field for WindVelocity property.
    /// </summary>    
    private ValueObject<Vector3> windVelocity;

    /// <summary>
    /// Wind's current time shift. Currently wind does not change dramatically - direction and power will be similar after being reloaded.
    /// This prevents that by setting random time shift.
    /// </summary>
    private float windAngleTimeShift, windSpeedTimeShift;

    /// <summary>
    /// Additional angle because noticeable time dependents may increase because of wind loop. 
    /// This corrects it by linearly increasing wind angle.
    /// </summary>
    private float incrementingAngleShift;

    /// <summary>
    /// The speed at which incrementing angle is increased over time. Value is in degrees per second.
    /// </summary>
    private float incrementingAngleShiftSpeed = 0.5f;

    /// <summary>
    /// Accumulated time since level's beginning.
    /// </summary>
    private float accumulatedTime;

    /// <summary>
    /// Constructor.
    /// </summary>
    public EnvironmentManager()
    {
        // The wind velocity is read-only to outside callers and is written only through
        // SetByPassReadOnly.
        windVelocity = new ValueObject<Vector3>( this, true );

        MinWindSpeed = 0;
        MaxWindSpeed = 1;

        // A random starting heading, so each load begins with a different wind direction.
        incrementingAngleShift = UnityEngine.Random.Range(0, 360);

        // Random offsets in seconds push each load to a different point of the sine cycles;
        // without them every load would replay the same wind.
        windAngleTimeShift = UnityEngine.Random.Range( -3600, 3600 );
        windSpeedTimeShift = UnityEngine.Random.Range( -3600, 3600 );

        windVelocity.SetByPassReadOnly( Vector3.forward );
    }

    /// <summary>
    /// Gets or sets the minimum wind speed.
    /// </summary>
    public float MinWindSpeed
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the maximum wind speed.
    /// </summary>
    public float MaxWindSpeed
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the wind velocity. It is read-only property, and should be updated from inside this class only.
    /// </summary>
    public IValueObject<Vector3> WindVelocity
    {
        get
        {
            return windVelocity;
        }
    }

    /// <summary>
    /// Updates the environment manager, calculates wind.
    /// </summary>
    /// <param name="dTime">Delta time</param>
    public void Update( float dTime )
    {
        // Wind direction and strength are built from summed sine waves.

        accumulatedTime += dTime;

        // A slow steady drift of 0.5 degrees per second, so the summed sine pattern does not
        // visibly repeat.
        incrementingAngleShift += incrementingAngleShiftSpeed * dTime;
        // The angle shift is added here and then again inside GetWindAngle, so it applies twice;
        // the speed shift is added only once.
        float currentWindAngle = GetWindAngle( accumulatedTime + windAngleTimeShift );
        float currentWindStrength = GetWindStrength( accumulatedTime + windSpeedTimeShift );
        windVelocity.SetByPassReadOnly( Quaternion.AngleAxis( currentWindAngle, Vector3.up ) * Vector3.forward * currentWindStrength );
    }

    /// <summary>
    /// Current angle of wind, in degrees.
    /// </summary>
    /// <param name="time">Current time.</param>
    private float GetWindAngle( float time )
    {
        float t = time + windAngleTimeShift;
        // The weights 0.4, 0.3 and 0.2 give a swing of up to 0.9 × 360 = 324 degrees either side,
        // before the incrementing shift is added.
        return 360.0f * ( Mathf.Sin( t / 61 ) * 0.4f + Mathf.Sin( t / 33 ) * 0.3f + Mathf.Sin( t / 17 ) * 0.2f ) + incrementingAngleShift;
    }

    /// <summary>
    /// Calculates wind strength between MinWindSpeed and MaxWindSpeed.
    /// </summary>
    /// <param name="time">Current time.</param>
    private float GetWindStrength( float time )
    {
        float t = time;
        // The sine sum lies within -0.9 to 0.9, so after adding 1 and halving, w lies within 0.05
        // to 0.95; the strength therefore never quite reaches Min or Max.
        float w = ( Mathf.Sin( t / 51 ) * 0.4f + Mathf.Sin( t / 23 ) * 0.3f + Mathf.Sin( t / 11 ) * 0.2f + 1.0f ) * 0.5f;
        return (1.0f - w) * MinWindSpeed + MaxWindSpeed * w; // Lerp.
    }
}
