/*
 * Evaluates a cubic Bezier curve from four points, either stored on an instance or passed in, by
 * applying the Bernstein weights directly.
 */
using UnityEngine;

public class BezierSpline
{
    // Points on the spline + Control points:
    public Vector3[] positions;

    public BezierSpline(Vector3[] p_points)
    {
        this.positions = p_points;
    }

    /// <summary>
    /// Only positions[0] to [3] are used: 0 and 3 are the endpoints reached at t 0 and t 1, and 1
    /// and 2 pull the curve between them. t is not clamped; at t 0.5 the weights are 0.125, 0.375,
    /// 0.375 and 0.125.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        var oneMinusT = 1.0f - t;

        var oneMinusTSquare = oneMinusT*oneMinusT;
        var t2 = t*t;

        var point = (positions[0]*(oneMinusTSquare*oneMinusT)
                       + positions[1]*(3.0f*oneMinusTSquare*t)
                       + positions[2]*(3.0f*oneMinusT*t2)
                       + positions[3]*(t2*t));
        return point;
    }

    /// <summary>
    /// Same formula on a caller-supplied array, which needs at least four elements.
    /// </summary>
    public static Vector3 GetPoint(Vector3[] points, float t)
    {
        var oneMinusT = 1.0f - t;

        var oneMinusTSquare = oneMinusT*oneMinusT;
        var t2 = t*t;

        var point = (points[0]*(oneMinusTSquare*oneMinusT)
                       + points[1]*(3.0f*oneMinusTSquare*t)
                       + points[2]*(3.0f*oneMinusT*t2)
                       + points[3]*(t2*t));
        return point;
    }
}
