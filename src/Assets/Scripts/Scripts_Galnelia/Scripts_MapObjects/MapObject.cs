/*
 * Base for every geometry shown on the map. CreateMapObject tries a fixed list of subclasses and
 * keeps the first one whose JSONNodeIsValidToCreateInstance accepts the node. It gives that object
 * the DataNode and style, then LoadObject reads the geometry. Each subclass then builds its
 * GameObject, switches display mode and gives camera positions. Show and Hide hand the work to the
 * owning module when one is set.
 */
using SimpleJSON;
using UnityEngine;

public abstract class MapObject
{
    public const string cCoordinatesTag = "coordinates";
    public const string cTypeTag = "type";
    public const string cGeometryTag = "geometry";
    public const string cType_Point = "Point";

    // Modes passés à SetMode(int)
    public static class Mode
    {
        public const int Default = 0;
        public const int Selected = 1;
    }

    protected GameObject mGO;
    protected Style mStyle;

    public DataNode Data { get; set; }
    public AMapModule RefModule { get; set; }
    public GPSCoords GPSCoord { get; set; }
    public Vector3 WorldCoordinates { get; set; }
    public bool Show3D { get; set; }
    public float LastTimeShow { get; set; }

    public GameObject gameObject
    {
        get { return mGO; }
    }

    //Crée l'objet dont la géométrie correspond au noeud, null si aucun ne correspond
    public static MapObject CreateMapObject(JSONNode pWorldNode, DataNode pNode, Style pStyle)
    {
        if (pWorldNode == null)
        {
            return null;
        }

        // Order matters: when several candidates accept a node, the earliest in this array wins
        // and the rest are discarded.
        MapObject[] lCandidates = { new Point(), new MultiPoint(), new Track(), new MultiTrack(), new Zone(), new Object3D(), new StopPoint(), new StopArea(), new DirectionLine() };
        foreach (MapObject lMapObject in lCandidates)
        {
            if (lMapObject.JSONNodeIsValidToCreateInstance(pWorldNode))
            {
                lMapObject.Data = pNode;
                // Data and style are set before LoadObject, so they are already in place while the
                // subclass loads.
                lMapObject.mStyle = pStyle;
                lMapObject.LoadObject(pWorldNode);
                return lMapObject;
            }
        }
        // Also null when no candidate accepts the node, so callers must check for null.
        return null;
    }

    public abstract bool JSONNodeIsValidToCreateInstance(JSONNode pRoot);

    public abstract void LoadObject(JSONNode pRoot);

    public abstract GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr");

    public abstract void SetMode(int mode);

    public abstract Vector3 GetCamPositionToViewObject();

    public abstract Vector3 GetCamPositionToViewObject(string url);

    public virtual void Show()
    {
        // Without an owning module, Show and Hide do nothing.
        if (RefModule != null)
        {
            RefModule.Show(Data);
        }
    }

    public virtual void Hide()
    {
        if (RefModule != null)
        {
            RefModule.Hide(Data);
        }
    }
}
