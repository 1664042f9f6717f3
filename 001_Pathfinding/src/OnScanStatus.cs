/*
 * Callback that receives pathfinding scan progress.
 */
using System;
using Pathfinding;

public delegate void OnScanStatus(Progress progress);
