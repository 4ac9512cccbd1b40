/*
 * Runs a demo menu built from the data nodes: each node can get a universe button and a map-switch
 * button, wired only up to the child count of each group. Setup reuses or creates one hidden back
 * canvas, sets world mode 2 and starts the video. Picking a map moves the terrain limits, offset,
 * configuration and camera to that node and highlights its button. Launching a universe does the
 * same, then shows the back button, disables downloads, replaces the json-fr data and switches
 * application.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.IO;

public class DemoComMenuManager : MenuManager
{
    private Transform Universes;
    private Transform Evlarel;
    private Transform SwitchMap;
    private BackOnOtherApp backApp;
    public override void NavigateTo(string url)
    {
        // Only the root URL does anything: it applies the first node, so an empty node list throws
        // here.
        if (url == "/")
        {
            UpdateTerrainLimitsAndCoordOffset(DataManager.GetInstance().GetAllNode()[0]);
        }
    }

    public override void Setup()
    {
        Universes = transform.Find("Universes");
        Evlarel = transform.Find("Evlarel");
        SwitchMap = transform.Find("SwitchMap");
        List<DataNode> menus = DataManager.GetInstance().GetAllNode();

        SetButtons(menus);
        // A canvas kept alive by DontDestroyOnLoad is reused, so Init and its click listener are
        // added only once.
        backApp = FindObjectOfType<BackOnOtherApp>();
        if (backApp == null)
        {
            backApp = Instantiate(Resources.Load<GameObject>("BackCanvas")).GetComponent<BackOnOtherApp>();
            backApp.Init();
        }
        backApp.gameObject.SetActive(false);
        BaseApplication.GetInstance().WorldMng.SetMode(2);
        SetVideo();
    }

    private void SetVideo()
    {
        // The URL is the style path's file name without extension, resolved by MediaManager; a new
        // 500x282 texture links player and image.
        Component comp = transform.Find("Evlarel/Video");
        RawImage img = comp.GetComponentInChildren<RawImage>();
        VideoPlayer video = comp.GetComponentInChildren<VideoPlayer>();
        var path = Style.GetStyle("DemoComMenu").GetString(DemoComMenuStyle.Video);
        string fileName = Path.GetFileNameWithoutExtension(path);
        video.url = MediaManager.GetInstance().GetFile(fileName);
        RenderTexture rt = new RenderTexture(500, 282, 24);
        video.targetTexture = rt;
        img.texture = rt;
    }

    public override void UpdateLanguage()
    {
    }

    private void SetButtons(List<DataNode> pMenus)
    {
        for (int i = 0; i < pMenus.Count; i++)
        {
            // Declared inside the loop so each listener captures its own node.
            DataNode lNode = pMenus[i];
            if (i < Universes.childCount)
            {
                Universes.GetChild(i).GetComponentInChildren<Button>().onClick.AddListener(() => ClickOnUniverse(lNode));
            }
            if (i < SwitchMap.childCount)
            {
                SwitchMap.GetChild(i).GetComponentInChildren<Text>(true).text = (string) lNode.ContentNode["terrainName"];
                Button lButton = SwitchMap.GetChild(i).GetComponentInChildren<Button>();
                lButton.onClick.AddListener(() => SwitchMapLimits(lNode, lButton));
                // Starts highlighted because NavigateTo("/") applies node 0.
                if (i == 0)
                {
                    lButton.image.color = Color.green;
                }
            }
        }
    }
    private void ClickOnUniverse(DataNode lNode)
    {
        Debug.Log("Launch : " + lNode.Name);
        backApp.gameObject.SetActive(true);
        // Downloads stay off until BackOnOtherApp sets the flag back.
        DataDownloader.ignoreDownload = true;
        UpdateTerrainLimitsAndCoordOffset(lNode);

        CopyDataFile((string) lNode.ContentNode["dataFile"]);

        BaseApplication.GetInstance().SwitchApplication((string)lNode.ContentNode["configPath"], (string)lNode.ContentNode["styleFile"]);
    }

    private void CopyDataFile(string filepath)
    {
        // Every top-level file in json-fr is deleted before the copy, so no other data file
        // remains beside the new one.
        string StreamingAssetsDataJson = Path.Combine(Application.streamingAssetsPath, "json-fr");
        string[] files = Directory.GetFiles(StreamingAssetsDataJson);
        foreach(string fp in files)
        {
            File.Delete(fp);
        }
        string newfile = Path.Combine(StreamingAssetsDataJson, Path.GetFileName(filepath));
        File.Copy(filepath, newfile);
    }

    private void SwitchMapLimits(DataNode pNode, Button pButton)
    {
        UpdateTerrainLimitsAndCoordOffset(pNode);

        Button[] lButtons = SwitchMap.GetComponentsInChildren<Button>();
        foreach(Button lbtn in lButtons)
        {
            if (lbtn == pButton)
            {
                lbtn.image.color = Color.green;
            }
            else
            {
                lbtn.image.color = Color.white;
            }
        }
    }

    // Update the terrain limits before loading the scene
    private void UpdateTerrainLimitsAndCoordOffset(DataNode lNode)
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        // The four parsed components are truncated to int; the last two arguments are fixed.
        Vector4 lVec4 = Utils.Str2Vec4((string)lNode.ContentNode["terrainBoundaries"]);
        TerrainBoundaries? boundaries = new TerrainBoundaries((int)lVec4.x, (int)lVec4.y, (int)lVec4.z, (int)lVec4.w, -265000, 385000);
        lApp.WorldMng.SetLimits(boundaries);

        lApp.CoordSystem.Offset = new Vector2(lNode.ContentNode["offset"][0].AsFloat, lNode.ContentNode["offset"][1].AsFloat);

        //Update configuration
        ConfigurationManager.ChangeConfiguration((string)lNode.ContentNode["configPath"]);

        // For example, a center_distance of 1000 at scale 0.01 gives 10 world units from the
        // converted center.
        Vector3 lVec3 = lApp.CoordSystem.GPSToWorld(new GPSCoords (lNode.ContentNode["center"][0].AsFloat, lNode.ContentNode["center"][1].AsFloat));
        float distance = lNode.ContentNode["center_distance"].AsFloat;
        distance *= lApp.CoordSystem.Scale;
        var newPos = lApp.CameraMgr.CenteringCoordsOn(lVec3, distance);
        BaseApplication.GetInstance().CameraMgr.SetPos(newPos);
    }

    protected override void Update()
    {
        base.Update();
        // W switches to mode 3, S back to the mode 2 that Setup sets.
        if (Input.GetKeyDown(KeyCode.W))
        {
            BaseApplication.GetInstance().WorldMng.SetMode(3);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            BaseApplication.GetInstance().WorldMng.SetMode(2);
        }
    }
}
