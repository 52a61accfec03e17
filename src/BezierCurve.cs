/*
 * Evaluates a cubic Bezier curve between endpoints P0 and P1, with the first two entries of
 * Controls as the inner control points, and samples it into an array of points. In Classic mode
 * sampling steps the curve parameter evenly. In Even mode it first measures the curve's length
 * with a fixed number of sub-samples, then places points at roughly equal arc-length spacing.
 */
using UnityEngine;

public class BezierCurve
{
    private Vector3 p0;
    private Vector3 p1;
    private Vector3[] controls;

    public BezierCurve() { }
    public BezierCurve(Vector3 p0, Vector3 p1, params Vector3[] controls)
    {
        this.p0 = p0;
        this.controls = controls;
        this.p1 = p1;
    }

    public Vector3 P0
    {
        get { return p0; }
        set { p0 = value; }
    }

    public Vector3 P1
    {
        get { return p1; }
        set { p1 = value; }
    }

    public Vector3[] Controls
    {
        get { return controls; }
        set { controls = value; }
    }

    /// <summary>
    /// Points are filled only when Controls holds exactly two entries; for any other count the
    /// array comes back with default zero vectors.
    /// </summary>
    public Vector3[] GetPoints(int pointsCount, Distribution distribution = Distribution.Classic, int precision = 50)
    {
        var points = new Vector3[pointsCount];

        if (distribution == Distribution.Classic)
        {
            if (controls.Length == 1)
            {
            }
            else if (controls.Length == 2)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    // t goes up from 0 in steps of 1/pointsCount: 4 points give t = 0, 0.25, 0.5
                    // and 0.75.
                    var t = (float)i / pointsCount;
                    points[i] = GetPointAt(t);
                }
            }
        }
        else if (distribution == Distribution.Even)
        {
            if (controls.Length == 2)
            {
                float totalLength = 0;
                // Approximates arc length: entry i holds the straight distance between the samples
                // at (i-1)/precision and i/precision, and entry 0 stays zero.
                var segmentsLength = new float[precision];
                var lastPoint = GetPointAt(0f);
                for (int i = 1; i < segmentsLength.Length; i++)
                {
                    var point = GetPointAt((float)i / precision);
                    segmentsLength[i] = Vector3.Distance(lastPoint, point);
                    totalLength += segmentsLength[i];
                    lastPoint = point;
                }

                float desiredSegmentLength = totalLength / pointsCount;
                int prevSegment = 0;
                float currLength = 0;
                for (int i = 0; i < points.Length; i++)
                {
                    float distToCover = i * desiredSegmentLength;
                    // Walks the cumulative segment lengths forward until they reach the target
                    // distance. prevSegment keeps its value from one point to the next, so the
                    // walk never restarts.
                    while (currLength < distToCover)
                    {
                        currLength += segmentsLength[prevSegment];
                        prevSegment++;
                    }

                    // The segment count reached is turned back into a curve parameter, so spacing
                    // is only as fine as 1/precision.
                    points[i] = GetPointAt((float)prevSegment / segmentsLength.Length);
                }

            }
        }

        return points;
    }

    /// <summary>
    /// B = (1-t)^3P0 + 3*(1-t)^2*t*P1 + 3*(1-t)*t^2*P2 + t^3*P3, [0<=t<=1]
    /// </summary>
    public Vector3 GetPointAt(float t)
    {
        // The four weights (1-t)^3, 3(1-t)^2 t, 3(1-t) t^2 and t^3 always sum to 1, so t = 0
        // yields exactly P0 and t = 1 yields exactly P1.
        float invT = 1 - t;

        var tt = t * t;
        var invTT = invT * invT;
        var ttt = tt * t;
        var invTTT = invTT * invT;

        var point = invTTT * p0;
        point += 3 * invTT * t * controls[0];
        point += 3 * invT * tt * controls[1];
        point += ttt * p1;

        return point;
    }

}
