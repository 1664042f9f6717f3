/// <summary>
/// Growth as a ratio that can be read and set, with a fully-grown flag.
/// </summary>
public interface IGrowable
{
    bool IsFullyGrown { get; }
    float GetGrowthRatio();
    void SetGrowthRatio(float growthStadium);
}
