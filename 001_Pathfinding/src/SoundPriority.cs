/// <summary>
/// Sound priorities spaced 40 apart, from Mandatory at 0 to VeryLow at 200.
/// </summary>
public enum SoundPriority
{
    Mandatory   = 0,
    VeryHigh    = 40,
    High        = 80,
    Medium      = 120,
    Low         = 160,
    VeryLow     = 200
}
