using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A zone cut to a rectangular window, keeping its segment lists plus the points lying on each
/// rectangle side.
/// </summary>
public class WindowedListOfSegListPlusBorder
{
    public List<List<Vector3>> listOfSegList;
    // c'est clockwise dans le tableau, pas de random points
    public ushort identNumber;

    // arbitrary colors
    public int colorIndex = 4;

    // line 1 in gps coordinates (long lat in degrees) have the same latitude (the bottom side of the rectangle)
    public List<Vector3> pointsOnBottomSideAB;
    // line 2 in gps coordinates have the same longitude (the right side of the rectangle)
    public List<Vector3> pointsOnRightSideBC;
    // line 3 in gps coordinates have the same latitude (the top side of the rectangle)
    public List<Vector3> pointsOnTopSideCD;
    // line 4 in gps coordinates have the same longitude (the left side of the rectangle)
    public List<Vector3> pointsOnLeftSideDA;

    /// <summary>
    /// Every list starts empty, never null.
    /// </summary>
    public WindowedListOfSegListPlusBorder()
    {
        this.listOfSegList = new List<List<Vector3>>();
        this.pointsOnBottomSideAB = new List<Vector3>();
        this.pointsOnRightSideBC = new List<Vector3>();
        this.pointsOnTopSideCD = new List<Vector3>();
        this.pointsOnLeftSideDA = new List<Vector3>();
    }
}
