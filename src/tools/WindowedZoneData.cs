/*
 * Holds a zone's point lists with ident and colour; the constructor keeps the given list's
 * reference, so both holders share its contents.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowedZoneData
{
    public List<List<Vector3>> listOfSegList;
    public ushort identNumber;

    public int colorIndex = 4;

    public WindowedZoneData(List<List<Vector3>> listOfListOfPoints, ushort identNumber, int colorIndex)
    {
        this.listOfSegList = listOfListOfPoints;
        this.identNumber = identNumber;
        this.colorIndex = colorIndex;
    }
}
