/*
 * Handles a point feature with several locations sharing one style. LoadObject reads the
 * coordinate list and projects it onto the terrain, CreateGameObject places one billboard marker
 * per location under a common parent, and the selection methods swap every marker's texture
 * together. The optional poi_color entry tints the markers, and that color is kept in baseColor so
 * deselection can restore it.
 */
using SimpleJSON;
using UnityEngine;

public class MultiPointStyle : PointStyle {   
    public override string GetRefClassName() { return "MultiPoint"; }

    public MultiPointStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    /// <summary>
    /// Style key whose color, when present, tints each marker.
    /// </summary>
    public static MultiPointStyle poi_color = new MultiPointStyle("MultiPoint_poi_color", InfosType.Color, "Couleur appliqué sur le poi");
}

public class MultiPoint : Point
{
    /// <summary>
    /// Terrain-projected world positions, one per marker, set by LoadObject or directly by the
    /// second constructor.
    /// </summary>
    public Vector3[] MultiWorldCoordinates { get; set; }
    public GPSCoords[] MultiGPSCoord { get; set; }

    public MultiPoint() { }
    /// <summary>
    /// Takes already computed world positions and so skips LoadObject; the style comes from the
    /// node's world style.
    /// </summary>
    public MultiPoint(DataNode pNode, Vector3[] pWorldPosition) 
    {
        MultiWorldCoordinates = pWorldPosition;
        Data = pNode;
        mStyle = Data.Behaviour.WorldStyle;
    }
    public override void LoadObject(JSONNode lRoot)
    {
        // One GPSCoords per coordinate entry, read as a two-float pair; the whole array is then
        // converted and projected in one batch.
        MultiGPSCoord = new GPSCoords[lRoot[cCoordinatesTag].Count];
        for (int i = 0; i < MultiGPSCoord.Length; i++)
        {
            MultiGPSCoord[i] = new GPSCoords(lRoot[cCoordinatesTag][i][0].AsFloat, lRoot[cCoordinatesTag][i][1].AsFloat);
        }

        MultiWorldCoordinates = BaseApplication.GetInstance().CoordSystem.GPSToWorld(MultiGPSCoord);
        MultiWorldCoordinates = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(MultiWorldCoordinates);
    }
    GameObject[] mPOIGOs;
    Color baseColor = Color.white;
    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        if (mGO == null)
        {
            // Markers are kept so every selection method can reach each one; they are created only
            // on the first call.
            mPOIGOs = new GameObject[MultiWorldCoordinates.Length];
            RefModule = pModule;
            mGO = new GameObject("MultiPoint_" + Data.Id);
            for (int i = 0; i < MultiWorldCoordinates.Length; ++i)
            {
                mPOIGOs[i] = GameObject.Instantiate(Resources.Load("billPOI")) as GameObject;
                mPOIGOs[i].GetComponentInChildren<PritetroSelectable>().mapObj = this;
                mPOIGOs[i].name = Data.Name;
                // baseColor stays white unless the style defines poi_color.
                if (Data.Behaviour.WorldStyle.InfoExist(MultiPointStyle.poi_color))
                {
                    baseColor = Data.Behaviour.WorldStyle.GetColor(MultiPointStyle.poi_color);
                    mPOIGOs[i].GetComponentInChildren<Renderer>().material.color = baseColor;
                }

                mPOIGOs[i].transform.position = MultiWorldCoordinates[i];
                mPOIGOs[i].transform.parent = mGO.transform;

            }
            // Sets the first texture through SetMode; unless POIMode.selected equals 0, that is
            // the unselected POI texture.
            SetMode(0);
        }
        return mGO;
    }

    /// <summary>
    /// Selected look uses the selected texture with a white tint, which hides the poi_color tint
    /// until SetImageUnselected restores baseColor.
    /// </summary>
    public override void SetImageSelected()
    {
        if (mStyle != null)
        {
            for (int i = 0; i < mPOIGOs.Length; ++i)
            {
                mPOIGOs[i].GetComponentInChildren<MeshRenderer>().material.mainTexture = mStyle.GetTexture2D(PointStyle.POI_Selected, FilterMode.Point, TextureWrapMode.Repeat);
                mPOIGOs[i].GetComponentInChildren<MeshRenderer>().material.color = Color.white;
            }
        }
    }

    public override void SetImageUnselected()
    {
        if (mStyle != null)
        {
            for (int i = 0; i < mPOIGOs.Length; ++i)
            {
                mPOIGOs[i].GetComponentInChildren<MeshRenderer>().material.mainTexture = mStyle.GetTexture2D(PointStyle.POI, FilterMode.Point, TextureWrapMode.Repeat);
                mPOIGOs[i].GetComponentInChildren<MeshRenderer>().material.color = baseColor;
            }
        }
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        return pRoot[cTypeTag].Value == "MultiPoint";
    }

    /// <summary>
    /// Swaps textures only, leaving tints unchanged; it warns and returns when there is no style or
    /// no built object.
    /// </summary>
    public override void SetMode(int mode)
    {
        if (mStyle == null)
        {
            Debug.LogWarning(string.Format("The data named {0} (id:{1}) has not style", Data.Name, Data.Id));
            return;
        }

        if (mGO == null)
        {
            Debug.LogWarning(string.Format("The data named {0} (id:{1}) hasn\'t gameObject created", Data.Name, Data.Id));
            return;
        }

        if (mode == (int)POIMode.selected)
        {
            for (int i = 0; i < mPOIGOs.Length; ++i)
            {
                mPOIGOs[i].GetComponentInChildren<MeshRenderer>().material.mainTexture = mStyle.GetTexture2D(PointStyle.POI_Selected, FilterMode.Point, TextureWrapMode.Repeat);
            }
        }
        else
        {
            for (int i = 0; i < mPOIGOs.Length; ++i)
            {
                mPOIGOs[i].GetComponentInChildren<MeshRenderer>().material.mainTexture = mStyle.GetTexture2D(PointStyle.POI, FilterMode.Point, TextureWrapMode.Repeat);
            }
        }
    }
    public override Vector3 GetCamPositionToViewObject()
    {
         CameraManager camMng = BaseApplication.GetInstance().CameraMgr;
         // Frames all marker positions at once.
         return camMng.CenteringCoordsOn(MultiWorldCoordinates);
    }
}
