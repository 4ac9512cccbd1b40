/*
 * Shows a stop point as an instance of the StopPoint resource prefab. LoadObject stores only the
 * GPS pair and leaves WorldCoordinates at the origin, so placement and camera framing rely on the
 * position passed to the second constructor.
 */
using SimpleJSON;
using UnityEngine;


public class StopPoint : MapObject
{
    public StopPoint() { }
    public StopPoint(DataNode pNode, Vector3 pWorldPosition)
    {
        WorldCoordinates = pWorldPosition;
        Data = pNode;
        mStyle = Data.Behaviour.WorldStyle;
    }

    public override void LoadObject(JSONNode lRoot)
    {
        WorldCoordinates = new Vector3();
        GPSCoord = new GPSCoords(lRoot[cCoordinatesTag][0].AsFloat, lRoot[cCoordinatesTag][1].AsFloat);
    }

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        if (mGO == null)
        {
            mGO = GameObject.Instantiate(Resources.Load<GameObject>("StopPoint"));
            mGO.transform.position = WorldCoordinates;
            RefModule = pModule;
        }
        return mGO;
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        // Accepts StopPoint as either the geometry type or the top-level type.
        return pRoot[cGeometryTag][cTypeTag].Value == "StopPoint" || pRoot[cTypeTag].Value == "StopPoint";
    }
    public override void SetMode(int mode) { }

    public override Vector3 GetCamPositionToViewObject()
    {
        CameraManager camMng = BaseApplication.GetInstance().CameraMgr;
        return camMng.CenteringCoordsOn(WorldCoordinates, ConfigurationManager.GetPOVDist());
    }

    /// <summary>
    /// Prefers the POVModule position registered for a non-empty URL; otherwise it frames the stop
    /// itself at the configured POV distance.
    /// </summary>
    public override Vector3 GetCamPositionToViewObject(string url = "")
    {
        if (url != "")
        {
            POVModule pm;
            BaseApplication.GetModule(out pm);
            Vector3 vpos;
            if (pm.GetPosForURL(url, out vpos))
            {
                CameraManager camMng = BaseApplication.GetInstance().CameraMgr;
                return camMng.CenteringCoordsOn(vpos, ConfigurationManager.GetPOVDist());
            }
        }
        return GetCamPositionToViewObject();
    }
}
