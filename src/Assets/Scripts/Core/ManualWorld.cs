/*
 * Serves altitude queries, terrain raycasts and GPS-to-scene conversions for a terrain loaded from
 * an asset bundle. Setup sets Scale to 1, reads the offset and starts LoadTerrain, which
 * instantiates the terrain at 1/128 scale, puts it on layer 8 and attaches a World component from
 * an assembly loaded at run time. All altitude queries end in a downward physics raycast, and the
 * two conversions share Scale and Offset.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class ManualWorld : MonoBehaviour, IWorldManager
{
    /// <summary>
    /// Null until LoadTerrain instantiates the terrain; IsReady reports exactly this.
    /// </summary>
    GameObject worldObject;

    public QuadTree Qt { get; set; }
    public float noAltitudeValue { get { return 0; } }
    public float Scale { get; set; }
    public Vector2 Offset { get; set; }


    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public void ForceUpdateTile()
    {
    }

    public List<string> GetActiveTiles()
    {
        return new List<string>() { };
    }

    public float GetAltitudeFromGround(Vector3 pos)
    {
        return pos.y - GetTerrainAltitudeUnder(pos);
    }

    public float[] GetAltitudeFromGround(Vector3[] pPos)
    {
        float[] lRes = new float[pPos.Length];
        for (int i = 0; i < pPos.Length; i++)
        {
            lRes[i] = GetAltitudeFromGround(pPos[i]);
        }
        return lRes;
    }

    /// <summary>
    /// Starts 1000 units above pos so points just under the surface still find it. On a miss the
    /// default hit point is returned, giving 0.
    /// </summary>
    public float GetTerrainAltitudeUnder(Vector3 pos)
    {
        Vector3 lPoint;
        RaycastOnTerrain(new Ray(pos + Vector3.up * 1000, -Vector3.up), out lPoint);
        return lPoint.y;
    }

    public float[] GetTerrainAltitudeUnder(Vector3[] pPos)
    {
        float[] lRes = new float[pPos.Length];
        for (int i = 0; i < pPos.Length; i++)
        {
            lRes[i] = GetTerrainAltitudeUnder(pPos[i]);
        }
        return lRes;
    }

    /// <summary>
    /// Adds Offset, then multiplies by Scale; y is then replaced by the terrain height. Example,
    /// Offset (10, 20), Scale 1/128: longitude 1270 gives x = 1280 / 128 = 10.
    /// </summary>
    public Vector3 GPSToWorld(GPSCoords pGPSCoord)
    {
        var _x = pGPSCoord.longitude + Offset.x;
        var _y = pGPSCoord.altitude;
        var _z = pGPSCoord.latitude + Offset.y;


        var res = new Vector3((float)_x, (float)_y, (float)_z) * Scale;
        res.y = GetTerrainAltitudeUnder(res);
        return res;
    }
    public Vector3[] GPSToWorld(GPSCoords[] pGPSCoord)
    {
        var result = new Vector3[pGPSCoord.Length];
        for (int i = 0; i < pGPSCoord.Length; i++)
        {
            result[i] = GPSToWorld(pGPSCoord[i]);
        }
        return result;
    }

    public bool IsReady()
    {
        return worldObject != null;
    }

    public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint)
    {
        GameObject tile = null;
        return RaycastOnTerrain(ray, out collisionPoint, out tile);
    }

    /// <summary>
    /// Unlimited distance, masked to the layer named Terrain; tile is the hit collider's
    /// GameObject, possibly a child of the terrain, and null on a miss.
    /// </summary>
    public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint, out GameObject tile)
    {
        RaycastHit hit;
        var res = Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Terrain"));
        collisionPoint = hit.point;
        tile = null;
        if (hit.collider != null)
        {
            tile = hit.collider.gameObject;
        }
        return res;
    }

    public void RefreshZoneBuffer(int[] pHeadersBuffer, float[] pDataBuffer)
    {
    }

    public void RegisterForActiveTilesNotification(INodeUpdateListener listener)
    {
    }

    /// <summary>
    /// Modes 2 and 3 message the terrain, so IsReady must be true first; 0 and 1 call empty methods
    /// and other values do nothing.
    /// </summary>
    public void SetMode(int pMode)
    {
        switch (pMode)
        {
            case 0:
                Activate();
                break;
            case 1:
                Deactivate();
                break;
            case 2:
                worldObject.SendMessage("SetSummerMode");
                break;
            case 3:
                worldObject.SendMessage("SetWinterMode");
                break;
        }
    }

    public void SetNoDataTile()
    {

    }

    /// <summary>
    /// Scale stays 1 until LoadTerrain sets 1/128, so conversions made before loading ends use the
    /// other scale.
    /// </summary>
    public void Setup(Style pStyle)
    {
        Scale = 1;
        Offset = ConfigurationManager.GetTerrainOffset();
        Bounds _b = new Bounds(Vector3.zero, new Vector3(5000f, 1, 5000f));
        Qt = new QuadTree(_b, 12, 1000);
        StartCoroutine(LoadTerrain());
    }

    /// <summary>
    /// Reports progress of the bundle load, then of its asset named Terrain; if the bundle cannot
    /// be opened it shows an error text and stops, leaving IsReady false.
    /// </summary>
    System.Collections.IEnumerator LoadTerrain()
    {
        AssetBundleCreateRequest lRequest = AssetBundle.LoadFromFileAsync(ConfigurationManager.mntDataPath);
        Debug.Log(ConfigurationManager.mntDataPath);
        while (!lRequest.isDone)
        {
            LoadingManager.SetSecondCompletion(lRequest.progress);
            yield return null;
        }
        if (lRequest.assetBundle == null)
        {
            LoadingManager.SetInfo("Une erreur est survenue, le terrain n'a pas été trouvé !");
            yield break;
        }
        var lAssetRequest = lRequest.assetBundle.LoadAssetAsync<GameObject>("Terrain");
        while (!lAssetRequest.isDone)
        {
            LoadingManager.SetSecondCompletion(lAssetRequest.progress);
            yield return null;
        }
        worldObject = Instantiate(lAssetRequest.asset) as GameObject;
        Scale = 1.0f / 128.0f;
        worldObject.transform.localScale = Vector3.one * Scale;
        // Raycasts mask by the layer name Terrain, so they hit only if that name belongs to layer
        // 8.
        SetLayerRecursivly(worldObject.transform, 8);

        // Takes the type World from the assembly at rgbDataPath, adds it to the terrain and sends
        // it Setup.
        System.Type lManagerType = Assembly.LoadFile(ConfigurationManager.rgbDataPath).GetType("World");
        worldObject.AddComponent(lManagerType);
        worldObject.SendMessage("Setup");
    }

    void SetLayerRecursivly(Transform tr, int layermask)
    {
        tr.gameObject.layer = layermask;
        for (int i = 0; i < tr.childCount; i++) SetLayerRecursivly(tr.GetChild(i), layermask);
    }

    public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pos)
    {
        return new Vector3(pos.x, GetTerrainAltitudeUnder(pos), pos.z);
    }

    /// <summary>
    /// Overwrites the given array in place and returns it.
    /// </summary>
    public Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pos)
    {
        for (int i = 0; i < pos.Length; i++)
        {
            pos[i] = VerticalProjectPositionsOnTerrain(pos[i]);
        }
        return pos;
    }

    public GPSCoords WorldToGPS(Vector3 pWorldPos)
    {
        // Divides by Scale, then subtracts Offset, undoing GPSToWorld for x and z: x = 10 gives 10
        // × 128 − 10 = 1270. Altitude is y / Scale.
        var longitude = pWorldPos.x / Scale - Offset.x;
        var altitude = pWorldPos.y / Scale;
        var latitude = pWorldPos.z / Scale - Offset.y;

        return new GPSCoords(longitude, altitude, latitude);
    }

    public GPSCoords[] WorldToGPS(Vector3[] pWorldPos)
    {
        var result = new GPSCoords[pWorldPos.Length];
        for (int i = 0; i < pWorldPos.Length; i++)
        {
            result[i] = WorldToGPS(pWorldPos[i]);
        }
        return result;
    }

    public void SetNoDataTile(Texture2D noData = null)
    {
    }

    public bool HasForest()
    {
        return false;
    }

    public void SetTree()
    {
    }

    public void SetWater()
    {
    }

    public void SetCubeMap()
    {
    }

    public void SetLimits(TerrainBoundaries? tBounds)
    {
    }
}
