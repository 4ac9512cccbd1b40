/*
 * Application startup. InitApp selects summer, loads the main canvas and its menu manager, and
 * gives the camera the full screen. StartApp then navigates to the root menu.
 */
using System.Collections;
using UnityEngine;

public class JalrobexApp : BaseApplication
{
    protected override void InitApp()
    {
        Season.selectedSeason = SeasonEnum.SUMMER;
        MainCanvas = Instantiate(Resources.Load<GameObject>("JalrobexCanvas")).GetComponent<Canvas>();
        MenuMgr = MainCanvas.GetComponentInChildren<MenuManager>();
        CameraMgr.SetRectView(new Rect(0, 0, 1, 1));
    }

    protected override IEnumerator StartApp()
    {
        MenuMgr.NavigateTo("/");
        yield return null;
    }
}
