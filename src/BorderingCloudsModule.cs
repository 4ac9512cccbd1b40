/*
 * Surrounds the terrain area with four bars of particle clouds. Setup reads the area limits either
 * from the style's Vector4 entry or from the boundaries file, and stops without creating any
 * clouds when the file yields no value. It converts the two opposite corners to world coordinates,
 * then SetPart instantiates a "CloudBar" prefab per side, sizing its emitter shape and particle
 * count to that side's length. The other interface methods do nothing.
 */
using UnityEngine;
using Terrain_AutoDDS;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0649
#pragma warning disable 0067

public class BorderingCloudsModule : MonoBehaviour, IModule
{
    public void Activate() { }
    public void Deactivate() { }

    public const float defaultSize = 30;

    private GameObject West;
    private GameObject North;
    private GameObject East;
    private GameObject South;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        int xMin; int xMax; int zMin; int zMax;
        if(pStyle.InfoExistAndNotNullOrEmpty(BorderingCloudsModuleStyle.TerrainsLimits))// If limit has been set in the style, take those
        {
            var limits = pStyle.GetVec4(BorderingCloudsModuleStyle.TerrainsLimits);
            // The Vector4 is packed as (xMin, xMax, zMin, zMax) in its x, y, z, w components; each
            // value is truncated to int.
            xMin = (int)limits.x;
            xMax = (int)limits.y;
            zMin = (int)limits.z;
            zMax = (int)limits.w;
        }
        else//Else read the boundaries file
        {
            TerrainBoundaries? boundaries = WorldModule.ReadTerrainBoundariesData(ConfigurationManager.boundariesFilePath);
            if (!boundaries.HasValue)
                yield break;
            else
            {
                xMin = boundaries.Value.xmin;
                xMax = boundaries.Value.xmax;
                // The file's y bounds become z here because the clouds lie on the horizontal
                // ground plane.
                zMin = boundaries.Value.ymin;
                zMax = boundaries.Value.ymax;
            }            
        }

        // Display the no data inside those boundaries by making them white
        BaseApplication.GetInstance().WorldMng.SetNoDataTile(Texture2D.whiteTexture);

        Vector3 minCoords= BaseApplication.GetInstance().CoordSystem.GPSToWorld(new GPSCoords(xMin, 0, zMin));
        Vector3 maxCoords = BaseApplication.GetInstance().CoordSystem.GPSToWorld(new GPSCoords(xMax, 0, zMax));

        // These lengths are signed, so the particle counts below use Mathf.Abs.
        float XLenght = maxCoords.x-minCoords.x;
        float ZLenght = maxCoords.z-minCoords.z;

        // Each bar is centred on the middle of its side at height 15, with defaultSize thickness
        // across the side; the cast happens before the multiply, so a side of 200.7 gives 200 * 5
        // = 1000 particles.
        SetPart("WestClouds", new Vector3(minCoords.x, 15, minCoords.z+(ZLenght/2))   , new Vector3(defaultSize, defaultSize, ZLenght), (int)Mathf.Abs(ZLenght)*5   );
        SetPart("NorthClouds", new Vector3(minCoords.x+(XLenght/2), 15, maxCoords.z)   , new Vector3(XLenght, defaultSize, defaultSize), (int)Mathf.Abs(XLenght)*5   );
        SetPart("EastClouds", new Vector3(maxCoords.x, 15, minCoords.z+(ZLenght/2)) ,    new Vector3(defaultSize, defaultSize, ZLenght), (int)Mathf.Abs(ZLenght)*5  );
        SetPart("SouthClouds", new Vector3(minCoords.x+(XLenght/2), 15, minCoords.z)   , new Vector3(XLenght, defaultSize, defaultSize), (int)Mathf.Abs(XLenght)*5   );
        yield return null;
    }

    private void SetPart(string name, Vector3 position, Vector3 scale, int maxParticles)
    {
        GameObject part = (GameObject)Instantiate(Resources.Load("CloudBar"), transform);
        part.name = name;
        part.transform.position = position;
        ParticleSystem parSys = part.GetComponent<ParticleSystem>();
        var parMain = parSys.main;
        parMain.maxParticles = maxParticles;
        var parShape = parSys.shape;
        parShape.scale = scale;
        // Advancing the system 300 seconds before Play makes the clouds appear already spread
        // along the bar instead of starting empty.
        parSys.Simulate(300);
        parSys.Play();
    }

    public bool SetMode(int pMode) 
    {
        return true; 
    }

    public void UpdateModule()
    {
        
    }

    public void UpdateLanguage()
    {

    }

}
