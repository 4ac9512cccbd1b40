/*
 * Loads the departemental menu prefab as main canvas and menu manager, gives the camera the view
 * rect (0.6, 0.1, 0.4, 0.8), places the compass only when that module exists, then opens the menu
 * root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DepartementalApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject lmenu = Instantiate(Resources.Load<GameObject>("DepartementalMenu"));
        MainCanvas = lmenu.GetComponent<Canvas>();
        MenuMgr = lmenu.GetComponent<DepartementalMenuManager>();
        CameraMgr.SetRectView(new Rect(0.6f, 0.1f, 0.4f, 0.8f));
    }

    protected override IEnumerator StartApp()
    {
        DynamicCompassModule compass;
        if (GetModule<DynamicCompassModule>(out compass))  // Set position on screen
        {
            compass.SetGeometry(new Rect(1000, 0f, 920f, 75f));
        }

        MenuMgr.NavigateTo(@"/");
        yield return null;
    }
}
