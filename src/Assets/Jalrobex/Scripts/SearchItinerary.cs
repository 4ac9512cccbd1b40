/*
 * Menu state for finding an itinerary. Init hides stop points, stop areas and directions in
 * whichever of those modules exist, places the itinerary panel so it fills the menu space, and
 * fades it in. Closing fades the panel out and destroys it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using static Jalrobex_Mobility;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;

public class SearchItineraryState : IState
{
    private RectTransform menu;

    public IEnumerator Init(RectTransform menuSpace, string url)
    {
        if (BaseApplication.GetModule<StopPointModule>(out StopPointModule spm))
        {
            spm.HideAll();
        }
        if (BaseApplication.GetModule<StopAreaModule>(out StopAreaModule sam))
        {
            sam.HideAll();
        }
        if (BaseApplication.GetModule<DirectionModule>(out DirectionModule dm))
        {
            dm.HideAll();
        }

        var buf = GameObject.Instantiate(Resources.Load<GameObject>("Jalrobex_FindItinerary"));
        menu = buf.GetComponent<RectTransform>();

        menu.SetParent(menuSpace);
        // Zero offsets stretch the panel to its parent's bounds.
        menu.offsetMax = Vector2.zero;
        menu.offsetMin = Vector2.zero;

        // Alpha starts at 0 so the 0.2 second animation fades the panel from invisible to fully
        // visible.
        menu.GetComponent<CanvasGroup>().alpha = 0;
        UIAnimation lAnimation = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 1, false, 0f);
        yield return lAnimation.DoAnimation();
    }

    public IEnumerator UpdateState(string url)
    {
        yield break;
    }

    public IEnumerator Closing()
    {
        UIAnimation lAnimation = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 0, false, 0f);
        yield return lAnimation.DoAnimation();
        GameObject.Destroy(menu.gameObject);
    }
}
