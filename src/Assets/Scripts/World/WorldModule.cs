#region Using Declarations

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static InfosEnum;

#endregion Using Declarations

#region TerrainBoundaries

// Structure pour stocker les limites des terrains commandés par l'utilisateur
public struct TerrainBoundaries
{
	public int xmin;        // Limite en x minimum
	public int xmax;        // Limite en x maximum
	public int ymin;        // Limite en y minimum
	public int ymax;        // Limite en y maximum
	public int xTopLeft;    // X du toplefttile des limites des terrains
	public int yTopLeft;    // Y du toplefttile des limites des terrains

	public TerrainBoundaries(int xmin, int xmax, int ymin, int ymax, int tlxcoord, int tlycoord)
	{
		this.xmin = xmin;
		this.xmax = xmax;
		this.ymin = ymin;
		this.ymax = ymax;

		this.xTopLeft = tlxcoord;
		this.yTopLeft = tlycoord;
	}

	public override string ToString()
	{
		return (xmin + ", " + xmax + ", " + ymin + ", " + ymax + ", " + xTopLeft + ", " + yTopLeft);
	}
}

#endregion TerrainBoundaries

#region WorldModule

public class WorldModule : MonoBehaviour, IWorldManager
{
	public Transform viewer;

	public QuadTree Qt { get; set; }
	public float Scale { get; set; }
	public Vector2 Offset { get; set; }
	public float noAltitudeValue => throw new NotImplementedException();

	public static TerrainBoundaries? ReadTerrainBoundariesData(string pPath) => throw new NotImplementedException();

	public void Setup(Style pStyle) => throw new NotImplementedException();
	public void Activate() => throw new NotImplementedException();
	public void Deactivate() => throw new NotImplementedException();
	public bool IsReady() => throw new NotImplementedException();
	public void SetMode(int pMode) => throw new NotImplementedException();
	public void ForceUpdateTile() => throw new NotImplementedException();
	public List<string> GetActiveTiles() => throw new NotImplementedException();
	public void RegisterForActiveTilesNotification(INodeUpdateListener pListener) => throw new NotImplementedException();
	public void RefreshZoneBuffer(int[] pHeadersBuffer, float[] pDataBuffer) => throw new NotImplementedException();

	public Vector3 GPSToWorld(GPSCoords pGPSCoord) => throw new NotImplementedException();
	public Vector3[] GPSToWorld(GPSCoords[] pGPSCoord) => throw new NotImplementedException();
	public GPSCoords WorldToGPS(Vector3 pWorldPos) => throw new NotImplementedException();
	public GPSCoords[] WorldToGPS(Vector3[] pWorldPos) => throw new NotImplementedException();

	public float GetAltitudeFromGround(Vector3 pPos) => throw new NotImplementedException();
	public float[] GetAltitudeFromGround(Vector3[] pPos) => throw new NotImplementedException();
	public float GetTerrainAltitudeUnder(Vector3 pPos) => throw new NotImplementedException();
	public float[] GetTerrainAltitudeUnder(Vector3[] pPos) => throw new NotImplementedException();
	public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pPos) => throw new NotImplementedException();
	public Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pPos) => throw new NotImplementedException();
	public bool RaycastOnTerrain(Ray pRay, out Vector3 oCollisionPoint) => throw new NotImplementedException();
	public bool RaycastOnTerrain(Ray pRay, out Vector3 oCollisionPoint, out GameObject oTile) => throw new NotImplementedException();

	public void SetNoDataTile(Texture2D pNoData = null) => throw new NotImplementedException();
	public void SetTree() => throw new NotImplementedException();
	public void SetWater() => throw new NotImplementedException();
	public void SetCubeMap() => throw new NotImplementedException();
	public bool HasForest() => throw new NotImplementedException();
	public void SetLimits(TerrainBoundaries? pBoundaries) => throw new NotImplementedException();
}

#endregion WorldModule
