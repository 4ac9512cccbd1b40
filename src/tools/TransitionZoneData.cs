/*
 * Keeps a zone's rings with its ident and colour and computes their horizontal bounding box in x
 * and z when built; y plays no part. Bounds start at ±1e8 so the first point replaces them. With
 * no points, xmin stays above xmax. The list is kept by reference, so later edits leave the bounds
 * stale.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneDataAndMinMax
{
    public List<List<Vector3>> listOfListOfPoints;
    public ushort identNumber;

    // arbitrary colors
    public int colorIndex = 4;

    public float xmin = 1e+8f;
    public float zmin = 1e+8f;
    public float xmax = -1e+8f;
    public float zmax = -1e+8f;

    public ZoneDataAndMinMax(List<List<Vector3>> listOfListOfPoints, ushort identNumber, int colorIndex)
    {
        this.listOfListOfPoints = listOfListOfPoints;
        this.identNumber = identNumber;
        this.colorIndex = colorIndex;

        for (int i=0; i< listOfListOfPoints.Count; i++) // norm of outer, norm of holes, norm of holes, etc...
        for (int j = 0; j < listOfListOfPoints[i].Count; j++) // the points
        {
            Vector3 tempVec3 = new Vector3(listOfListOfPoints[i][j].x, 0.0f, listOfListOfPoints[i][j].z);
            this.xmin = Mathf.Min(this.xmin, tempVec3.x);
            this.zmin = Mathf.Min(this.zmin, tempVec3.z);
            this.xmax = Mathf.Max(this.xmax, tempVec3.x);
            this.zmax = Mathf.Max(this.zmax, tempVec3.z);
        }
    }
}
