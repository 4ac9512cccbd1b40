/*
 * Builds a line object from a "DirectionLine" geometry. LoadObject turns each coordinate pair into
 * a world position on the terrain and keeps the result in Points. CreateGameObject hands Points to
 * TrackBuilder, and the camera methods frame them. SetMode ignores every mode.
 */
using SimpleJSON;
using UnityEngine;

// Tracé d'une direction de ligne de transport (géométrie "DirectionLine", coordonnées Lambert-93), construit comme une Track
public class DirectionLine : MapObject
{
    public Vector3[] Points { get; set; }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        // Accepts the type either inside the geometry object or at the root.
        return pRoot[cGeometryTag][cTypeTag].Value == "DirectionLine" || pRoot[cTypeTag].Value == "DirectionLine";
    }

    public override void LoadObject(JSONNode pRoot)
    {
        JSONNode lCoords = pRoot[cCoordinatesTag];
        // Only the first two values of each coordinate are read; the height comes from projecting
        // onto the terrain.
        GPSCoords[] lPoints = new GPSCoords[lCoords.Count];
        for (int i = 0; i < lPoints.Length; i++)
        {
            lPoints[i] = new GPSCoords(lCoords[i][0].AsFloat, lCoords[i][1].AsFloat);
        }
        Points = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(BaseApplication.GetInstance().CoordSystem.GPSToWorld(lPoints));
    }

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        // Built once; later calls return the same object and keep the first module.
        if (mGO == null)
        {
            RefModule = pModule;
            mGO = TrackBuilder.CreateTrack(Points, mStyle, Data.Url);
            // Links the selectable component, even an inactive one, back to this object so that a
            // pick resolves to it.
            mGO.GetComponentInChildren<PritetroSelectable>(true).mapObj = this;
        }
        return mGO;
    }

    public override void SetMode(int mode) { }

    public override Vector3 GetCamPositionToViewObject()
    {
        return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(Points);
    }

    public override Vector3 GetCamPositionToViewObject(string url)
    {
        // A non-empty url known to POVModule gives a view of that position at the configured
        // distance. Otherwise the whole line is framed.
        if (url != "")
        {
            POVModule Mod;
            BaseApplication.GetModule<POVModule>(out Mod);
            Vector3 p;
            if (Mod.GetPosForURL(url, out p))
            {
                return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(p, ConfigurationManager.GetPOVDist());
            }
        }
        return GetCamPositionToViewObject();
    }
}
