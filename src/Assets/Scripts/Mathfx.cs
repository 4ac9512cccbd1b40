/*
 * Static easing and geometry helpers. Each easing function bends a 0..1 progress value along a
 * curve, then interpolates from start to end. The Vector2 and Vector3 overloads apply the float
 * version to each component. The point-to-line helpers project onto lines and segments.
 * GetNearestPoint walks a polyline through ProjectPointOnLineSegment, which uses
 * PointOnWhichSideOfLineSegment to clamp to the segment ends.
 */
using UnityEngine;

public sealed class Mathfx
{
    public static float Hermite(float start, float end, float value)
    {
        // The ease is 3v²−2v³, which is flat at both ends. For v=0.5 it gives 0.5. Mathf.Lerp
        // clamps the eased value to 0..1.
        float lEased = value * value * (3f - 2f * value);
        return Mathf.Lerp(start, end, lEased);
    }

    public static Vector2 Hermite(Vector2 start, Vector2 end, float value)
    {
        return new Vector2(Hermite(start.x, end.x, value), Hermite(start.y, end.y, value));
    }

    public static Vector3 Hermite(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Hermite(start.x, end.x, value), Hermite(start.y, end.y, value), Hermite(start.z, end.z, value));
    }

    public static float Sinerp(float start, float end, float value)
    {
        // This curve starts fast and ends slow. For v=0.5 it gives sin(π/4)≈0.707.
        float lEased = Mathf.Sin(value * Mathf.PI * 0.5f);
        return Mathf.Lerp(start, end, lEased);
    }

    public static Vector2 Sinerp(Vector2 start, Vector2 end, float value)
    {
        return new Vector2(Sinerp(start.x, end.x, value), Sinerp(start.y, end.y, value));
    }

    public static Vector3 Sinerp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Sinerp(start.x, end.x, value), Sinerp(start.y, end.y, value), Sinerp(start.z, end.z, value));
    }

    public static float Coserp(float start, float end, float value)
    {
        // This curve starts slow and ends fast. For v=0.5 it gives 1−0.707≈0.293.
        float lEased = 1f - Mathf.Cos(value * Mathf.PI * 0.5f);
        return Mathf.Lerp(start, end, lEased);
    }

    public static Vector2 Coserp(Vector2 start, Vector2 end, float value)
    {
        return new Vector2(Coserp(start.x, end.x, value), Coserp(start.y, end.y, value));
    }

    public static Vector3 Coserp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Coserp(start.x, end.x, value), Coserp(start.y, end.y, value), Coserp(start.z, end.z, value));
    }

    public static float Berp(float start, float end, float value)
    {
        // value is clamped, so the ends map exactly: at 0 both terms are 0, and at 1 the wave is
        // multiplied by 0 and the scale is 1. In between the curve overshoots. For v=0.5,
        // lWave≈0.157, which gives (0.157+0.5)×1.6≈1.05. The unclamped formula on the last line
        // keeps that overshoot past end.
        value = Mathf.Clamp01(value);
        float lWave = Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f);
        value = (lWave + value) * (1f + 1.2f * (1f - value));
        return start + (end - start) * value;
    }

    public static Vector2 Berp(Vector2 start, Vector2 end, float value)
    {
        return new Vector2(Berp(start.x, end.x, value), Berp(start.y, end.y, value));
    }

    public static Vector3 Berp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Berp(start.x, end.x, value), Berp(start.y, end.y, value), Berp(start.z, end.z, value));
    }

    public static float SmoothStep(float x, float min, float max)
    {
        // The result is a 0..1 ratio, not a value rescaled into min..max. For x=5, min=0 and
        // max=10, the ratio is 0.5 and the result is 0.5.
        x = Mathf.Clamp(x, min, max);
        float lRatio = (x - min) / (max - min);
        return -2f * lRatio * lRatio * lRatio + 3f * lRatio * lRatio;
    }

    public static Vector2 SmoothStep(Vector2 vec, float min, float max)
    {
        return new Vector2(SmoothStep(vec.x, min, max), SmoothStep(vec.y, min, max));
    }

    public static Vector3 SmoothStep(Vector3 vec, float min, float max)
    {
        return new Vector3(SmoothStep(vec.x, min, max), SmoothStep(vec.y, min, max), SmoothStep(vec.z, min, max));
    }

    public static float Lerp(float start, float end, float value)
    {
        // This lerp is unclamped, so values outside 0..1 extrapolate. For start 0, end 10 and
        // value 2, the result is 20.
        return (1f - value) * start + value * end;
    }

    public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        // The projection is onto the infinite line, so the result can lie beyond either end.
        Vector3 lDirection = Vector3.Normalize(lineEnd - lineStart);
        float lProjected = Vector3.Dot(point - lineStart, lDirection);
        return lineStart + lProjected * lDirection;
    }

    public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 lSegment = lineEnd - lineStart;
        Vector3 lDirection = Vector3.Normalize(lSegment);
        float lProjected = Vector3.Dot(point - lineStart, lDirection);
        // The projected distance is clamped to 0..segment length, so the result stays on the
        // segment.
        return lineStart + Mathf.Clamp(lProjected, 0f, Vector3.Magnitude(lSegment)) * lDirection;
    }

    public static float Bounce(float x)
    {
        // Abs keeps the result non-negative, and the (1−x) factor shrinks the bounces to zero at
        // x=1.
        return Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
    }

    public static Vector2 Bounce(Vector2 vec)
    {
        return new Vector2(Bounce(vec.x), Bounce(vec.y));
    }

    public static Vector3 Bounce(Vector3 vec)
    {
        return new Vector3(Bounce(vec.x), Bounce(vec.y), Bounce(vec.z));
    }

    public static bool Approx(float val, float about, float range)
    {
        // The test is strict, so a difference exactly equal to range fails.
        return Mathf.Abs(val - about) < range;
    }

    public static bool Approx(Vector3 val, Vector3 about, float range)
    {
        // Comparing squared lengths gives the same result as comparing distances, without a square
        // root.
        return (val - about).sqrMagnitude < range * range;
    }

    // Lerp between two angles in degrees, going the shortest way around
    public static float Clerp(float start, float end, float value)
    {
        // The result is not wrapped. For start 350 and end 10, the first branch gives
        // 350+20×value, which is 360 at value 0.5. For start 10 and end 350, the second branch
        // gives 10−20×value, which is 0 at value 0.5.
        float lMin = 0f;
        float lMax = 360f;
        float lHalf = Mathf.Abs((lMax - lMin) / 2f);
        float lResult;
        float lDiff;
        if (end - start < -lHalf)
        {
            lDiff = (lMax - start + end) * value;
            lResult = start + lDiff;
        }
        else if (end - start > lHalf)
        {
            lDiff = -(lMax - end + start) * value;
            lResult = start + lDiff;
        }
        else
        {
            lResult = start + (end - start) * value;
        }
        return lResult;
    }

    private static float SqrDistance(ref Vector3 p1, ref Vector3 p2)
    {
        float lDx = p2.x - p1.x;
        float lDy = p2.y - p1.y;
        float lDz = p2.z - p1.z;
        return lDx * lDx + lDy * lDy + lDz * lDz;
    }

    /// <summary>
    /// pLine needs at least one point. With a single point the loop does not run, so that point
    /// comes back with sqrDist still at float.MaxValue. On ties the earlier segment wins, because
    /// the comparison is strict.
    /// </summary>
    public static Vector3 GetNearestPoint(Vector3 pPoint, Vector3[] pLine, out float sqrDist)
    {
        sqrDist = float.MaxValue;
        Vector3 lNearest = pLine[0];
        for (int i = 0; i < pLine.Length - 1; i++)
        {
            Vector3 lCandidate = ProjectPointOnLineSegment(pLine[i], pLine[i + 1], pPoint);
            float lSqrDist = SqrDistance(ref pPoint, ref lCandidate);
            if (lSqrDist < sqrDist)
            {
                sqrDist = lSqrDist;
                lNearest = lCandidate;
            }
        }
        return lNearest;
    }

    // B is the direction of the line
    public static Vector3 ProjectPointOnLine(Vector3 A, Vector3 B, Vector3 P)
    {
        // B must be unit length for the result to be the true projection;
        // ProjectPointOnLineSegment passes a normalized direction.
        float lDistance = Vector3.Dot(P - A, B);
        return A + B * lDistance;
    }

    public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 lSegment = linePoint2 - linePoint1;
        Vector3 lProjected = ProjectPointOnLine(linePoint1, lSegment.normalized, point);

        // PointOnWhichSideOfLineSegment returns only 0, 1 or 2 here, so a projection past either
        // end snaps to that endpoint.
        switch (PointOnWhichSideOfLineSegment(linePoint1, linePoint2, lProjected))
        {
            case 0:
                return lProjected;
            case 1:
                return linePoint1;
            case 2:
                return linePoint2;
            default:
                return Vector3.zero;
        }
    }

    // 0: on the segment, 1: before A, 2: after B
    public static int PointOnWhichSideOfLineSegment(Vector3 A, Vector3 B, Vector3 P)
    {
        // A positive dot product means P lies ahead of A. Comparing lengths then tells whether it
        // passed B, which is valid because the callers pass points already on the line. P equal to
        // A gives a dot product of 0 and so returns 1.
        Vector3 lSegment = B - A;
        Vector3 lToPoint = P - A;
        if (Vector3.Dot(lToPoint, lSegment) > 0f)
        {
            if (lToPoint.sqrMagnitude <= lSegment.sqrMagnitude)
                return 0;
            return 2;
        }
        return 1;
    }
}
