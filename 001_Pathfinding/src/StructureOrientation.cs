/// <summary>
/// Quarter-turn rotations 0 to 3; smallestAngle and biggestAngle alias the range ends.
/// </summary>
public enum StructureOrientation
{
    Angle0      = 0,
    Angle90     = 1,
    Angle180    = 2,
    Angle270    = 3,

    smallestAngle = 0,
    biggestAngle = 3

}
