using UnityEngine;

/// <summary>
/// Class for work with time based intervals.
/// </summary>
public class Interval
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="intervalValue">intervarl value</param>
    public Interval(float intervalValue)
    {
        IntervalValue = intervalValue;
        CurrentTimeLeft = intervalValue;
    }

    /// <summary>
    /// Value of current interval.
    /// </summary>
    public float IntervalValue { get; set; }

    /// <summary>
    /// Current time left to end of interval.
    /// </summary>
    public float CurrentTimeLeft { get; set; }

    /// <summary>
    /// Reset current interval to begin state.
    /// </summary>
    public void Reset()
    {
        CurrentTimeLeft = IntervalValue;
    }

    /// <summary>
    /// Update time left in Interval class.
    /// </summary>
    /// <param name="dTime"></param>
    /// <returns></returns>
    public int Update(float dTime)
    {
        // Counts how many whole intervals ended during this step, keeping any leftover time. With
        // interval 1 and 0.3 left, a step of 2.5 gives 3 and leaves 0.8.
        CurrentTimeLeft -= dTime;
        if (CurrentTimeLeft >= 0)
            return 0;
        // A zero or negative interval would never bring the time back above zero, so it reports
        // one tick and clamps to zero.
        if (IntervalValue <= 0)
        {
            CurrentTimeLeft = 0;
            return 1;
        }

        int intervalCount = 0;
        do
        {
            intervalCount++;
            CurrentTimeLeft += IntervalValue;
        }
        while (CurrentTimeLeft < 0);

        return intervalCount;
    }
}
