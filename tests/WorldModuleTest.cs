// Monde de Jalrobex sur le terrain AutoDDS d'exemple (WorldModule) et monde Manual : dalles, sol, rayons, saisons, coordonnées, limites, nuages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldModuleTest
{
    // Altitude (monde) des dalles de StreamingAssets/terrain : 500 m + 0,12 x + 0,06 z, x et z en unités du monde, échelle 1/128
    static float SampleAltitude(float pX, float pZ) => (500 + 0.12f * pX + 0.06f * pZ) / 128;

    static WorldModule World => (WorldModule)BaseApplication.GetInstance().WorldMng;

    class Listener : INodeUpdateListener
    {
        public List<string> Tiles;
        public void UpdateActiveNodes(List<string> pActiveTiles) => Tiles = pActiveTiles;
    }

    [Fact]
    public void JalrobexStandsOnTheTerrainTiles()
    {
        Kiosk.Boot("Jalrobex");
        Assert.Contains("WorldManager\n  00\n  01\n  02\n  030\n  031\n  032\n  033\n", Engine.Dump());
        // The expected dump lists tiles 00, 01 and 02 plus four tiles 030 to 033 where
        // TilesFollowTheViewer later shows a single 03.
        Vector3 lPoint = new Vector3(300, 0, -900);
        // Worked example: at x=300, z=-900 the expected altitude is (500 + 36 − 54) / 128 =
        // 482/128 ≈ 3.7656, compared to four decimals.
        Assert.Equal(SampleAltitude(300, -900), World.GetTerrainAltitudeUnder(lPoint), 4);
        // No tile lies under x=3000, so the query returns the noAltitudeValue sentinel instead of
        // a height.
        Assert.Equal(World.noAltitudeValue, World.GetTerrainAltitudeUnder(new Vector3(3000, 0, 0)));
        // The ray starts 100 units above the sample point and points down, so it meets tile 030 at
        // the same altitude the formula gives.
        Assert.True(World.RaycastOnTerrain(new Ray(lPoint + Vector3.up * 100, Vector3.down), out Vector3 lHit, out GameObject lTile));
        Assert.Equal("030", lTile.name);
        Assert.Equal(SampleAltitude(300, -900), lHit.y, 3);
        // This ray starts above the ground and points up, so it meets no tile; this overload has
        // no tile out parameter.
        Assert.False(World.RaycastOnTerrain(new Ray(new Vector3(0, 100, 0), Vector3.up), out lHit));
        // Mode 1 takes tile 030 out of the hierarchy, and mode 0 puts it back.
        World.SetMode(1);
        Assert.DoesNotContain("  030\n", Engine.Dump());
        World.SetMode(0);
        Assert.Contains("  030\n", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TilesFollowTheViewer()
    {
        Kiosk.Boot("Jalrobex");
        Listener lListener = new Listener();
        // The listener gets each new list of active tile names, so a non-null list means at least
        // one notification arrived.
        World.RegisterForActiveTilesNotification(lListener);
        World.viewer = new GameObject("FarViewer").transform;
        // With the viewer far off at (-2000, 20, 2000), only the four tiles 00 to 03 stay active,
        // with no 030 to 033.
        World.viewer.position = new Vector3(-2000, 20, 2000);
        // Waits at most 100 steps for the first notification.
        Assert.True(Engine.RunUntil(() => lListener.Tiles != null, 100));
        Assert.Equal(new[] { "00", "01", "02", "03" }, lListener.Tiles);
        // One more step lets the hierarchy catch up with the notified list.
        Engine.Run(1);
        Assert.Contains("WorldManager\n  00\n  01\n  02\n  03\n", Engine.Dump());
    }

    [Fact]
    public void SeasonToggleSwitchesTheTerrainMaterial()
    {
        Kiosk.Boot("Jalrobex");
        Material lMaterial = World.terrainMaterial;
        // The same toggle is clicked twice: first into winter, then back to summer, with 30 steps
        // each time for the material to update.
        Assert.True(Engine.Click(GameObject.Find("JalrobexCanvas(Clone)/Home/SeasonToggle")));
        Engine.Run(30);
        Assert.Equal(1, lMaterial.GetFloat("_Winter"));
        Assert.Equal(200, lMaterial.GetFloat("_SnowGradientLength"));
        Assert.Equal(1500, lMaterial.GetFloat("_SnowHeightThreshold"));
        Assert.Equal(1, lMaterial.GetFloat("_SnowDarkness"));
        Assert.Equal("tree_winter", lMaterial.GetTexture("_TreeTex").name);
        Assert.True(Engine.Click(GameObject.Find("JalrobexCanvas(Clone)/Home/SeasonToggle")));
        Engine.Run(30);
        Assert.Equal(0, lMaterial.GetFloat("_Winter"));
        Assert.Equal("tree_summer", lMaterial.GetTexture("_TreeTex").name);
    }

    [Fact]
    public void BorderingCloudsFollowTheBoundariesFile()
    {
        Kiosk.Boot("Jalrobex");
        Transform lClouds = GameObject.Find("BorderingCloudsModule").transform;
        // Each cloud band sits 2500 units from the origin on its side, at height 15.
        Assert.Equal(new Vector3(-2500, 15, 0), lClouds.Find("WestClouds").position);
        Assert.Equal(new Vector3(0, 15, 2500), lClouds.Find("NorthClouds").position);
        Assert.Equal(new Vector3(2500, 15, 0), lClouds.Find("EastClouds").position);
        Assert.Equal(new Vector3(0, 15, -2500), lClouds.Find("SouthClouds").position);
        ParticleSystem lWest = lClouds.Find("WestClouds").GetComponent<ParticleSystem>();
        // The west band spans 5000 units along z, covering the whole side from −2500 to 2500.
        Assert.Equal(new Vector3(30, 30, 5000), lWest.shape.scale);
        Assert.Equal(25000, lWest.main.maxParticles);
        // The no-data texture is Unity's built-in white texture.
        Assert.Same(Texture2D.whiteTexture, World.terrainMaterial.GetTexture("_NoDataTex"));
    }

    [Fact]
    public void CoordinatesRoundTripWithAnOffset()
    {
        Engine.Reset();
        WorldModule lWorld = new GameObject("WorldManager").AddComponent<WorldModule>();
        lWorld.Scale = 1 / 128f;
        // Worked example: longitude 843128 − 843000 = 128 and latitude 6518256 − 6518000 = 256,
        // scaled by 1/128, give x=1 and z=2, and altitude 640/128 gives y=5.
        lWorld.Offset = new Vector2(-843000, -6518000);
        Vector3 lPos = lWorld.GPSToWorld(new GPSCoords(843128, 640, 6518256));
        Assert.Equal(new Vector3(1, 5, 2), lPos);
        // Going back through WorldToGPS must give the same three values.
        GPSCoords lBack = lWorld.WorldToGPS(lPos);
        Assert.Equal(new[] { 843128f, 640, 6518256 }, new[] { lBack.longitude, lBack.altitude, lBack.latitude });
    }

    [Fact]
    public void ReadsTerrainBoundaries()
    {
        string lFile = Path.GetTempFileName();
        // The six boundary values are written through TerrainBoundaries' own text form and must
        // read back unchanged.
        File.WriteAllText(lFile, new TerrainBoundaries(-5, 10, -20, 40, -5, 40) + "\n");
        Assert.Equal("-5, 10, -20, 40, -5, 40", WorldModule.ReadTerrainBoundariesData(lFile).ToString());
        // With only three values, reading returns null.
        File.WriteAllText(lFile, "-5, 10, -20");
        Assert.Null(WorldModule.ReadTerrainBoundariesData(lFile));
        // A deleted file and a null path both give null rather than an exception.
        File.Delete(lFile);
        Assert.Null(WorldModule.ReadTerrainBoundariesData(lFile));
        Assert.Null(WorldModule.ReadTerrainBoundariesData(null));
    }

    [Fact]
    public void ManualWorldLoadsTheTerrainBundle()
    {
        using AssetsCopy lCopy = new AssetsCopy(t => t.Replace("#mnt_data_path", "mnt_data_path").Replace("#rgb_data_path", "rgb_data_path"), "Manual");
        Kiosk.Boot("Jalrobex");
        IWorldManager lWorld = BaseApplication.GetInstance().WorldMng;
        Assert.IsType<ManualWorld>(lWorld);
        Assert.Contains("Terrain(Clone)", Engine.Dump());
        // The Manual world reports the same 500/128 height at both points.
        Assert.Equal(500 / 128f, lWorld.GetTerrainAltitudeUnder(new Vector3(10, 0, -10)), 4);
        Assert.Equal(500 / 128f, lWorld.GPSToWorld(new GPSCoords(1000, 2000)).y, 4);
        // Mode 3 sets the season field of the bundle component whose type is named World, found by
        // reflection, to "winter".
        lWorld.SetMode(3);
        Component lManager = GameObject.Find("Terrain(Clone)").GetComponents<Component>().Single(c => c.GetType().Name == "World");
        Assert.Equal("winter", lManager.GetType().GetField("season").GetValue(lManager));
    }

    [Fact]
    public void MisspelledNodataPathStopsTheLoading()
    {
        using AssetsCopy lCopy = new AssetsCopy(t => t.Replace("nodata.dds", "nodata.ddx"), "AutoDDS");
        // Renaming nodata.dds to nodata.ddx in terrainData.txt makes the boot throw, and the
        // loading error text then shows in the dump.
        Assert.ThrowsAny<Exception>(() => Kiosk.Boot("Jalrobex", 60));
        Assert.Contains("Une erreur est survenue au chargement du monde, vérifier la configuration.", Engine.Dump());
    }

    // Copie de src/Assets (Engine.DataPath temporaire) avec un autre terrainData.txt et un autre terrain_format pour Jalrobex
    sealed class AssetsCopy : IDisposable
    {
        /// <summary>
        /// Each instance gets its own temporary directory, which is deleted with everything under
        /// it in Dispose.
        /// </summary>
        readonly string mRoot = Directory.CreateTempSubdirectory().FullName;

        public AssetsCopy(Func<string, string> pTerrainData, string pTerrainFormat)
        {
            // The source Assets path is read before DataPath is pointed at the copy at the end of
            // the constructor.
            string lAssets = Engine.DataPath;
            // If starting the servers throws HttpListenerException, the copy goes on without them.
            try { Servers.StartAll(Path.Combine(lAssets, "StreamingAssets", "samples")); } // le contenu servi reste celui livré
            catch (System.Net.HttpListenerException) { }
            // The whole tree is copied with its relative paths kept under mRoot/Assets.
            foreach (string lFile in Directory.GetFiles(lAssets, "*", SearchOption.AllDirectories))
            {
                string lCopy = Path.Combine(mRoot, "Assets", Path.GetRelativePath(lAssets, lFile));
                Directory.CreateDirectory(Path.GetDirectoryName(lCopy));
                File.Copy(lFile, lCopy);
            }
            string lConfig = Path.Combine(mRoot, "Assets", "StreamingAssets", "config");
            // Only terrainData.txt goes through the caller's rewrite function.
            File.WriteAllText(Path.Combine(lConfig, "terrainData.txt"), pTerrainData(File.ReadAllText(Path.Combine(lConfig, "terrainData.txt"))));
            lConfig = Path.Combine(lConfig, "Jalrobex", "config.json");
            // The quoted "AutoDDS" in Jalrobex's config.json becomes the requested terrain format.
            File.WriteAllText(lConfig, File.ReadAllText(lConfig).Replace("\"AutoDDS\"", "\"" + pTerrainFormat + "\""));
            // DataPath switches only after every file has been copied and rewritten, so a
            // following Boot reads the full copy.
            Engine.DataPath = Path.Combine(mRoot, "Assets");
        }

        public void Dispose()
        {
            // The engine is reset before DataPath goes back to its default, the working directory
            // is set to that path's parent, and the copy is deleted.
            Engine.Reset();
            Engine.DataPath = null;
            Environment.CurrentDirectory = Path.GetDirectoryName(Engine.DataPath);
            Directory.Delete(mRoot, true);
        }
    }
}
