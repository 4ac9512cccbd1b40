/*
 * Contract for the terrain world, adding to the GPS/world conversion of ICoordinatesSystem. It
 * covers the lifecycle (Setup, Activate, Deactivate, IsReady), the display mode, active tiles and
 * their listeners, altitude queries, vertical projection and raycasts on the terrain, and scenery
 * such as trees, water, cube map and limits.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IWorldManager : ICoordinatesSystem
{
    QuadTree Qt { get; }
    float noAltitudeValue { get; }

    void Setup(Style pStyle);
    void Activate();
    void Deactivate();
    bool IsReady();

    void SetMode(int pMode);

    /// <summary>
    /// Default method that passes the enum's integer value, so Todays gives SetMode(2).
    /// </summary>
    void SetMode(EWorldSceneType pType)
    {
        SetMode((int)pType);
    }

    /// <summary>
    /// Same for WorldMode3D: SUMMER also gives SetMode(2), WINTER SetMode(3).
    /// </summary>
    void SetMode(VeryTopWorldManager.WorldMode3D pMode)
    {
        SetMode((int)pMode);
    }

    void ForceUpdateTile();
    List<string> GetActiveTiles();
    void RegisterForActiveTilesNotification(INodeUpdateListener pListener);
    void RefreshZoneBuffer(int[] pHeadersBuffer, float[] pDataBuffer);

    float GetAltitudeFromGround(Vector3 pPos);
    float[] GetAltitudeFromGround(Vector3[] pPos);
    float GetTerrainAltitudeUnder(Vector3 pPos);
    float[] GetTerrainAltitudeUnder(Vector3[] pPos);
    Vector3 VerticalProjectPositionsOnTerrain(Vector3 pPos);
    Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pPos);
    bool RaycastOnTerrain(Ray pRay, out Vector3 oCollisionPoint);
    bool RaycastOnTerrain(Ray pRay, out Vector3 oCollisionPoint, out GameObject oTile);

    void SetNoDataTile(Texture2D pNoData = null);
    void SetTree();
    void SetWater();
    void SetCubeMap();
    bool HasForest();
    void SetLimits(TerrainBoundaries? pBoundaries);
}
