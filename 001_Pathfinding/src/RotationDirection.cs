/// <summary>
/// Rotation sense: clockwise is zero and counterclockwise is one.
/// </summary>
public enum RotationDirection 
{
    CW = 0,
    CCW
}
