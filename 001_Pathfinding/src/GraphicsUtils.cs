/*
 * Converts colours to and from RGBA hex strings, and lists the eight corners of an axis-aligned
 * box.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class GraphicsUtils
{

    public static string ColorToHex(Color color)
    {
        return ColorToHex(color.r, color.g, color.b, color.a);
    }

    public static string ColorToHex(float r, float g, float b, float a)
    {
        byte[] bytes = new byte[4];
        // Each channel is scaled by 255 and truncated by the byte cast, so 0.5 becomes 127 (7F).
        // r=1, g=0.5, b=0, a=1 gives FF7F00FF once BitConverter's dashes are removed.
        bytes[0] = (byte)(r * 255);
        bytes[1] = (byte)(g * 255);
        bytes[2] = (byte)(b * 255);
        bytes[3] = (byte)(a * 255);

        var s = BitConverter.ToString(bytes);
        return s.Replace("-", string.Empty);
    }

    public static Color HexToColor(string hex)
    {
        // Expects six or eight hex digits without a prefix. Any length other than eight is read as
        // opaque, and fewer than six throws from Substring.
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

        //alpha(optional)
        if (hex.Length == 8)
        {
            byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            return new Color32(r, g, b, a);
        }
        return new Color32(r, g, b, 255);
    }

    public static Vector3[] GetBoundsCorners(Bounds bounds)
    {
        Vector3[] verts = new Vector3[8];

        // Index 0 is the minimum corner and index 1 the maximum; the other six each take every
        // axis from one of those two.
        verts[0] = bounds.min;
        verts[1] = bounds.max;
        verts[2] = new Vector3 (verts[0].x, verts[0].y, verts[1].z); // ^ = right, ^ = up
        verts[3] = new Vector3 (verts[0].x, verts[1].y, verts[0].z); // ^ = right, ^ = forward
        verts[4] = new Vector3 (verts[1].x, verts[0].y, verts[0].z); // ^ = up, ^ = forward
        verts[5] = new Vector3 (verts[0].x, verts[1].y, verts[1].z); // ^ = right
        verts[6] = new Vector3 (verts[1].x, verts[0].y, verts[1].z); // ^ = up
        verts[7] = new Vector3 (verts[1].x, verts[1].y, verts[0].z); // ^ = forward
        
        return verts;
    }

}
