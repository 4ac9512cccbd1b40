/*
 * Builds the application's UI from the EvlalinCanvas prefab and shows its root menu. InitApp
 * instantiates the canvas, finds its MenuManager and gives the camera a full-screen view. StartApp
 * then uses that MenuManager, so it depends on InitApp having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvlalinApp : BaseApplication
{
    protected override void InitApp()
    {
        MainCanvas = GameObject.Instantiate(Resources.Load("EvlalinCanvas") as GameObject).GetComponent<Canvas>();
        MenuMgr = MainCanvas.GetComponentInChildren<MenuManager>();
        CameraMgr.SetRectView(new Rect(0, 0, 1, 1), new Rect(0, 0, 1, 1));
    }

    protected override IEnumerator StartApp()
    {
        Disp3D.ShowAll();
        Disp3D.HideAll();
        // "/" is the root of the menu tree.
        MenuMgr.NavigateTo("/");

        yield return null;
    }
}
