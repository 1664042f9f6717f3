/*
 * Exclusion flag that owners take over and free, with an event for changes.
 */
using System;

public interface IMutualExclusion
{
    event EventHandler<MutualExclusionEventArgs> exclusionChanged;
    bool IsExcluded { get; }
    void TakeOver();
    void Free();
}
