/*
 * Map object for line-string data. LoadObject turns the coordinate array into terrain-projected
 * world points and derives length, altitude range and total climb and descent. CreateGameObject
 * builds the mesh once, or for a language other than "fr" clones the already built mesh of the
 * French node with the same id, along with its colours. SetMode recolours the mesh and its
 * children and creates or destroys a Selector preview, and the camera helpers frame the points or
 * a point of view.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections.Generic;
using SimpleJSON;
using System.Diagnostics;

public class Track : MapObject
{
    /// <summary>
    /// Total milliseconds spent in ConvertAndSimplifyPoint, added to on every call by every track.
    /// </summary>
    public static float timeToConvert;
    /// <summary>
    /// Length along the projected vertices in kilometres, set in ConvertAndSimplifyPoint: world
    /// units divided by Scale, then by 1000.
    /// </summary>
    public float Distance { get; protected set; }
    public Vector3[] Points { get; set; }
    public bool Clickable { get; protected set; }
    /// <summary>
    /// Length in metres from the stored Points, computed in LoadObject; unlike Distance it is not
    /// divided by 1000.
    /// </summary>
    public float LengthInMeters { get; protected set; }
    public bool Simulable { get; protected set; }

    //Altitude min de la piste
    public float minAltitude { get; protected set; }

    //Altitude max de la piste
    public float maxAltitude { get; protected set; }

    //Somme des dénivelés positifs
    public float CumulatedHeight_Positive { get; private set; }

    //Somme des dénivelés négatifs
    public float CumulatedHeight_Negative { get; private set; }

    /// <summary>
    /// In SetMode, selectedColor (alpha 0.3) is applied on hover, while normalColor is used for
    /// both select and unselect.
    /// </summary>
    public Color selectedColor = new Color(1f, 1f, 1f, 0.3f);
    public Color normalColor = new Color(1f, 1f, 1f, 0.8f);

    //PRIVATE
    private GameObject selector;

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        // Builds only once; later calls return the cached mGO.
        if (mGO == null)
        {
            RefModule = pModule;

            if (pLanguage != "fr")
            {
                // Reuses the French node's object when it is already built, copying its colours
                // and material colour and pointing the clone's selectable back at this instance.
                DataNode node = DataManager.GetInstance().GetNode(Data.Id, "fr");

                if (node != null && node.MapObject != null && node.MapObject.gameObject != null)
                {
                    mGO = GameObject.Instantiate(node.MapObject.gameObject);
                    mGO.name = "duplicate";
                    normalColor = (node.MapObject as Track).normalColor;
                    selectedColor = (node.MapObject as Track).selectedColor;
                    mGO.GetComponent<MeshRenderer>().material.color = node.MapObject.gameObject.GetComponent<MeshRenderer>().material.color;
                    mGO.GetComponentInChildren<PritetroSelectable>(true).mapObj = this;
                }
                else
                {
                    // No French object exists yet, so the mesh is built from this track's own
                    // world style.
                    mGO = TrackBuilder.CreateTrack(this, Data.Behaviour.WorldStyle);
                }
            }
            else
            {
                mGO = TrackBuilder.CreateTrack(this, Data.Behaviour.WorldStyle);
            }
        }

        return mGO;
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        // Only LineString entries become Tracks.
        return (pRoot[cTypeTag].Value == "LineString");
    }

    public override void LoadObject(JSONNode pRoot)
    {
        // Also sets Distance, the altitude extremes and the climb totals as side effects.
        Points = ConvertAndSimplifyPoint(pRoot);
        Clickable = true;
        Simulable = true;
        LengthInMeters = 0;

        for (int i = 1; i < Points.Length; i++)
        {
            LengthInMeters += Vector3.Distance(Points[i - 1], Points[i]);
        }

        // Dividing by Scale turns world units into metres.
        LengthInMeters /= BaseApplication.GetInstance().CoordSystem.Scale;
    }

    //Convertir le tableau de GPSCoords en tableau de Vector3 utilisable dans Unity
    protected virtual Vector3[] ConvertAndSimplifyPoint(JSONNode pRoot)
    {
        System.Diagnostics.Stopwatch sw = new Stopwatch();
        sw.Start();

        ICoordinatesSystem lCoordsSys = BaseApplication.GetInstance().CoordSystem;
        IWorldManager lWorldMgr = BaseApplication.GetInstance().WorldMng;

        JSONNode vCoords = pRoot[cCoordinatesTag];

        List<GPSCoords> coords = new List<GPSCoords>();

        //Etape 1 : suppression des doublons, de distance <= minDistance pour ne pas avoir de bug ensuite (division par 0).

        float minDistance = 1.0f;
        Vector2 newCoord = Vector2.zero;

        // Drops any point within 1 raw coordinate unit of the last kept one (compared squared), so
        // consecutive duplicates never give zero-length segments; the first point is always kept.
        for (int i = 0; i < vCoords.Count; i++)
        {
            if (i == 0)
            {
                coords.Add(new GPSCoords(vCoords[i][0].AsFloat, vCoords[i][1].AsFloat));
                continue;
            }

            newCoord.x = vCoords[i][0].AsFloat;
            newCoord.y = vCoords[i][1].AsFloat;

            Vector2 distance = coords[coords.Count - 1].ToVector2() - newCoord;

            if (distance.sqrMagnitude > minDistance * minDistance)
            {
                coords.Add(new GPSCoords(newCoord.x, newCoord.y));
            }
        }

        //Etape 2 : rendre la liste soluble en mémoire avec Unity
        while (coords.Count > 21000 /* maxVertices*/)
        {
            // Each pass keeps every other point (indices 0, 2, 4…) until at most 21000 remain, so
            // 50000 becomes 25000, then 12500.
            var simplifiedCoordList = new List<GPSCoords>();

            for (int i = 0; i < coords.Count; i += 2)
            {
                simplifiedCoordList.Add(coords[i]);
            }

            coords = simplifiedCoordList;
        };

        //Etape 3 : ajout de la 3d (projection du tracé sur le terrain)
        var mVertices = lWorldMgr.VerticalProjectPositionsOnTerrain(lCoordsSys.GPSToWorld(coords.ToArray()));

        //Etape 4 : vérification de la cohérence des données
        minAltitude = float.MaxValue;
        // The extremes start at opposite limits so the first vertex sets both.
        maxAltitude = float.MinValue;
        Distance = 0f;
        CumulatedHeight_Negative = 0;
        CumulatedHeight_Positive = 0;

        for (int i = 0; i < mVertices.Length; i++)
        {
            if (mVertices[i].y < minAltitude) { this.minAltitude = mVertices[i].y; }
            if (mVertices[i].y > maxAltitude) { this.maxAltitude = mVertices[i].y; }
            if (i != 0)
            {
                Distance += Vector3.Distance(mVertices[i - 1], mVertices[i]);
                // Climb and descent are summed separately and descent stays zero or negative;
                // heights 10, 15, 12 give +5 and -3.
                float deltaHeight = mVertices[i].y - mVertices[i - 1].y; ;
                if (deltaHeight > 0)
                {
                    CumulatedHeight_Positive += deltaHeight;
                }
                else
                {
                    CumulatedHeight_Negative += deltaHeight;
                }
            }
        }

        // World units become metres through Scale, then kilometres.
        Distance /= BaseApplication.GetInstance().CoordSystem.Scale;
        Distance /= 1000;

        // Heights and altitude extremes are turned into metres the same way.
        CumulatedHeight_Positive /= BaseApplication.GetInstance().CoordSystem.Scale;
        CumulatedHeight_Negative /= BaseApplication.GetInstance().CoordSystem.Scale;

        minAltitude /= BaseApplication.GetInstance().CoordSystem.Scale;
        maxAltitude /= BaseApplication.GetInstance().CoordSystem.Scale;

        sw.Stop();
        timeToConvert += sw.ElapsedMilliseconds;
        return mVertices;
    }

    protected float GetSpeed()
    {
        return 4.0f; //units per second;
    }

    //Modifie le mode d'affichage de l'objet
    //mode = 0 -> unselect
    //mode = 1 -> select
    //mode = 2 -> hover
    public override void SetMode(int mode)
    {
        MeshRenderer mr;
        // Mode 1 shows normalColor and adds a Selector preview, mode 2 removes the preview and
        // shows selectedColor, and any other value removes it and restores normalColor.
        switch (mode)
        {
            case 1://SELECTED
                mr = mGO.GetComponent<MeshRenderer>();
                if (mr != null)
                {
                    mr.material.color = normalColor;
                }

                // One preview per track, created on the first select and kept until a hover or
                // unselect destroys it.
                if (selector == null)
                {
                    selector = GameObject.Instantiate(Resources.Load<GameObject>("Selector"));
                    selector.GetComponent<Selector>().SetTrack(this);
                }

                // Child meshes are recoloured too, so a track made of several parts changes as
                // one.
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    mr = gameObject.transform.GetChild(i).GetComponent<MeshRenderer>();
                    if (mr != null)
                    {
                        mr.material.color = normalColor;
                    }
                }
                break;

            case 2://HOVERED
                if (selector != null)
                {
                    Object.Destroy(selector);
                    selector = null;
                }

                mr = mGO.GetComponent<MeshRenderer>();
                if (mr != null)
                {
                    mr.material.color = selectedColor;
                }

                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    mr = gameObject.transform.GetChild(i).GetComponent<MeshRenderer>();
                    if (mr != null)
                    {
                        mr.material.color = selectedColor;
                    }
                }
                break;

            default:
                //UNSELECT
                if (selector != null)
                {
                    Object.Destroy(selector);
                    selector = null;
                }

                mr = mGO.GetComponent<MeshRenderer>();
                if (mr != null)
                {
                    mr.material.color = normalColor;
                }

                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    mr = gameObject.transform.GetChild(i).GetComponent<MeshRenderer>();
                    if (mr != null)
                    {
                        mr.material.color = normalColor;
                    }
                }
                break;
        }
    }

    public override Vector3 GetCamPositionToViewObject(string url)
    {
        // An empty url skips the point-of-view lookup, and an unknown url also falls back to
        // framing the whole track.
        if (url != "")
        {
            POVModule Mod;
            BaseApplication.GetModule<POVModule>(out Mod);
            Vector3 p;
            if (Mod.GetPosForURL(url, out p))
            {
                return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(p, ConfigurationManager.GetPOVDist());
            }
            return GetCamPositionToViewObject();
        }
        return GetCamPositionToViewObject();
    }

    public override Vector3 GetCamPositionToViewObject()
    {
        // Frames every point of the track.
        return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(Points);
    }
}
