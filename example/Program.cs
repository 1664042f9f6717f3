/*
 * Runs the example level headlessly and reports what the game holds. It registers and loads the
 * level through EngineHost and steps it for three seconds of game time. It then prints a report
 * read from GameRoot.Instance and returns an exit code that reflects whether any exceptions were
 * logged.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The program's start: plays the host's part for the game. It builds the example level, runs the
/// engine's frame loop for a few seconds of game time and prints what the game holds.
/// </summary>
public static class Program
{
    public static int Main()
    {
        EngineHost.EchoToConsole = false;
        EngineHost.RegisterLevel(ExampleLevel.Name, ExampleLevel.Build);
        EngineHost.LoadLevel(ExampleLevel.Name);
        EngineHost.Run(3f);

        var root = GameRoot.Instance;
        Console.WriteLine("Level '{0}' after {1} frames, {2:0.00} s of game time", Application.loadedLevelName, Time.frameCount, Time.time);
        Console.WriteLine("Initialized: {0}, paused: {1}, time scale: {2}", root.IsInitialized, root.IsGamePaused, Time.timeScale);
        // Reflection lists the public class- or interface-typed properties that GameRoot itself
        // declares, skipping indexers and UserControlState (whose type is printed further down),
        // and reports each as set or missing.
        foreach (var property in typeof(GameRoot).GetProperties().Where(p => p.PropertyType.IsClass || p.PropertyType.IsInterface))
        {
            if (property.DeclaringType == typeof(GameRoot) && property.GetIndexParameters().Length == 0 && property.Name != "UserControlState")
            {
                Console.WriteLine("  {0,-32} {1}", property.Name, property.GetValue(root) != null ? "set" : "missing");
            }
        }
        var grid = root.TerrainGrid;
        if (grid != null)
        {
            int valid = 0, invalid = 0, unused = 0;
            // Each cell of the xRes by zRes grid adds to at most one count; a cell whose state is
            // none of the three is not counted.
            for (int x = 0; x < grid.gridData.xRes; x++)
            {
                for (int z = 0; z < grid.gridData.zRes; z++)
                {
                    var state = grid.GetCellState(new Cell(x, z));
                    valid += state == CellState.Valid ? 1 : 0;
                    invalid += state == CellState.Invalid ? 1 : 0;
                    unused += state == CellState.Unused ? 1 : 0;
                }
            }
            Console.WriteLine("Grid {0} x {1} cells: {2} valid, {3} invalid, {4} unused", grid.gridData.xRes, grid.gridData.zRes, valid, invalid, unused);
        }
        Console.WriteLine("User control state: {0}", root.UserControlState.GetType().Name);
        var exceptions = EngineHost.Exceptions.ToList();
        Console.WriteLine("Exceptions logged: {0}", exceptions.Count);
        foreach (var entry in exceptions)
        {
            Console.WriteLine("  " + entry);
        }
        // Exit code 0 means no exceptions were logged during the run, and 1 means at least one
        // was.
        return exceptions.Count == 0 ? 0 : 1;
    }
}
