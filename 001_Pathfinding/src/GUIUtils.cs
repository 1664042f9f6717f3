using UnityEngine;
/// <summary>
/// G U I utils.
/// </summary>
public static class GUIUtils
{

    /// <summary>
    /// Transforms width ratio to G U I.
    /// </summary>
    /// <returns>The width ratio to GUI.</returns>
    /// <param name="ratio">Ratio.</param>
    public static float WidthRatioToGUI(float ratio)
    {
        return ratio * Screen.width;
    }

    /// <summary>
    /// Transforms height ratio to G U I.
    /// </summary>
    /// <returns>The height ratio to GUI.</returns>
    /// <param name="ratio">Ratio.</param>
    public static float HeightRatioToGUI(float ratio)
    {
        return ratio * Screen.height;
    }

    /// <summary>
    /// Transforms ratio Rect to Rect.
    /// </summary>
    /// <returns>The rect to rect.</returns>
    public static Rect RatioRectToRect(Rect ratioRect)
    {
        return RatioRectToRect(ratioRect.x, ratioRect.y, ratioRect.width, ratioRect.height);
    }

    /// <summary>
    /// Transforms ratio Rect to Rect.
    /// </summary>
    /// <returns>The rect to rect.</returns>
    public static Rect RatioRectToRect(float left, float top, float width, float height)
    {
        // Reads the screen size once, so all four values use the same dimensions.
        var _screenWidth = Screen.width;
        var _screenHeight = Screen.height;
        return new Rect(_screenWidth * left, _screenHeight * top, _screenWidth * width, _screenHeight * height);
    }
}
