/*
 * Parses a Polygon or MultiPolygon coordinate node into rings of world positions dropped onto the
 * terrain, and handles the zone's selection and camera framing. LoadObject fills PointsList
 * through ConvertAllPoint, which hands each ring to ConvertPoint. GetCamPositionToViewObject reads
 * PointsList, so LoadObject must run before it. CreateGameObject only stores the module, which
 * SetMode later casts to ZoneModule.
 */
using SimpleJSON;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Zone : MapObject
{
    public float minAltitude;
    public float maxAltitude;
    public int colorIndex;
    public List<List<Vector3>> PointsList { get; protected set; }

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        RefModule = pModule;

        return null;
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        return pRoot[cTypeTag].Value == "MultiPolygon" || pRoot[cTypeTag].Value == "Polygon";
    }

    public override void LoadObject(JSONNode pRoot)
    {
        PointsList = ConvertAllPoint(pRoot);
    }

    protected List<List<Vector3>> ConvertAllPoint(JSONNode pRoot)
    {
        JSONNode nodeCoordArr = pRoot[cCoordinatesTag];
        List<List<Vector3>> result = new List<List<Vector3>>();
        float tmpFloat;

        // Parsing of lines and areas with same method as multi-lines / multi-areas are more complex.
        if (float.TryParse((string)nodeCoordArr[0][0][0][0], NumberStyles.Float, CultureInfo.InvariantCulture, out tmpFloat))
        {
            // Coordinates nested four deep (polygons, rings, points, values) put the rings of
            // every polygon into one flat list, so polygon boundaries are not kept.
            for (int i = 0; i < nodeCoordArr.Count; i++)
                for (int j = 0; j < nodeCoordArr[i].Count; j++)
                    result.Add(ConvertPoint(nodeCoordArr[i][j]));

            return result;
        }

        // Otherwise each entry is taken as one ring of positions.
        for (int i = 0; i < nodeCoordArr.Count; i++)
        {
            result.Add(ConvertPoint(nodeCoordArr[i]));
        }
            
        return result;
    }

    protected List<Vector3> ConvertPoint(JSONNode lCoordNode)
    {
        ICoordinatesSystem lCoordSyst = BaseApplication.GetInstance().CoordSystem;
        IWorldManager wm = BaseApplication.GetInstance().WorldMng;
        GPSCoords[] tmpArr = new GPSCoords[lCoordNode.Count];

        // Only the first two values of each position are read; any third value is ignored.
        for (int i = 0; i < lCoordNode.Count; i++)
            tmpArr[i] = new GPSCoords(lCoordNode[i][0].AsFloat, lCoordNode[i][1].AsFloat);

        // Positions go to world space, then get their height from the terrain.
        List<Vector3> lRes = wm.VerticalProjectPositionsOnTerrain(lCoordSyst.GPSToWorld(tmpArr)).ToList<Vector3>();
        // A ring of more than three points is closed by repeating its first point when the ends
        // differ. For example, A,B,C,D becomes A,B,C,D,A, while three or fewer points stay open.
        if (lRes.Count > 3)
            if (lRes[0] != lRes[lRes.Count - 1])
                lRes.Add(lRes[0]);
        return lRes;
    }

    public override void SetMode(int mode)
    {
        ZoneModule m = RefModule as ZoneModule;

        // Mode 0 removes this zone's Data from the selection and 1 adds it; other values do
        // nothing.
        switch (mode)
        {
            case 0:
                m.RemoveZoneSelected(Data);
                break;

            case 1:
                m.AddZoneSelected(Data);
                break;

            default:
                break;
        }
    }

    public override Vector3 GetCamPositionToViewObject(string url)
    {
        POVModule m;

        // A non-empty url with a stored view position frames that position at the configured
        // distance; otherwise the whole zone is framed.
        if (url != "")
        {
            BaseApplication.GetModule(out m);

            Vector3 pos;
            if (m.GetPosForURL(url, out pos))
                return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(pos, ConfigurationManager.GetPOVDist());
        }

        return GetCamPositionToViewObject();
    }

    //OVERRIDE GameObject
    public override Vector3 GetCamPositionToViewObject()
    {
        // All rings are joined so the camera centres on every point of the zone.
        List<Vector3> lstTmp = new List<Vector3>();
        for (int i = 0; i < PointsList.Count; i++)
            lstTmp.AddRange(PointsList[i]);

        return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(lstTmp);
    }
}
