/*
 * Places a 3D model, fully described by its style, at one GPS position. LoadObject turns the
 * coordinate pair into a terrain-projected world position. CreateGameObject builds the model from
 * the style, puts it there and applies the optional scale and position override. With a URL,
 * camera framing can use a point of view from POVModule; otherwise it centers on the object's own
 * position.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Style keys a 3D object reads, each tagged with its value type and registered under the Style
/// enumeration and MapObject menu for class Object3D.
/// </summary>
public class Object3DStyle : InfosEnum
{
    public static Object3DStyle objFile = new Object3DStyle("Object3D_objFile", InfosType.Mesh, "Réference sur le fichier obj");
    public static Object3DStyle texture = new Object3DStyle("Object3D_texture", InfosType.Image, "Texture appliquée sur l'objet");
    public static Object3DStyle scale = new Object3DStyle("Object3D_scale", InfosType.Vector3, "Echelle appliquée sur l'objet");
    public static Object3DStyle rotation = new Object3DStyle("Object3D_rotation", InfosType.Vector3, "Angles d'euler à appliquer sur l'objet");
    public static Object3DStyle overridePos = new Object3DStyle("Object3D_worldPosOverride", InfosType.Vector3, "Position forcée dans le monde unity");
    public static Object3DStyle abName = new Object3DStyle("Object3D_ab_name", InfosType.String, "Chemin de l'asset bundle");
    public static Object3DStyle ab_ObjName = new Object3DStyle("Object3D_ab_objName", InfosType.String, "Nom de l'objet dans l'asset bundle");
    public static Object3DStyle resizeWithDistance = new Object3DStyle("Object3D_resizeWithDistance", InfosType.Boolean, "si vrai, retail automatiquement l'objet en fonction de la distance");


    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override MenuType GetMenuType() { return MenuType.MapObject; }
    public override string GetRefClassName() { return "Object3D"; }

    public Object3DStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
}

public class Object3D : MapObject
{
    public float minAltitude;
    public float maxAltitude;

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        // RefModule is updated on every call, even when the object already exists.
        RefModule = pModule;
        if (mGO == null)
        {
            mGO = Style.Get3DObjectFromCompleteStyle(Data.Behaviour.WorldStyle);
            // If the style yields no model, an empty placeholder named FAIL_ plus the data name is
            // used, so callers still get a GameObject to position.
            if (mGO == null)
            {
                Debug.LogError("Fail with creation of 3D object: " + Data.Name);
                mGO = new GameObject("FAIL_" + Data.Name);
            }
            mGO.transform.position = WorldCoordinates;
            Style infos = Data.Behaviour.WorldStyle;
            if (infos.InfoExistAndNotNullOrEmpty(Object3DStyle.scale))
            {
                // The style's scale is multiplied by the coordinate-system scale: a style value of
                // (1,1,1) with Scale 2 gives (2,2,2).
                mGO.transform.localScale = BaseApplication.GetInstance().CoordSystem.Scale * infos.GetVec3(Object3DStyle.scale);
            }

            // Applied after the computed position, so an override always wins, and it is used as a
            // raw world position with no terrain projection.
            if (infos.InfoExistAndNotNullOrEmpty(Object3DStyle.overridePos))
            {
                mGO.transform.position = infos.GetVec3(Object3DStyle.overridePos);
            }
        }

        return mGO;
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        return pRoot[cTypeTag].Value == "Mesh";
    }

    public override void LoadObject(JSONNode pRoot)
    {
        WorldCoordinates = BaseApplication.GetInstance().CoordSystem.GPSToWorld(
            new GPSCoords(pRoot[cCoordinatesTag][0].AsFloat, pRoot[cCoordinatesTag][1].AsFloat));
        WorldCoordinates = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(WorldCoordinates);
    }

    //---------------------------------------
    //CAMERA
    //---------------------------------------

    public override void SetMode(int mode)
    { }

    public override Vector3 GetCamPositionToViewObject(string url)
    {
        // A non-empty URL is looked up in POVModule; if found, the camera centers there at the
        // configured POV distance, otherwise on the object itself.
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

    public override Vector3 GetCamPositionToViewObject()
    {
        CameraManager camMng = BaseApplication.GetInstance().CameraMgr;
        // Centers with a distance argument of 0, while StopArea and StopPoint pass the POV
        // distance.
        return camMng.CenteringCoordsOn(WorldCoordinates, 0);
    }

    public void Select()
    {
    }

    public void Unselect()
    {
    }
}
