/*
 * Gizmo drawing helpers that draw a circle as straight segments and a polyline from an array of
 * points.
 */
using System;
using UnityEngine;

/// <summary>
/// extension or other utility functions for Gizmos
/// </summary>
public static class GizmosUtils
{
    public static void DrawCircle(Vector3 origin, Vector3 up, float radius, int segments)
    {
        // 'forward'
        Vector3 _forward = Vector3.forward * radius;
        
        // Loop to draw each segment
        for(int i=1; i<=segments; i++)
        {
            // Each segment joins forward*radius rotated about up by i-1 and by i steps of
            // 360/segments degrees. With segments 4 the angles are 0, 90, 180, 270 and 360, the
            // last closing the loop. With segments 0 nothing is drawn.
            Vector3 p1 = origin + Quaternion.AngleAxis(360.0f * (i-1) / segments, up) * _forward;
            Vector3 p2 = origin + Quaternion.AngleAxis(360.0f * i / segments, up) * _forward;

            // Draw line from p1 to p2
            Gizmos.DrawLine(p1, p2);
        }
    }

    public static void DrawPolyline(Vector3[] points)
    {
        DrawPolyline(points, false);
    }

    public static void DrawPolyline(Vector3[] points, bool closed)
    {
        if (points == null)
        {
            throw new ArgumentNullException("points");
        }

        if (points.Length <= 1)
        {
            return;
        }

        for (int i = 1; i < points.Length; i++)
        {
            Gizmos.DrawLine(points[i - 1], points[i]);
        }

        // The closing edge needs at least three points, since with two it would retrace the single
        // segment.
        if (closed && points.Length > 2)
        {
            Gizmos.DrawLine(points[0], Extensions.Last(points));
        }
    }
}
