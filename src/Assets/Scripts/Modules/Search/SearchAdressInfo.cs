/*
 * Read-only record for one search result, holding a name, id, type, list of modes and GPS
 * position. The constructor reads the result kind from a string, and ToString gives a multi-line
 * text form.
 */
using UnityEngine;
using System;

public class SearchAdressInfo
{
    public enum TypeInfo
    {
        StopArea = 0,
        Address = 1,
        Unknown = -1
    }

    public readonly string Name;
    public readonly string Id;
    public readonly string Type;
    public readonly string[] Mode;
    public readonly Vector2 GpsCoord;
    public readonly TypeInfo Info;

    public SearchAdressInfo(string pName, string pId, string pType, string[] pMode, Vector2 pGPS, string typeInfo)
    {
        Name = pName;
        Type = pType;
        Id = pId;
        Mode = pMode;
        GpsCoord = pGPS;

        // Only the exact upper-case strings ADDRESS and STOPAREA are recognised; any other value,
        // including null, gives Unknown.
        switch (typeInfo)
        {
            case "ADDRESS":
                Info = TypeInfo.Address;
                break;
            case "STOPAREA":
                Info = TypeInfo.StopArea;
                break;
            default:
                Info = TypeInfo.Unknown;
                break;
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("Name : " + Name + "\n");
        builder.Append("Id : " + Id + "\n");
        builder.Append("Type : " + Type + "\n");
        builder.Append("Mode :\n");
        // A null Mode array still prints the heading, with no entries under it.
        if (Mode != null)
        {
            foreach (var m in Mode)
            {
                builder.Append(m + "\n");
            }
        }
        builder.Append(string.Format("GpsCoord : {0}\n", GpsCoord));
        return builder.ToString();
    }
}
