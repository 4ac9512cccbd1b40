/*
 * Rescales every stop area marker from camera height once Setup has finished, which the init flag
 * enforces.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class StopAreaModule : GenericMapModule<StopArea>
{
    public override IEnumerator Setup(Style pStyle, List<DataNode> pNodes, string pLanguage = "fr")
    {
        // Base setup always runs with "fr", whatever pLanguage is.
        yield return base.Setup(pStyle, pNodes, "fr");

        cam = BaseApplication.GetInstance().CameraMgr;
        init = true;
    }

    public Vector3 minScale = Vector3.one * 0.25f;
    public Vector3 maxScale = Vector3.one * 2;
    CameraManager cam;
    bool init = false;

    public override void UpdateModule()
    {
        if (!init)
            return;

        // k is camera height normalized between the two altitudes, and Vector3.Lerp clamps it to
        // 0..1; with range 0 to 1000 and camera at 500, k is 0.5 and the scale is 1.125.
        float k = (cam.GetCamera().transform.position.y - cam.minAltitudeAboveTerrain) / (cam.maxAltitude - cam.minAltitudeAboveTerrain);
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].transform.localScale = Vector3.Lerp(minScale, maxScale, k);
        }
    }

    void Update()
    {
        UpdateModule();
    }
}
