/*
 * Cuts a polygon into triangles by repeatedly clipping a convex corner that has no other remaining
 * point inside it, emitting its three indices and dropping the corner until three points are left.
 * The signed area fixes the winding, so ears are judged the same way for clockwise and
 * counterclockwise input; an n-point polygon yields n - 2 triangles.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Triangulator
{
    // Cuts a simple polygon (its points in order, in the XY plane) into triangles by ear clipping.
    // Returns the vertex indices, three a triangle, each increased by firstIndex.
    public static int[] Triangulate(Vector3[] vertices, int firstIndex)
    {
        var triangles = new List<int>();
        if (vertices == null || vertices.Length < 3)
            return triangles.ToArray();

        var left = new List<int>();
        for (int i = 0; i < vertices.Length; i++)
            left.Add(i);
        // This is the shoelace area over x and y only: positive for counterclockwise points,
        // negative for clockwise.
        float orientation = Area(vertices) >= 0f ? 1f : -1f;

        while (left.Count > 3)
        {
            // No ear (a degenerate polygon): cut the first corner anyway.
            int ear = 0;
            for (int i = 0; i < left.Count; i++)
            {
                if (IsEar(vertices, left, left[(i + left.Count - 1) % left.Count], left[i], left[(i + 1) % left.Count], orientation))
                {
                    ear = i;
                    break;
                }
            }
            // Triangles keep the order prev, cur, next, so the output winding follows the
            // polygon's.
            triangles.Add(left[(ear + left.Count - 1) % left.Count] + firstIndex);
            triangles.Add(left[ear] + firstIndex);
            triangles.Add(left[(ear + 1) % left.Count] + firstIndex);
            left.RemoveAt(ear);
        }
        if (left.Count == 3)
        {
            triangles.Add(left[0] + firstIndex);
            triangles.Add(left[1] + firstIndex);
            triangles.Add(left[2] + firstIndex);
        }
        return triangles.ToArray();
    }

    private static float Area(Vector3[] v)
    {
        float area = 0f;
        for (int i = 0, j = v.Length - 1; i < v.Length; j = i++)
            area += v[j].x * v[i].y - v[i].x * v[j].y;
        return area * 0.5f;
    }

    private static float Cross(Vector3 a, Vector3 b, Vector3 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private static bool IsEar(Vector3[] v, List<int> left, int prev, int cur, int next, float orientation)
    {
        // A reflex or straight corner is not an ear.
        if (Cross(v[prev], v[cur], v[next]) * orientation <= 0f)
            return false;
        foreach (int p in left)
        {
            if (p == prev || p == cur || p == next)
                continue;
            // Each >= 0 counts a point on an edge as inside, so such a point also blocks the ear.
            if (Cross(v[prev], v[cur], v[p]) * orientation >= 0f
                && Cross(v[cur], v[next], v[p]) * orientation >= 0f
                && Cross(v[next], v[prev], v[p]) * orientation >= 0f)
                return false;
        }
        return true;
    }
}
