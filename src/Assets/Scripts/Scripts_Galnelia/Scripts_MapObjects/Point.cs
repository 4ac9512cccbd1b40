/*
 * Map object for a single point of interest. LoadObject reads the GPS coordinate pair,
 * CreateGameObject instantiates the billPOI prefab once and links its selectable back to this
 * object, and SetMode swaps the billboard texture between the POI and POI_Selected styles.
 * Textures sit in a static dictionary keyed by the style's image string plus the entry's Value, so
 * Points with the same image share one loaded texture. SetMode needs both a style and a created
 * game object and logs a warning if either is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Point : MapObject
{
    /// <summary>
    /// Shared by all Points; entries are added on first use and never removed in this class.
    /// </summary>
    static Dictionary<string, Texture2D> texturePOIRefs = new Dictionary<string, Texture2D>();

    public Point()
    {
    }

    //Constructeur 
    public Point(DataNode pNode, Vector3 pWorldPosition)
    {
        // Used when the world position is already known, and takes its style from the node's world
        // style.
        WorldCoordinates = pWorldPosition;
        Data = pNode;
        mStyle = Data.Behaviour.WorldStyle;
    }

    public override void LoadObject(JSONNode lRoot)
    {
        // The world position is reset to zero, and the GPS coordinate is taken from the first two
        // values of the coordinates array.
        WorldCoordinates = new Vector3();
        GPSCoord = new GPSCoords(lRoot[cCoordinatesTag][0].AsFloat, lRoot[cCoordinatesTag][1].AsFloat);
    }

    //retourne le gameobject représentant le object3D lié à ce point
    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        if (mGO == null)
        {
            RefModule = pModule;

            mGO = GameObject.Instantiate(Resources.Load<GameObject>("billPOI"));
            // The prefab's PritetroSelectable child receives this object, so its selection refers
            // back here.
            mGO.GetComponentInChildren<PritetroSelectable>().mapObj = this;

            mGO.name = Data.Name;

            // A function node whose selectable flag is false leaves the billboard visible but not
            // clickable; without the flag the prefab's setting stays.
            if (Data != null &&
                Data.FunctionNode != null &&
                Data.FunctionNode["selectable"] != null &&
                !Data.FunctionNode["selectable"].AsBool)
            {
                mGO.GetComponentInChildren<PritetroSelectable>().isClickable = false;
            }
        }

        return mGO;
    }

    public virtual void SetImageSelected()
    {
        // The cache key is the style string for POI_Selected followed by the entry's Value, so
        // points whose styles give the same string reuse one texture.
        string lKey = mStyle.GetString(PointStyle.POI_Selected) + PointStyle.POI_Selected.Value;
        if (texturePOIRefs.ContainsKey(lKey))
        {
            (mGO.GetComponentInChildren<MeshRenderer>()).material.mainTexture = texturePOIRefs[lKey];
        }
        else
        {
            if (mStyle != null)
            {
                Debug.Log("Load : " + lKey);
                // Loads with trilinear filtering and clamp wrapping, then stores the texture for
                // later calls.
                Texture2D lTexture = mStyle.GetTexture2D(PointStyle.POI_Selected, FilterMode.Trilinear, TextureWrapMode.Clamp);
                mGO.GetComponentInChildren<MeshRenderer>().material.mainTexture = lTexture;
                texturePOIRefs.Add(lKey, lTexture);
            }
        }
    }

    public virtual void SetImageUnselected()
    {
        // Same caching path as SetImageSelected, using the POI entry instead.
        string lKey = mStyle.GetString(PointStyle.POI) + PointStyle.POI.Value;
        if (texturePOIRefs.ContainsKey(lKey))
        {
            (mGO.GetComponentInChildren<MeshRenderer>()).material.mainTexture = texturePOIRefs[lKey];
        }
        else
        {
            if (mStyle != null)
            {
                Debug.Log("Load : " + lKey);
                Texture2D lTexture = mStyle.GetTexture2D(PointStyle.POI, FilterMode.Trilinear, TextureWrapMode.Clamp);
                mGO.GetComponentInChildren<MeshRenderer>().material.mainTexture = lTexture;
                texturePOIRefs.Add(lKey, lTexture);
            }
        }
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        // Accepts either a nested geometry type or a top-level type equal to cType_Point.
        if (pRoot[cGeometryTag][cTypeTag].Value == cType_Point ||
            pRoot[cTypeTag].Value == cType_Point)
        {
            return true;
        }
        return false;
    }

    //Modifie le mode d'affichage de l'objet
    //mode = 1 -> select
    //autre mode -> unselect
    public override void SetMode(int mode)
    {
        // Both checks come before any texture work, because the image setters use the style and
        // the game object.
        if (mStyle == null)
        {
            Debug.LogWarning("The data named " + Data.Name + " (id:" + Data.Id + ") has not style");
            return;
        }

        if (mGO == null)
        {
            Debug.LogWarning("The data named " + Data.Name + " (id:" + Data.Id + ") hasn't gameObject created");
            return;
        }

        switch (mode)
        {
            case 1://SELECTED (bleu)
                SetImageSelected();
                break;

            default://UNSELECT (gris)
                SetImageUnselected();
                break;
        }
    }

    public override Vector3 GetCamPositionToViewObject()
    {
        // Centres on the stored world position at the configured point-of-view distance.
        return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(WorldCoordinates, ConfigurationManager.GetPOVDist());
    }

    public override Vector3 GetCamPositionToViewObject(string url = "")
    {
        // An empty url, or one that the POV module does not recognise, falls back to centring on
        // WorldCoordinates.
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
