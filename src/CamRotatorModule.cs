/*
 * Builds an on-screen strip that scrolls a panoramic texture with the camera heading and lets
 * drags on it rotate the camera. Setup creates a background image anchored at the bottom centre of
 * the main canvas, a centre overlay that lets raycasts through, and a RawImage child carrying
 * ImageRotatorZone, which handles the drags and scrolling. The RawImage uvRect spans the fraction
 * of a full turn that the camera sees. Every frame Update shows the strip only in Basic camera
 * mode while the SimulationModule profile object is inactive, so Setup must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CamRotatorModule : MonoBehaviour, IModule
{
    void Update()
    {
        UpdateModule();
    }

    public void Activate() { }

    public void Deactivate() 
    {	
    }

    public bool SetMode(int pMode) 
    {
        return true; 
    }

    RawImage mImg;
    GameObject RotatorUI;
    ImageRotatorZone imgRotator;

    /// <summary>
    /// Holds -1 before any drag and int.MinValue after a drag ends.
    /// </summary>
    public int PointerIdUse
    {
        get
        {
            return imgRotator.currentPointerId;
        }
    }
    
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        RotatorUI = new GameObject("RotatorBg");
        // Layer 5 is Unity's built-in UI layer.
        RotatorUI.layer = 5;

        
        RotatorUI.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RotatorUI.transform.SetAsLastSibling();
        
        Texture2D frontTexture = pStyle.GetTexture2D(CamRotatorModuleStyle.FrontImage, FilterMode.Trilinear, TextureWrapMode.Repeat);
        
        float horizFOV = BaseApplication.GetInstance().CameraMgr.GetCamera().fieldOfView*Mathf.Deg2Rad;
        // Camera.fieldOfView is the vertical angle, so scaling its half-angle tangent by aspect
        // yields the horizontal angle, which is stored in vertFov.
        float vertFov = 2 * Mathf.Atan(Mathf.Tan(horizFOV / 2) * BaseApplication.GetInstance().CameraMgr.GetCamera().aspect);
        // This is the share of a full turn in view, e.g. 90 degrees gives 0.25.
        float angleView = Mathf.Rad2Deg * vertFov/360;
        
        float width = pStyle.GetVec2(CamRotatorModuleStyle.Size).x;
        float aspectRatio = frontTexture.height / (float)frontTexture.width;

        // The strip shows angleView of the texture, so the full texture would be width / angleView
        // wide; multiplying by the texture aspect keeps proportions, e.g. 400 / 0.25 * (128 /
        // 2048) = 100.
        float height = width/ angleView * aspectRatio;

        GameObject center = new GameObject("center");
        center.transform.SetParent(RotatorUI.transform);
        
        Image image2 = center.AddComponent<Image>();
        image2.sprite = pStyle.GetSprite(CamRotatorModuleStyle.CenterImage);
        image2.rectTransform.anchorMin = Vector2.zero;
        image2.rectTransform.anchorMax = Vector2.one;
        image2.rectTransform.offsetMin = Vector2.zero;
        image2.rectTransform.offsetMax = Vector2.zero;
        image2.preserveAspect = true;

        CanvasGroup cg = center.AddComponent<CanvasGroup>();
        // The overlay must not catch pointer events, or drags would never reach the rotator zone
        // beneath it.
        cg.blocksRaycasts = false;
        

        Image image = RotatorUI.AddComponent<Image>();
        image.sprite = pStyle.GetSprite(CamRotatorModuleStyle.Background);
        
        
        //zone de rotation
        RectTransform rectZone = image.rectTransform;
                rectZone.localScale = new Vector3(1,1,1);
                // With pivot and anchors at bottom centre, the style Position is an offset from
                // the middle of the canvas's bottom edge.
                rectZone.pivot = rectZone.anchorMax = rectZone.anchorMin = new Vector2(0.5f,0);
                rectZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                rectZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                rectZone.anchoredPosition3D=pStyle.GetVec3(CamRotatorModuleStyle.Position);

        GameObject rotatortImgGO = new GameObject("RotatorImage");
           rotatortImgGO.transform.SetParent(rectZone);
           imgRotator = rotatortImgGO.AddComponent<ImageRotatorZone>();
           mImg = rotatortImgGO.AddComponent<RawImage>();
           mImg.rectTransform.anchorMax = new Vector2(1,1);
           mImg.rectTransform.anchorMin = new Vector2(0,0);
           mImg.rectTransform.offsetMin = new Vector2(0,0);
           mImg.rectTransform.offsetMax = new Vector2(0,0);
            
           mImg.texture = frontTexture;
           // Starting at -angleView / 2 centres the visible window on texture u = 0; the Repeat
           // wrap mode makes negative u wrap around.
           mImg.uvRect = new Rect((-angleView/2), 0, angleView, 1);

           // ImageRotatorZone adds heading / 360 to this start offset each frame.
           imgRotator.textureDelta = mImg.uvRect.x;

        yield return null;
    }

    private void OnClick()
    {
        BaseApplication.GetInstance().CameraMgr.AnimateRotAround(90, 0.5f);
    }

    public void UpdateModule()
    {
        bool prevalActive = false;

        SimulationModule wlSim;
        // Without a SimulationModule, prevalActive stays false and only the camera mode decides.
        if (BaseApplication.GetModule<SimulationModule>(out wlSim))
        {
            prevalActive=wlSim.mProfil.gameObject.activeSelf;
        } 

        RotatorUI.SetActive(BaseApplication.GetInstance().CameraMgr.Mode == CamMode.Basic && !prevalActive);
    }

    

    public void UpdateLanguage()
    {
        
    }



}
