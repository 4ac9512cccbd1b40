/*
 * Sets up the demo application: it selects the summer season, loads the canvas from the
 * DemoComCanvas resource, takes its MenuManager and sets split camera views. At start it shows and
 * then hides all 3D data and navigates to the root menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemoComApp : BaseApplication
{
    protected override void InitApp()
    {
        Season.selectedSeason = SeasonEnum.SUMMER;
        MainCanvas = Instantiate(Resources.Load<GameObject>("DemoComCanvas")).GetComponent<Canvas>();
        MenuMgr = MainCanvas.GetComponentInChildren<MenuManager>();
        CameraMgr.SetRectView(new Rect(0.35f,0.3f,0.50f,0.5f), new Rect(0.26f, 0f, 0.74f, 1f));
    }

    protected override IEnumerator StartApp()
    {
        Disp3D.ShowAll();
        Disp3D.HideAll();
        MenuMgr.NavigateTo("/");
        yield return null;
    }
}
