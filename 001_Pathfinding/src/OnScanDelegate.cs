/*
 * Callback that receives the AstarPath component for scan events.
 */
using Pathfinding;

public delegate void OnScanDelegate(AstarPath script);
