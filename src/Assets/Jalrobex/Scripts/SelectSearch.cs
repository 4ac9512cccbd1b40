/*
 * Menu state that offers two ways to pick an itinerary. Init shows the selection panel with a
 * fade-in and wires its ByMap and ByAddress buttons. Each button asks the mobility module, when it
 * is present, to switch to the matching menu path. Closing fades the panel out and destroys it.
 */
using static Jalrobex_Mobility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SelectSearchState : IState
{
    private RectTransform menu;

    public IEnumerator Init(RectTransform menuSpace, string url)
    {
        var buf = GameObject.Instantiate(Resources.Load<GameObject>("Jalrobex_SelectItinerary"));
        menu = buf.GetComponent<RectTransform>();

        menu.SetParent(menuSpace);
        menu.offsetMax = Vector2.zero;
        menu.offsetMin = Vector2.zero;

        // Both children must exist in the prefab; otherwise Find returns null and wiring the
        // listener fails.
        menu.Find("ByMap").GetComponent<Button>().onClick.AddListener(ClickByMap);
        menu.Find("ByAddress").GetComponent<Button>().onClick.AddListener(ClickByAddress);

        menu.GetComponent<CanvasGroup>().alpha = 0;
        UIAnimation lAnimation = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 1, false, 0f);
        yield return lAnimation.DoAnimation();
    }

    private void ClickByMap()
    {
        // Nothing happens when no mobility module is registered.
        if (BaseApplication.GetModule<MobilityModule>(out MobilityModule mobMod))
        {
            mobMod.UpdateMenu("/mobility/itinerary_map");
        }
    }

    private void ClickByAddress()
    {
        if (BaseApplication.GetModule<MobilityModule>(out MobilityModule mobMod))
        {
            mobMod.UpdateMenu("/mobility/search_itinerary");
        }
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
