using UnityEngine;

/// <summary>
/// Math helpers that Mathf lacks.
/// </summary>
public static class MathfExt
{
    public static bool Approximately(float a, float b, float epsilon)
    {
        return Mathf.Abs(a - b) <= epsilon;
    }

    /// <summary>
    /// Takes an euler angle as Unity gives it (0..360), reads it as -180..180 and clamps it, so
    /// 350 with limits -30..60 stays -10.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// The point at weights x along a-b and y along a-c. Weights summing past 1 are folded back,
    /// so any weights in 0..1 give a point inside the triangle.
    /// </summary>
    public static Vector3 PointInTriangle(Vector3 a, Vector3 b, Vector3 c, float x, float y)
    {
        if (x + y > 1f)
        {
            x = 1f - x;
            y = 1f - y;
        }
        return a + (b - a) * x + (c - a) * y;
    }

    /// <summary>
    /// Wraps an index into 0..length-1, also from below: -1 with length 4 gives 3.
    /// </summary>
    public static int Repeat(int value, int length)
    {
        int result = value % length;
        return result < 0 ? result + length : result;
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T temp = a;
        a = b;
        b = temp;
    }
}
