/*
 * Places a "you are here" marker at the configured table coordinate, dropped onto the terrain, and
 * keeps it turned with the camera at a capped on-screen size. Setup creates the textured model
 * from the Here resource and positions the object. Update then calls UpdateModule every frame to
 * turn and rescale it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class YouAreHerePOI : MonoBehaviour, IModule
{
    /// <summary>
    /// The world width measured along the camera's right vector, and the largest screen size in
    /// pixels that this width may take.
    /// </summary>
    private const float modelWidth = 44f;
    private const float maxPixels = 11f;

    private Camera cam;
    private Style currentStyle;
    public float farSizeFactor = .4f;

    #region IModule interface

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public Vector3 WorldCoordinates
    {
        get;
        private set;
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        cam = BaseApplication.GetInstance().CameraMgr.GetCamera();
        currentStyle = pStyle;
        GameObject go = Instantiate(Resources.Load<GameObject>("Here"));
        go.transform.SetParent(transform);
        float ratio = pStyle.GetFloat(YouAreHerePOIStyle.Ratio);
        // The width stays 260 and the height follows the width/height ratio; for example, a ratio
        // of 2 gives a height of 130, raised by 65.
        float height = 260f / ratio;
        go.transform.position = new Vector3(0, height / 2, 0);
        go.transform.localScale = new Vector3(260, height, 260);
        go.transform.GetComponent<MeshRenderer>().material.mainTexture = currentStyle.GetTexture2D(YouAreHerePOIStyle.Img, FilterMode.Trilinear, TextureWrapMode.Clamp);

        // The table coordinate is converted to world space and then projected vertically onto the
        // terrain.
        WorldCoordinates = BaseApplication.GetInstance().CoordSystem.GPSToWorld(ConfigurationManager.TabCoord);
        WorldCoordinates = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(WorldCoordinates);
        transform.position = WorldCoordinates;
        yield break;
    }

    public void UpdateModule()
    {
        // Looking along the camera's forward vector makes the marker face the same way as the
        // camera, not toward the camera's position.
        Vector3 forward = cam.transform.forward;
        Vector3 right = cam.transform.right * modelWidth ;
        Vector3 p = transform.position + forward;
        transform.LookAt(new Vector3(p.x, p.y, p.z));
        // Scale is reset each frame before measuring, so the shrink factor below is not applied on
        // top of last frame's factor.
        transform.localScale = Vector3.one;

        //calculer l'échelle --
        Vector3 projeL = cam.WorldToScreenPoint(transform.position);
        Vector3 limit = cam.WorldToScreenPoint(transform.position + right);
        float pixelSize = (limit - projeL).magnitude;
        if (pixelSize > maxPixels)
        {
            float d = Mathf.Max(pixelSize / maxPixels, 1);
            transform.localScale = transform.localScale / d;
        }
    }
    void Update()
    {
        UpdateModule();
    }

    public void UpdateLanguage() { }

    #endregion
}
