/*
 * Passes a target scene and arguments to the next scene through static properties, then starts the
 * load; LoadLevelWithLoader loads loaderLevel first while Level still names the final target.
 */
using UnityEngine;

public static class LevelLoader
{
    public static object[] Arguments { get; private set; }
    public static string Level { get; private set; }
    public static string LoaderLevel { get; private set; }

    public static void LoadMainMenuLevel()
    {
        // Clearing all three stops the menu from seeing an earlier level's target or arguments.
        LoaderLevel = string.Empty;
        Level = string.Empty;
        Arguments = null;

        Application.LoadLevel("menuMain");
    }

    public static void LoadLevel(string level, params object[] arguments)
    {
        LoaderLevel = string.Empty;
        Level = level;
        Arguments = arguments;

        Application.LoadLevel(Level);
    }

    public static void LoadLevelWithLoader(string loaderLevel, string level, params object[] arguments)
    {
        LoaderLevel = loaderLevel;
        Level = level;
        Arguments = arguments;

        Application.LoadLevel(loaderLevel);
    }

    /// <summary>
    /// Reloads the loaded level, also one not entered through LevelLoader.
    /// </summary>
    public static void RestartLevel()
    {
        Application.LoadLevel(Application.loadedLevelName);
    }
}
