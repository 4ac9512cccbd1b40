/*
 * A minimal application. It builds a screen-overlay canvas with its own event system and input
 * module, a menu manager that only logs navigation requests, and a full-screen camera view.
 * StartApp then shows all 3D display content.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class EmptyApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject lCanvasGo = new GameObject("Empty");
        MainCanvas = lCanvasGo.AddComponent<Canvas>();
        MainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        lCanvasGo.AddComponent<EventSystem>();
        lCanvasGo.AddComponent<StandaloneInputModule>();
        MenuMgr = lCanvasGo.AddComponent<EmptyMenuManager>();
        // Both rectangles cover the whole normalized 0 to 1 viewport.
        CameraMgr.SetRectView(new Rect(0, 0, 1, 1), new Rect(0, 0, 1, 1));
    }

    protected override IEnumerator StartApp()
    {
        Disp3D.ShowAll();
        yield return null;
    }
}

public class EmptyMenuManager : MenuManager
{
    public override void NavigateTo(string url)
    {
        Debug.Log("Navigate to : "+url);
    }

    public override void Setup()
    {
        
    }

    public override void UpdateLanguage()
    {
        
    }
}
