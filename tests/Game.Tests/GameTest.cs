using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world; Loaded() loads the example level the way the program does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        SteamHost.Reset();
        EngineHost.EchoToConsole = false;
        EngineHost.RegisterLevel(ExampleLevel.Name, ExampleLevel.Build);
    }

    protected static GameRoot Loaded()
    {
        EngineHost.LoadLevel(ExampleLevel.Name);
        EngineHost.Step(0.02f);
        return GameRoot.Instance;
    }

    /// <summary>
    /// A test fails when the game threw in a callback, as the engine logs it.
    /// </summary>
    public void Dispose()
    {
        var exceptions = EngineHost.Exceptions.ToList();
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }
}
