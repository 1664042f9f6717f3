/*
 * Tests drive a main menu through EngineHost against a scripted Steam host. Each test sets the
 * host's Running or LibraryMissing flags and then checks the achievements, store calls and store
 * pages the host recorded. Menu registers and loads a level with an achievement object and, when
 * asked, a cross-promotion trailer whose non-public fields are filled by reflection, then steps
 * one frame. The constructor resets a static flag of the trailer manager. The static trailer field
 * carries the built trailer from Menu to the assertions.
 */
using System;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Steam: the achievement and the cross-promotion trailer in the main menu.
/// </summary>
public class SteamTests : GameTest
{
    public SteamTests()
    {
        // Each test is a new run of the program: Steam has not been initialised yet.
        Set(typeof(CrossPromoTrailerManager), null, "steamAPIInitialized", false);
    }

    /// <summary>
    /// Assigned only when Menu is called with a trailer; a Menu(false) call leaves whatever value
    /// was there before.
    /// </summary>
    private static CrossPromoTrailerManager trailer;

    private static void Menu(bool withTrailer)
    {
        EngineHost.RegisterLevel(MenuKit.MainMenu, MenuKit.Menu(() =>
        {
            if (withTrailer)
            {
                trailer = MenuKit.Button<CrossPromoTrailerManager>("Trailer", Vector3.zero);
                // CrossPromoGame is a non-public nested type, so the entry and its one-element
                // array are built through reflection rather than by name. The steam app id set
                // here is the one the click test expects in StorePagesOpened.
                var game = Activator.CreateInstance(typeof(CrossPromoTrailerManager).GetNestedType("CrossPromoGame", BindingFlags.NonPublic));
                Set(game.GetType(), game, "videoFileName", "CrossPromoTrailer");
                Set(game.GetType(), game, "steamAppId", 480);
                var games = Array.CreateInstance(game.GetType(), 1);
                games.SetValue(game, 0);
                Set(typeof(CrossPromoTrailerManager), trailer, "crossPromoGames", games);
                Set(typeof(CrossPromoTrailerManager), trailer, "screenMeshRenderer", Screen(new GameObject("Screen")));
                // The trailer's own renderer serves as the background, and the click test reads
                // its colour; the movie texture is looked for on the separate Screen renderer.
                Set(typeof(CrossPromoTrailerManager), trailer, "backgroundMeshRenderer", Screen(trailer.gameObject));
            }
            new GameObject("Achievement").AddComponent<SetAcheivementComponent>();
        }));
        EngineHost.LoadLevel(MenuKit.MainMenu);
        EngineHost.Step(0.02f);
    }

    private static MeshRenderer Screen(GameObject holder)
    {
        var renderer = holder.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }

    /// <summary>
    /// The engine's part: a serialized field set as the scene file holds it.
    /// </summary>
    private static void Set(Type type, object target, string field, object value)
    {
        // GetField returns null for a name that does not exist, so a misspelled field throws a
        // NullReferenceException here instead of being skipped.
        type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(target, value);
    }

    [Fact]
    public void WithSteamRunningTheAchievementIsSetAndStoredOnce()
    {
        SteamHost.Running = true;

        Menu(true);
        // The second load must not set or store the achievement again: one entry and one store
        // call are expected.
        Menu(true);

        Assert.Equal(new[] { "HELLO_WORLD" }, SteamHost.Achievements);
        Assert.Equal(1, SteamHost.StoreCount);
    }

    [Fact]
    public void WithoutSteamNothingIsSet()
    {
        Menu(false);
        Menu(true);

        Assert.Empty(SteamHost.Achievements);
        Assert.Equal(0, SteamHost.StoreCount);
    }

    [Fact]
    public void TheTrailerPlaysAndAClickOpensItsStorePage()
    {
        SteamHost.Running = true;
        Menu(true);
        var screen = (MeshRenderer)typeof(CrossPromoTrailerManager).GetField("screenMeshRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trailer);
        var movie = Assert.IsType<MovieTexture>(screen.material.mainTexture);
        Assert.Equal("CrossPromoTrailer", movie.name);
        Assert.True(movie.isPlaying);

        Kit.Click(trailer);

        Assert.Equal(Color.green, trailer.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(new uint[] { 480 }, SteamHost.StorePagesOpened);
    }

    [Fact]
    public void WithoutTheSteamLibraryTheGameQuits()
    {
        SteamHost.LibraryMissing = true;

        Menu(true);

        Assert.True(Application.isQuitting);
        Assert.IsType<DllNotFoundException>(Assert.Single(EngineHost.Exceptions).Exception);
        EngineHost.Reset();
    }
}
