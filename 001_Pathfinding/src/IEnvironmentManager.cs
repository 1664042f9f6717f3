/*
 * Wind speed bounds, observable wind velocity and a per-frame Update.
 */
using UnityEngine;
public interface IEnvironmentManager
{
    float MinWindSpeed { get; set; }
    float MaxWindSpeed { get; set; }
    IValueObject<Vector3> WindVelocity { get; }
    void Update(float dTime);
}
