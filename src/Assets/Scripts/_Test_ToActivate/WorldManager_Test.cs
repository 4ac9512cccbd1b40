/*
 * Implements the world interface over flat ground at height 0: altitude queries return 0, raycasts
 * hit a mathematical horizontal plane through the origin, and GPS conversions use a fixed 1/128
 * scale with an offset read from ConfigurationManager.TabCoord. Setup must run before SetMode,
 * since it creates the large cube that SetMode shows, hides and recolours. IsReady is always true,
 * and most other members do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldManager_Test : MonoBehaviour, IWorldManager
{
    GameObject mPlane;
    Texture2D refTexture;
    public float noAltitudeValue { get { return 0; } }
    public float Scale { get { return 1.0f / 128.0f; } }
    public QuadTree Qt { get; set; }
    /// <summary>
    /// The setter ignores its value, so Offset always follows the configuration.
    /// </summary>
    public Vector2 Offset { get { return ConfigurationManager.TabCoord.ToVector2(); } set { } }

    public bool IsReady()
    {
        return true;
    }

    public void Activate()
    {
    }
    public void Deactivate()
    {
    }
    public void ForceUpdateTile()
    { }

    public float GetAltitudeFromGround(Vector3 pos)
    {
        return 0;
    }

    public float[] GetAltitudeFromGround(Vector3[] pos)
    {
        var result = new float[pos.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = 0;
        }
        return result;
    }

    public float GetTerrainAltitudeUnder(Vector3 pos)
    {
        return 0;
    }

    public float[] GetTerrainAltitudeUnder(Vector3[] pos)
    {
        var result = new float[pos.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = GetTerrainAltitudeUnder(pos[i]);
        }
        return result;
    }

    public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pos)
    {
        pos.y = 0;
        return pos;
    }

    /// <summary>
    /// Returns a new array; the input is left unchanged.
    /// </summary>
    public Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pos)
    {
        var result = new Vector3[pos.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = VerticalProjectPositionsOnTerrain(pos[i]);
        }
        return result;
    }
    /// <summary>
    /// Subtracts Offset, then scales all three axes. Example with Offset (1000, 2000): longitude
    /// 1128 and altitude 256 give x = 128 / 128 = 1 and y = 2.
    /// </summary>
    public Vector3 GPSToWorld(GPSCoords pGPSCoord)
    {

        Vector3 result = new Vector3((float)pGPSCoord.longitude, (float)pGPSCoord.altitude, (float)pGPSCoord.latitude);
        result.x -= Offset.x;
        result.z -= Offset.y;
        result *= Scale;
        return result;
    }
    public Vector3[] GPSToWorld(GPSCoords[] pGPSCoord)
    {
        Vector3[] result = new Vector3[pGPSCoord.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = GPSToWorld(pGPSCoord[i]);
        }
        return result;
    }
    /// <summary>
    /// Undoes GPSToWorld for x and z (x = 1 gives 1128 with the offset above) but sets altitude to
    /// 0.
    /// </summary>
    public GPSCoords WorldToGPS(Vector3 worldPosition)
    {
        worldPosition /= Scale;
        worldPosition.x += Offset.x;
        worldPosition.z += Offset.y;
        worldPosition.y = 0;
        return new GPSCoords(worldPosition.x, worldPosition.y, worldPosition.z);
    }

    public GPSCoords[] WorldToGPS(Vector3[] worldPositions)
    {
        var result = new GPSCoords[worldPositions.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = WorldToGPS(worldPositions[i]);
        }
        return result;
    }

    /// <summary>
    /// Plane.Raycast gives the distance along the ray and fails for rays parallel to the plane or
    /// pointing away from it; on failure the point is the origin.
    /// </summary>
    public bool RaycastOnTerrain(Ray pRay, out Vector3 collisionPoint)
    {
        Plane lPlane = new Plane(Vector3.up, Vector3.zero);
        float lRes = 0;
        bool lSuccess = lPlane.Raycast(pRay, out lRes);
        collisionPoint = Vector3.zero;
        if (lSuccess)
        {
            collisionPoint = pRay.origin + pRay.direction.normalized * lRes;
        }
        return lSuccess;
    }

    /// <summary>
    /// 0 shows and 1 hides the cube, 2 and 3 tint its material white or red; other values do
    /// nothing.
    /// </summary>
    public void SetMode(int pMode)
    {
        switch (pMode)
        {
            case 0:
                mPlane.SetActive(true);
                break;
            case 1:
                mPlane.SetActive(false);
                break;
            case 2:
                mPlane.GetComponent<Renderer>().material.color = Color.white;
                break;
            case 3:
                mPlane.GetComponent<Renderer>().material.color = Color.red;
                break;
        }
    }

    public void Setup(Style pStyle)
    {
        // The cube is 2500 units on each side and centred at the origin, so its top face is at y =
        // 1250 while RaycastOnTerrain uses the plane y = 0. Its default collider is swapped for a
        // new BoxCollider, which is disabled and re-enabled at once.
        mPlane = GameObject.CreatePrimitive(PrimitiveType.Cube);
        GameObject.DestroyImmediate(mPlane.GetComponent<Collider>());
        mPlane.AddComponent<BoxCollider>();
        mPlane.GetComponent<Collider>().enabled = false;
        mPlane.GetComponent<Collider>().enabled = true;

        mPlane.transform.position = Vector3.zero;
        mPlane.transform.localScale = Vector3.one * 2500;
        mPlane.transform.SetParent(transform);
        mPlane.GetComponent<Renderer>().material = Resources.Load<Material>("Tests/worldTest");
        Bounds _b = new Bounds(Vector3.zero, new Vector3(5000f, 1, 5000f));
        Qt = new QuadTree(_b, 12, 1000);
        StartCoroutine(hack());
    }

    /// <summary>
    /// Turns the cube's collider off one frame after Setup and back on the frame after that.
    /// </summary>
    System.Collections.IEnumerator hack()
    {
        yield return null;
        mPlane.GetComponent<Collider>().enabled = false;
        yield return null;
        mPlane.GetComponent<Collider>().enabled = true;
    }

    public void RegisterForActiveTilesNotification(INodeUpdateListener listener)
    {

    }

    public List<string> GetActiveTiles()
    {
        return new List<string>() { };
    }

    public void RefreshZoneBuffer(int[] pDataBuffer, float[] pHeadersBuffer)
    {

    }


    /// <summary>
    /// tile is always null since the plane has no GameObject.
    /// </summary>
    public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint, out GameObject tile)
    {
        tile = null;
        return RaycastOnTerrain(ray, out collisionPoint);
    }

    public void SetNoDataTile(Texture2D nodata = null)
    {

    }

    public void SetTree()
    {

    }

    public void SetWater()
    {

    }

    public bool HasForest()
    {
        return false;
    }

    public void SetCubeMap()
    {
    }

    public void SetLimits(TerrainBoundaries? tBounds)
    {
    }
}
