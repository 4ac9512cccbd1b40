/*
 * Geometry on the XZ plane for zones and polylines, using the Y axis only as the "up" for
 * cross-product signs. InsideShape tests whether a point is in a zone by counting edge crossings
 * of a ray toward +X, with HorizRightIntersects deciding each edge. The two Douglas-Peucker
 * variants simplify polylines, one by distance tolerance and one by a point budget; both rank
 * points by their XZ distance from a chord. GetCentroidAndMaxRadius summarises points as a
 * bounding-box centre and radius, and the two comparers order points by x or z.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;





public static class Geometry
{
    /// <summary>
    /// Each inner list is a polyline whose consecutive points form edges. A ring is closed only if
    /// its last point repeats the first. Counting across all rings follows the even-odd rule, so a
    /// point inside an inner ring nested in an outer one comes out outside.
    /// </summary>
    public static bool InsideShape(Vector3 p, List<List<Vector3>> zone, bool debug = false)
    {
        List<List<Vector3>> lSides = zone;

        bool lReturn = false;
        Vector3 lPointAhead = new Vector3(100000000f, 0f, p.z);
        int lCount = 0;
        for (var lInd = 0; lInd < lSides.Count; lInd++)
        {
            for (var lSeg = 0; lSeg < lSides[lInd].Count - 1; lSeg++)
            {
                bool lIntersects = Intersects(p, lPointAhead, lSides[lInd][lSeg], lSides[lInd][lSeg + 1]);
                bool lIntHorizRay = HorizRightIntersects(p, lSides[lInd][lSeg], lSides[lInd][lSeg + 1]);
                if (lIntHorizRay)
                {
                    if (p == new Vector3(175, 0, 58))
                    {
                        Vector3 lInter = GetIntersectionVector3(p, lPointAhead, lSides[lInd][lSeg], lSides[lInd][lSeg + 1]);
                        GameObject lPoint = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        lPoint.transform.position = lInter + Vector3.up * 60;
                    }
                    lCount++;
                }
                else if (debug && lIntersects)
                    lIntHorizRay = HorizRightIntersects(p, lSides[lInd][lSeg], lSides[lInd][lSeg + 1], debug);
            }
        }
        // An odd count means inside. A point inside a square crosses one edge, which gives 1 and
        // so true.
        lReturn = lCount % 2 != 0;
        return lReturn;
    }

    public static Vector3? GetRayPlaneIntersectionPoint(Vector3 planePoint, Vector3 planeNormal, Vector3 rayOrigin, Vector3 rayDirection)
    {
        // The direction is normalized so that t is a distance along the ray. A ray parallel to the
        // plane yields null, and a negative t still returns a point behind the origin.
        rayDirection = rayDirection.normalized;
        double denom = Vector3.Dot(planeNormal,rayDirection);
        if ( denom == 0.0f)
            return null;
        float t = (Vector3.Dot(planeNormal,planePoint) - Vector3.Dot(planeNormal,rayOrigin)) / Vector3.Dot(planeNormal,rayDirection);

        return rayOrigin + rayDirection * t;
    }

    public static bool InsideAABB(Vector3 p, float l, float r, float t, float b)
    {
        // The bounds are strict and lie on the XZ plane, with t and b bounding z; t must exceed b
        // for any point to pass. Points on an edge are outside.
        return p.x > l && p.x < r && p.z > b && p.z < t;
    }

    public static bool Intersects(Vector3 I, Vector3 J, Vector3 A, Vector3 B)
    {//https://stackoverflow.com/questions/2049519/how-to-determine-if-two-line-segments-intersect-in-a-3d-space
        // Only the Y component of each cross product is used, so both segments are tested as their
        // XZ shadows. Each segment must have the other's endpoints on opposite sides of its line,
        // or on it, since a product of 0 passes.
        Vector3 horiz = new Vector3(0, 1, 0);

        Vector3 IJ = J - I;
        Vector3 BA = B - A;
        Vector3 CA = I - A;
        Vector3 DA = J - A;
        Vector3 AC = I - B;

        bool result1;
        Vector3 cross = Vector3.Cross(IJ.normalized, (-CA).normalized);

        // When an endpoint lies exactly on line IJ, its cross product is zero. That endpoint is
        // nudged 0.001 along z, and the nudged vectors feed both tests below.
        if (cross.magnitude == 0)
        {
            BA = B - (A + new Vector3(0, 0, 0.001f));
            CA = I - (A + new Vector3(0, 0, 0.001f));
            DA = J - (A + new Vector3(0, 0, 0.001f));
        }

        cross = Vector3.Cross(IJ.normalized, (-AC).normalized);
        if (cross.magnitude == 0)
        {
            BA = (B + new Vector3(0, 0, 0.001f)) - A;
            AC = I - (B + new Vector3(0, 0, 0.001f));
        }
        bool result = Vector3.Dot(Vector3.Cross(IJ, -CA), horiz) *
               Vector3.Dot(Vector3.Cross(IJ, -AC), horiz) <= 0f;
        result1 = Vector3.Dot(Vector3.Cross(BA, CA), horiz) *
               Vector3.Dot(Vector3.Cross(BA, DA), horiz) <= 0f;

        return result && result1;

    }


    //https://rosettacode.org/wiki/Find_the_intersection_of_two_lines#C
    public static Vector3 GetIntersectionVector3(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
    {

        Vector3 Va = new Vector3(B.x - A.x, 0f, B.z - A.z); // B-A in original
        Vector3 Vb = new Vector3(D.x - C.x, 0f, D.z - C.z); // D-C in original

        float ua = 0;

        // This is the 2D cross product of the two directions on XZ. When it is zero the lines are
        // parallel, ua stays 0, and C is returned.
        float uDenominator = Va.x * Vb.z - Va.z * Vb.x;

        if (uDenominator != 0f)
        {
            ua = (Va.x * A.z - Va.x * C.z - Va.z * A.x + Va.z * C.x) / uDenominator;
        }
        // Vb has zero y, so the returned point keeps C's height.
        return C + ua * Vb;
    }

    /// <summary>
    /// Tests whether a ray from p toward +X crosses edge ab on the XZ plane. The z test is
    /// half-open (min &lt; p.z ≤ max), so a vertex exactly at the ray's height is counted for only
    /// one of its two edges. Horizontal edges never count.
    /// </summary>
    public static bool HorizRightIntersects(Vector3 p, Vector3 a, Vector3 b, bool debug = false)
    {
        float minabz = Mathf.Min(a.z, b.z);
        float maxabz = Mathf.Max(a.z, b.z);

        if ((minabz < p.z) && (maxabz >= p.z))
        {
            float minabx = Mathf.Min(a.x, b.x);
            float maxabx = Mathf.Max(a.x, b.x);


            // An edge entirely to the right of p must cross the ray.
            if (minabx > p.x)
            {
                if (debug)
                {
                    Debug.LogError("minabx > p.x : " + minabx + " > " + p.x);
                }
                return true;
            }
            else
            {
                // An edge entirely to the left of p, or ending at its x, cannot cross the ray.
                if (maxabx <= p.x)
                {
                    if (debug)
                    {
                        Debug.LogError("maxabx <= p.x : " + (maxabx) + " <= " + (p.x));
                    }
                    return false;
                }
                else
                {
                    if (debug)
                    {
                        Debug.LogError("!(maxabx <= p.x) : !(" + (maxabx) + " <= " + (p.x) + ")");
                    }
                    Vector3 A, B;
                    // The lower-z endpoint is taken as A so that the sign test below does not
                    // depend on the edge's direction.
                    if (a.z <= b.z)
                    {
                        A = a;
                        B = b;
                    }
                    else
                    {
                        if (debug)
                        {
                            Debug.LogError("a / b inversion");
                        }
                        A = b;
                        B = a;

                    }
                    // A positive result means the edge's x at p's height is greater than p.x. For
                    // A=(0,0), B=(10,10) and p=(2,5), the value is 5×10−2×10=30, which is
                    // positive, so true. For p=(8,5) it is −30, so false.
                    return Vector3.Dot(Vector3.Cross(p - A, B - A), new Vector3(0, 1, 0)) > 0;
                }
            }

        }

        if (debug)
        {
            Debug.LogError("(minabz < p.z) && (maxabz >= p.z) is false, minabz = " + minabz + ",  maxabz = " + maxabz + ", p.z = " + p.z);
        }

        return false;
    }

    // https://www.mathworks.com/matlabcentral/fileexchange/44973-douglas-peucker-algorithm?4=1
    public static List<Vector3> DouglasPeucker(List<Vector3> points, int startIndex, int lastIndex, float epsilon)
    {
        float maxDistance = 0f;
        int index = startIndex;
        Vector3 P;
        for(int i = index+1;i<lastIndex;i++)
        {
            P = points[i];
            float distance = PointLineDistance(P,points[startIndex],points[lastIndex]);

            if (distance > maxDistance)
            {
                index = i;
                maxDistance = distance;
            }
         }
        List<Vector3> resPointsSimplified = new List<Vector3>();
        if (maxDistance > epsilon)
        {
            List<Vector3> listResult1 = DouglasPeucker(points, startIndex, index, epsilon);
            List<Vector3> listResult2 = DouglasPeucker(points, index, lastIndex, epsilon);

            // The first half's last point is the split point, which the second half also starts
            // with, so it is skipped here.
            for(int i = 0;i<listResult1.Count-1;i++)
            {
                resPointsSimplified.Add(listResult1[i]);
            }

            for (int i = 0; i < listResult2.Count; i++)
            {
                resPointsSimplified.Add(listResult2[i]);
            }
        }
        else
        {
            resPointsSimplified = new List<Vector3> { points[startIndex], points[lastIndex] };
        }

        return resPointsSimplified;
    }

    /// <summary>
    /// Grows a subset of indices from the two ends until it holds maxPtsNb points. Each pass adds,
    /// for every span between kept indices, the interior point farthest from that span's chord,
    /// then sorts the indices. When the list is already small enough, the input list itself is
    /// returned.
    /// </summary>
    public static List<Vector3> DouglasPeuckerMaxCnt_old(List<Vector3> points, int maxPtsNb)
    {
        if (points.Count > maxPtsNb)
        {
            List<int> resPointsIndices = new List<int>();
            resPointsIndices.Add(0);
            resPointsIndices.Add(points.Count - 1);

            // New indices are collected here and merged after the foreach, because
            // resPointsIndices is being enumerated and cannot change mid-loop.
            List<int> argMaxi = new List<int>();

            uint cntResult = 2;

            while (cntResult < maxPtsNb)
            {
                int debugInd = -1;
                foreach (int indpoint in resPointsIndices)
                {
                    debugInd++;

                    if (debugInd == resPointsIndices.Count - 1)
                        continue;

                    int argMaxi_ = GetMaxSqrDistancePointIdxOpt(points, resPointsIndices[debugInd], resPointsIndices[debugInd + 1]);

                    if (argMaxi_ != -1)
                    {
                        argMaxi.Add(argMaxi_);
                        cntResult++;
                    }


                    if (cntResult >= maxPtsNb)
                        break;


                }
                resPointsIndices.AddRange(argMaxi);
                resPointsIndices.Sort();
                argMaxi.Clear();
            }

            List<Vector3> resPointsSimplified = new List<Vector3>(resPointsIndices.Count);
            for (int j = 0; j < resPointsIndices.Count; j++)
            {
                resPointsSimplified.Add(points[resPointsIndices[j]]);
            }

            return resPointsSimplified;
        }
        return points;
    }


    public static float PointLineDistance(Vector3 point, Vector3 start, Vector3 end)
    {
        // Identical endpoints have no line to measure from, so the plain XZ distance to start is
        // returned instead.
        if (start == end) { return Mathf.Sqrt(Mathf.Pow(point.x - start.x, 2) + Mathf.Pow(point.z - start.z, 2)); };

        // The numerator is the XZ cross product, which is twice the triangle's area; dividing by
        // the chord length gives the perpendicular distance. For a chord (0,0)→(10,0) and point
        // (5,3), this is 30/10=3.
        float num = Mathf.Abs((end.x - start.x) * (start.z - point.z) - (start.x - point.x) * (end.z - start.z));
        float den = Mathf.Sqrt((end.x - start.x) * (end.x - start.x) + (end.z - start.z) * (end.z - start.z));
        return num / den;
    }

    /// <summary>
    /// For a real chord, points are ranked by the absolute cross product, which is distance × chord
    /// length; the ordering matches ranking by distance because the chord is fixed. For a
    /// degenerate chord the squared distance is used. Because the comparison is ≥, any interior
    /// point can be chosen, even one on the chord, and ties go to the later index. The method
    /// returns -1 only when the span has no interior points.
    /// </summary>
    public static int GetMaxSqrDistancePointIdxOpt(List<Vector3> points, int startIndex, int endIndex)
    {
        if (endIndex - startIndex <= 1)
            return -1;


        Vector3 lineStart = points[startIndex];
        Vector3 lineEnd = points[endIndex];

        float vectX = lineEnd.x - lineStart.x;
        float vectZ = lineEnd.z - lineStart.z;

        float maxSqrDist = 0;
        int idxMax = -1;
        for (int i = startIndex + 1; i < endIndex; i++)
        {
            float sqrDist;
            if (lineStart.x == lineEnd.x && lineStart.z == lineEnd.z)
            {
                Vector2 diff2 = new Vector2(points[i].x - lineStart.x, points[i].z - lineStart.z);
                sqrDist = Vector2.Dot(diff2, diff2);
            }
            else
            {
                sqrDist = Mathf.Abs(vectX * (lineStart.z - points[i].z) - (lineStart.x - points[i].x) * vectZ);
            }

            if (sqrDist >= maxSqrDist)
            {
                idxMax = i;
                maxSqrDist = sqrDist;
            }
        }

        return idxMax;
    }

    // Zone as center and radius
    public static Vector3[] GetCentroidAndMaxRadius(List<Vector3> pts)
    {
        return GetCentroidAndMaxRadius(pts.ToArray());
    }
    /// <summary>
    /// The "centroid" is the centre of the axis-aligned bounding box, not the mean of the points.
    /// The radius is half the box's diagonal, returned in every component. For (0,0,0) and (4,0,2),
    /// the centre is (2,0,1) and the radius is √5≈2.24.
    /// </summary>
    public static Vector3[] GetCentroidAndMaxRadius(Vector3[] pts)
    {
        Vector3 centroid = Vector3.zero;
        float minX = float.MaxValue, maxX = float.MinValue;
        float minY = float.MaxValue, maxY = float.MinValue;
        float minZ = float.MaxValue, maxZ = float.MinValue;
        float maxRadius;
        for (int i = 0; i < pts.Length; i++)
        {

            minX = Mathf.Min(minX, pts[i].x);
            maxX = Mathf.Max(maxX, pts[i].x);

            minY = Mathf.Min(minY, pts[i].y);
            maxY = Mathf.Max(maxY, pts[i].y);

            minZ = Mathf.Min(minZ, pts[i].z);
            maxZ = Mathf.Max(maxZ, pts[i].z);
        }

        centroid = new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f);

        Vector3[] retn = { centroid, new Vector3() };

        maxRadius = (new Vector3(maxX, maxY, maxZ) - centroid).magnitude;
        retn[1] = Vector3.one * maxRadius;
        return retn;
    }
}


public class Vector3MinXComparer : IComparer<Vector3> // Yes, you can write this in 3-4 lines, but written explicitly here for readability.
{
    /// <summary>
    /// Orders points by ascending x only.
    /// </summary>
    public int Compare(Vector3 v0, Vector3 v1)
    {
        return v0.x.CompareTo(v1.x);
    }
}
public class Vector3MinZComparer : IComparer<Vector3> // Yes, you can write this in 3-4 lines, but written explicitly here for readability.
{
    /// <summary>
    /// Orders points by ascending z only.
    /// </summary>
    public int Compare(Vector3 v0, Vector3 v1)
    {
        return v0.z.CompareTo(v1.z);
    }
}
