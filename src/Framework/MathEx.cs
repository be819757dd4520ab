using UnityEngine;

public static class MathEx
{
    // The angle (radians, from the x axis) of the line from a to b.
    public static float AngleForLine(Vector3 a, Vector3 b)
    {
        return Mathf.Atan2(b.y - a.y, b.x - a.x);
    }
}
