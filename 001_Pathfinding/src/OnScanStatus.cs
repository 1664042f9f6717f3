using System;
using Pathfinding;
using Pathfinding.Serialization;

/// <summary>
/// Reports scan progress.
/// </summary>
public delegate void OnScanStatus(Progress progress);
