/*
 * Builds a streamed terrain from quadtree tiles. Setup creates the material, the quadtree and a
 * WorldCacheManager. Update then steps a state machine that selects tiles near the viewer, asks
 * the cache to launch its threads, wait for the data and make textures over several frames, and
 * finally creates one collider object per tile. mTiles holds the shown tiles with their bounds,
 * and the altitude queries and the raycast share it while sampling the cache's streamed heights.
 * GPS and world coordinates convert through Offset and Scale, and the remaining setters only
 * change properties on the shared terrain material. Update does nothing until Setup has run and
 * the cache is ready.
 */
#region Using Declarations

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Terrain_AutoDDS;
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

// Monde du terrain AutoDDS : dalles d'un quadtree chargées par WorldCacheManager selon la distance au viewer
public class WorldModule : MonoBehaviour, IWorldManager
{
	// Emplacements libres des texture arrays : 1 à 511 (le cache refuse une demande plus grande)
	const int cMaxTiles = 510;

	public Transform viewer;
	public Material terrainMaterial;

	public QuadTree Qt { get; set; }
	public float Scale { get; set; }
	public Vector2 Offset { get; set; }
	/// <summary>
	/// Sentinel returned when no tile covers a point or a tile has no heights; with Scale at 1/128
	/// it is -7.8125. A raw height of 0 gives the same value in GetTileAltitude.
	/// </summary>
	public float noAltitudeValue => -1000 * Scale;

	Style mStyle;
	WorldCacheManager mCache;
	/// <summary>
	/// Starts at TexturesReady so that the first ready Update makes a tile selection.
	/// </summary>
	WorldModuleState mState = WorldModuleState.TexturesReady;
	List<string> mActiveTiles = new List<string>();
	/// <summary>
	/// The selection being loaded; it becomes mActiveTiles only once its textures are ready.
	/// </summary>
	List<string> mRequestedTiles;
	/// <summary>
	/// Shown tiles keyed by quadtree ident; each entry holds the tile's bounds and its collider
	/// object.
	/// </summary>
	Dictionary<string, NodeStaticData> mTiles = new Dictionary<string, NodeStaticData>();
	List<INodeUpdateListener> mListeners = new List<INodeUpdateListener>();
	bool mShown = true;
	/// <summary>
	/// Makes the next selection reload even if it equals mActiveTiles.
	/// </summary>
	bool mForceUpdate;
	bool mWinter;

	// Une ligne "xmin, xmax, ymin, ymax, xTopLeft, yTopLeft" (TerrainBoundaries.ToString) ; null sans fichier lisible
	public static TerrainBoundaries? ReadTerrainBoundariesData(string pPath)
	{
		if (pPath == null || !File.Exists(pPath))
			return null;
		// An empty file splits to one value and returns null, as does any count other than six or
		// any value that is not an integer. Spaces around values are trimmed, so "1, 2, 3, 4, 5,
		// 6" parses.
		string[] lValues = (File.ReadLines(pPath).FirstOrDefault() ?? "").Split(',');
		int[] lBounds = new int[6];
		if (lValues.Length != 6)
			return null;
		for (int i = 0; i < 6; i++)
		{
			if (!int.TryParse(lValues[i].Trim(), out lBounds[i]))
				return null;
		}
		return new TerrainBoundaries(lBounds[0], lBounds[1], lBounds[2], lBounds[3], lBounds[4], lBounds[5]);
	}

	public void Setup(Style pStyle)
	{
		mStyle = pStyle;
		// World coordinates are source units times Scale, so 128 units give 1 world unit.
		Scale = 1.0f / 128.0f;
		Offset = ConfigurationManager.GetTerrainOffset();
		Qt = new QuadTree(new Bounds(Vector3.zero, new Vector3(5000f, 1, 5000f)), 12, 1000);
		terrainMaterial = new Material(Shader.Find("AutoDDS/Terrain"));
		mCache = new WorldCacheManager(ConfigurationManager.minmaxfilepath, ConfigurationManager.mntDataPath, ConfigurationManager.rgbDataPath,
			ConfigurationManager.tagDataPath, ConfigurationManager.mntNodataFilePath, ConfigurationManager.rgbNodataFilePath,
			ConfigurationManager.forestFilePath, ConfigurationManager.waterFilePath, ConfigurationManager.dataFilePath);
		// Static data is built in a coroutine, and Update does nothing until the cache reports
		// ready.
		StartCoroutine(mCache.BuildStaticData());
	}

	public void Activate() => Show(true);
	public void Deactivate() => Show(false);

	void Show(bool pShown)
	{
		mShown = pShown;
		// Only existing tiles are toggled; ShowTiles creates later tiles with the mShown state.
		foreach (NodeStaticData lTile in mTiles.Values)
			lTile.collider.gameObject.SetActive(pShown);
	}

	/// <summary>
	/// True only once the cache is ready and at least one tile has been shown.
	/// </summary>
	public bool IsReady() => mCache != null && mCache.isReady && mActiveTiles.Count > 0;

	public void SetMode(int pMode)
	{
		// 0 shows the tiles and 1 hides them; 2 and 3 set summer and winter; other values do
		// nothing.
		switch (pMode)
		{
			case 0:
				Activate();
				break;
			case 1:
				Deactivate();
				break;
			case 2:
			case 3:
				mWinter = pMode == 3;
				terrainMaterial.SetFloat("_Winter", mWinter ? 1 : 0);
				if (mWinter)
				{
					// Snow values are set only when configured. Going back to summer leaves them
					// on the material and clears only _Winter.
					SetFloatIfSet("_SnowGradientLength", ConfigurationManager.GetSnowGradientLength());
					SetFloatIfSet("_SnowHeightThreshold", ConfigurationManager.GetSnowHeightThreshold());
					SetFloatIfSet("_SnowDarkness", ConfigurationManager.GetSnowDarkness());
				}
				SetTree();
				break;
		}
	}

	void SetFloatIfSet(string pName, float? pValue)
	{
		if (pValue.HasValue)
			terrainMaterial.SetFloat(pName, pValue.Value);
	}

	// Choisit les dalles à nouveau tout de suite
	public void ForceUpdateTile()
	{
		// Update runs now. If the cache is not ready or a load is in progress, the flag stays set
		// and applies to the next selection.
		mForceUpdate = true;
		Update();
	}

	public List<string> GetActiveTiles() => mActiveTiles;

	public void RegisterForActiveTilesNotification(INodeUpdateListener pListener) => mListeners.Add(pListener);

	public void RefreshZoneBuffer(int[] pHeadersBuffer, float[] pDataBuffer)
	{
		// SetFloatArray takes floats, so the integer headers are converted first.
		terrainMaterial.SetFloatArray("_ZoneHeaders", Array.ConvertAll(pHeadersBuffer, h => (float)h));
		terrainMaterial.SetFloatArray("_ZoneData", pDataBuffer);
	}

	// Cycle du cache quand les dalles changent : requêtes, lecture des fichiers par les threads, textures (detail dalles par frame)
	void Update()
	{
		if (mCache == null || !mCache.isReady)
			return;
		// A new selection is made only when the previous load has finished.
		if (mState == WorldModuleState.TexturesReady)
		{
			List<string> lTiles = SelectTiles();
			// SequenceEqual also compares order. SelectTiles walks the tree in the same order each
			// time, so an unchanged set gives an equal list.
			if (!mForceUpdate && lTiles.SequenceEqual(mActiveTiles))
				return;
			mForceUpdate = false;
			// On a cache size error the state stays TexturesReady and selection is tried again
			// next frame, but the force flag has already been cleared.
			if (mCache.PrepareRequests(lTiles) == WorldModuleState.CacheSizeError)
				return;
			mRequestedTiles = lTiles;
			mCache.PrepareThreads();
			mState = mCache.LaunchThreads();
		}
		// These stages can chain within one frame; otherwise the wait is polled once per frame.
		if (mState != WorldModuleState.RequestedDataRetrieved)
			mState = mCache.WaitForRequestedData();
		if (mState == WorldModuleState.RequestedDataRetrieved)
			mState = mCache.MakeTexturesFromRetrievedData((int)ConfigurationManager.maxTileNbrToLoadPerFrame);
		if (mState == WorldModuleState.TexturesReady)
		{
			mCache.UpdateTextureArray();
			ShowTiles(mRequestedTiles);
		}
	}

	// Coupe du quadtree depuis "0" : un noeud se divise si ses enfants ont des données et que le viewer est à moins de rangeForFinestLOD fois sa taille
	List<string> SelectTiles()
	{
		List<string> lTiles = new List<string>();
		// The walk is breadth-first from the root, so parents are decided before children and the
		// list order is stable.
		Queue<string> lNodes = new Queue<string>(new[] { "0" });
		while (lNodes.Count > 0)
		{
			string lNode = lNodes.Dequeue();
			float lRange = ConfigurationManager.rangeForFinestLOD * Qt.GetAABB(lNode).size.x;
			string[] lChildren = Qt.GetChildren(lNode);
			// The +4 check stops a split from exceeding cMaxTiles, since a split removes one node
			// and queues four. A node stays whole if it is a leaf, if any child lacks static data,
			// or if the viewer is out of range, with distances compared squared. Example: with
			// rangeForFinestLOD 2, a node 100 wide splits while the viewer is closer than 200.
			if (lTiles.Count + lNodes.Count + 4 <= cMaxTiles && !Qt.IsLeaf(lNode) && lChildren.All(mCache.nodeStaticDataDict.ContainsKey)
				&& Qt.SqrDistance(lNode, viewer.position) < lRange * lRange)
			{
				foreach (string lChild in lChildren)
					lNodes.Enqueue(lChild);
			}
			else
			{
				lTiles.Add(lNode);
			}
		}
		return lTiles;
	}

	// Un objet par dalle active, nommé par son ident, avec la boîte de la dalle (altitudes min/max) en BoxCollider
	void ShowTiles(List<string> pTiles)
	{
		// ToList copies the stale idents before mTiles is changed.
		foreach (string lIdent in mTiles.Keys.Except(pTiles).ToList())
		{
			Destroy(mTiles[lIdent].collider.gameObject);
			mTiles.Remove(lIdent);
		}
		foreach (string lIdent in pTiles.Where(t => !mTiles.ContainsKey(t)))
		{
			// A tile without static data gets a default NodeStaticData, so its altitudes are the
			// defaults.
			NodeStaticData lData = mCache.nodeStaticDataDict.ContainsKey(lIdent) ? mCache.nodeStaticDataDict[lIdent] : new NodeStaticData();
			Bounds lBox = Qt.GetAABB(lIdent);
			// The box keeps the quadtree footprint in x and z and takes its height range from the
			// tile's min and max altitudes times Scale.
			lBox.SetMinMax(new Vector3(lBox.min.x, lData.minAltitude * Scale, lBox.min.z), new Vector3(lBox.max.x, lData.maxAltitude * Scale, lBox.max.z));
			lData.bounds = lBox;
			GameObject lTile = new GameObject(lIdent);
			lTile.transform.SetParent(transform, false);
			lTile.SetActive(mShown);
			lData.collider = lTile.AddComponent<BoxCollider>();
			lData.collider.center = lBox.center;
			lData.collider.size = lBox.size;
			lTile.AddComponent<MeshRenderer>().material = terrainMaterial;
			mTiles.Add(lIdent, lData);
		}
		mActiveTiles = pTiles;
		// Listeners get the new list only after every tile object exists.
		foreach (INodeUpdateListener lListener in mListeners)
			lListener.UpdateActiveNodes(mActiveTiles);
	}

	public Vector3 GPSToWorld(GPSCoords pGPSCoord)
	{
		// Longitude maps to x and latitude to z, with Offset added before scaling; altitude is
		// only scaled. Example: longitude 1000 and Offset.x 280 give x = 1280 / 128 = 10.
		return new Vector3(pGPSCoord.longitude + Offset.x, pGPSCoord.altitude, pGPSCoord.latitude + Offset.y) * Scale;
	}

	public Vector3[] GPSToWorld(GPSCoords[] pGPSCoord) => Array.ConvertAll(pGPSCoord, GPSToWorld);

	public GPSCoords WorldToGPS(Vector3 pWorldPos)
	{
		// Inverse of GPSToWorld: divide by Scale, then subtract Offset.
		return new GPSCoords(pWorldPos.x / Scale - Offset.x, pWorldPos.y / Scale, pWorldPos.z / Scale - Offset.y);
	}

	public GPSCoords[] WorldToGPS(Vector3[] pWorldPos) => Array.ConvertAll(pWorldPos, WorldToGPS);

	public float GetAltitudeFromGround(Vector3 pPos) => pPos.y - GetTerrainAltitudeUnder(pPos);
	public float[] GetAltitudeFromGround(Vector3[] pPos) => Array.ConvertAll(pPos, GetAltitudeFromGround);

	public float GetTerrainAltitudeUnder(Vector3 pPos)
	{
		// Returns the altitude from the first tile whose footprint holds the point. Edges are
		// inclusive, so a point on a shared edge goes to whichever tile the dictionary lists
		// first.
		foreach (string lIdent in mTiles.Keys)
		{
			TileNameAndUV lTile = GetTileNameAndUV(lIdent, pPos);
			if (lTile.uv[0] >= 0 && lTile.uv[0] <= 1 && lTile.uv[1] >= 0 && lTile.uv[1] <= 1)
				return GetTileAltitude(lTile);
		}
		return noAltitudeValue;
	}

	public float[] GetTerrainAltitudeUnder(Vector3[] pPos) => Array.ConvertAll(pPos, GetTerrainAltitudeUnder);

	TileNameAndUV GetTileNameAndUV(string pIdent, Vector3 pPos)
	{
		Bounds lBox = mTiles[pIdent].bounds;
		// uv is the fraction across the tile's bounds: min.x 0, size 10 and x 2.5 give 0.25.
		// Points outside the tile give values below 0 or above 1.
		return new TileNameAndUV(pIdent, (pPos.x - lBox.min.x) / lBox.size.x, (pPos.z - lBox.min.z) / lBox.size.z);
	}

	// Bilinéaire dans les hauteurs R16 de la dalle (échantillons d'un bord à l'autre, ligne 0 au z minimum, valeur - 1000 = mètres)
	float GetTileAltitude(TileNameAndUV pTile)
	{
		byte[] lHeights;
		if (!mCache.nodeStreamedElevationDataDict.TryGetValue(pTile.name, out lHeights))
			return noAltitudeValue;
		int lSide = mCache.mntSideSize;
		// uv is clamped and scaled to sample space. With lSide 5, uv 0.5 gives lX 2 and lX0 2. uv
		// 1 gives lX 4, and lX0 is capped at 3 so lX0 + 1 stays in range, with a fraction of 1
		// selecting the last sample.
		float lX = Mathf.Clamp01(pTile.uv[0]) * (lSide - 1), lZ = Mathf.Clamp01(pTile.uv[1]) * (lSide - 1);
		int lX0 = Mathf.Min((int)lX, lSide - 2), lZ0 = Mathf.Min((int)lZ, lSide - 2);
		// Samples are two bytes each, stored row by row with lSide samples per row.
		Func<int, int, float> lHeight = (x, z) => BitConverter.ToUInt16(lHeights, (z * lSide + x) * 2);
		float lLow = Mathf.Lerp(lHeight(lX0, lZ0), lHeight(lX0 + 1, lZ0), lX - lX0);
		float lHigh = Mathf.Lerp(lHeight(lX0, lZ0 + 1), lHeight(lX0 + 1, lZ0 + 1), lX - lX0);
		return (Mathf.Lerp(lLow, lHigh, lZ - lZ0) - 1000) * Scale;
	}

	public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pPos)
	{
		return new Vector3(pPos.x, GetTerrainAltitudeUnder(pPos), pPos.z);
	}

	public Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pPos)
	{
		// Overwrites the caller's array in place and returns it.
		for (int i = 0; i < pPos.Length; i++)
		{
			pPos[i] = VerticalProjectPositionsOnTerrain(pPos[i]);
		}
		return pPos;
	}

	public bool RaycastOnTerrain(Ray pRay, out Vector3 oCollisionPoint)
	{
		GameObject lTile;
		return RaycastOnTerrain(pRay, out oCollisionPoint, out lTile);
	}

	// Marche le long du rayon dans chaque boîte de dalle traversée, la plus proche d'abord, jusqu'à passer sous le sol
	public bool RaycastOnTerrain(Ray pRay, out Vector3 oCollisionPoint, out GameObject oTile)
	{
		List<RaymarchingStruct> lCrossed = new List<RaymarchingStruct>();
		foreach (NodeStaticData lTile in mTiles.Values)
		{
			float lIn, lOut;
			if (!lTile.bounds.IntersectRay(pRay, out lIn))
				continue;
			// lIn is clamped to 0 so that a ray starting inside the box begins at its origin. lFar
			// adds the box diagonal, which puts it past the exit, so casting back from there
			// places the exit at lFar - lOut.
			float lFar = Mathf.Max(lIn, 0) + lTile.bounds.size.magnitude;
			lTile.bounds.IntersectRay(new Ray(pRay.GetPoint(lFar), -pRay.direction), out lOut);
			lCrossed.Add(new RaymarchingStruct(lTile.collider.gameObject, pRay.GetPoint(Mathf.Max(lIn, 0)), pRay.GetPoint(lFar - lOut)));
		}
		// Segments are tried nearest start first, so the first hit found is in the closest tile
		// crossed.
		foreach (RaymarchingStruct lSegment in lCrossed.OrderBy(s => (s.start - pRay.origin).sqrMagnitude))
		{
			string lIdent = lSegment.tileGameObject.name;
			// The march takes two steps per height sample along the segment, and lAbove keeps the
			// last point found above ground.
			int lSteps = 2 * mCache.mntSideSize;
			Vector3 lAbove = lSegment.start;
			for (int i = 0; i <= lSteps; i++)
			{
				Vector3 lBelow = Vector3.Lerp(lSegment.start, lSegment.end, i / (float)lSteps);
				if (lBelow.y > GetTileAltitude(GetTileNameAndUV(lIdent, lBelow)))
				{
					lAbove = lBelow;
					continue;
				}
				// 24 halvings narrow the crossing between the last point above and the first point
				// below to 1/2^24 of a step, and the returned point lies at or below the surface.
				// If the segment start is already below ground, both ends are the start.
				for (int j = 0; j < 24; j++)
				{
					Vector3 lMiddle = (lAbove + lBelow) * 0.5f;
					if (lMiddle.y > GetTileAltitude(GetTileNameAndUV(lIdent, lMiddle)))
						lAbove = lMiddle;
					else
						lBelow = lMiddle;
				}
				RaymarchingResultStruct lResult = new RaymarchingResultStruct(lSegment.tileGameObject, lBelow);
				oCollisionPoint = lResult.point;
				oTile = lResult.tileGameObject;
				return true;
			}
		}
		oCollisionPoint = Vector3.zero;
		oTile = null;
		return false;
	}

	// Rien n'est dessiné ici : ces réglages vont au matériau que partagent les dalles
	public void SetNoDataTile(Texture2D pNoData = null)
	{
		// A null texture falls back to the style's no-data tile.
		terrainMaterial.SetTexture("_NoDataTex", pNoData != null ? pNoData : mStyle.GetTexture2D(WorldModuleStyle.NoDataTile));
	}

	public void SetTree()
	{
		terrainMaterial.SetTexture("_TreeTex", mStyle.GetTexture2D(mWinter ? WorldModuleStyle.tree_winter : WorldModuleStyle.tree_summer));
	}

	public void SetWater()
	{
		terrainMaterial.SetTexture("_WaterNormals", mStyle.GetTexture2D(WorldModuleStyle.water_normales));
		terrainMaterial.SetColor("_SeaColor", mStyle.GetColor(WorldModuleStyle.water_sea_color));
	}

	public void SetCubeMap()
	{
		terrainMaterial.SetFloat("_CubeMapOn", 1);
	}

	public bool HasForest() => mCache != null && mCache.forestText != null;

	public void SetLimits(TerrainBoundaries? pBoundaries)
	{
		// Without a value, the limits set earlier stay on the material.
		if (pBoundaries.HasValue)
			terrainMaterial.SetVector("_Limits", new Vector4(pBoundaries.Value.xmin, pBoundaries.Value.xmax, pBoundaries.Value.ymin, pBoundaries.Value.ymax));
	}
}

#endregion WorldModule
