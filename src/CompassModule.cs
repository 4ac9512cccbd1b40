/*
 * Turns this object into a full-screen UI container on the main canvas and caches the camera
 * manager's transform. Activate and Deactivate toggle the whole GameObject; Update calls
 * UpdateModule, which is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CompassModule : MonoBehaviour, IModule
{
    private Transform camTransform;

    public Image compassMobilePart;
    public Image compassStaticPart;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {


        // Adding a RectTransform replaces the plain Transform so the object can be laid out as UI.
        RectTransform UIParent = gameObject.AddComponent<RectTransform>();
        UIParent.SetParent(BaseApplication.GetInstance().MainCanvas.transform); //init parenting
        
        // Full-range anchors with zero offsets stretch the container over its parent.
        UIParent.anchorMin = new Vector2(0,0);
        UIParent.anchorMax = new Vector2(1,1);
        UIParent.offsetMin= Vector2.zero;
        UIParent.offsetMax= Vector2.zero;
        
        
        // SetParent keeps world scale by default, so the local scale is reset to avoid inheriting
        // the canvas scale.
        UIParent.localScale = Vector3.one;

        camTransform = BaseApplication.GetInstance().CameraMgr.transform;

        yield return null;
        
    }

    void Update()
    {
        UpdateModule();
    }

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

    public void UpdateModule()
    {
        
    }

    public void UpdateLanguage()
    {
        
    }

}
