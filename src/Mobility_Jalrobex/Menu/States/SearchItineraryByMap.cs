/*
 * Shows the panel used while a destination is picked on the map. Init stretches the panel over the
 * menu space, fixes its width and fades it in over 0.2 s. Closing fades it out and destroys it.
 */
using System.Collections;
using static Jalrobex_Mobility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SearchItineraryByMapState : IState
{
    RectTransform menu;

    public IEnumerator Init(RectTransform menuSpace, string url)
    {
        GameObject lMenu = GameObject.Instantiate(Resources.Load<GameObject>("Jalrobex_SelectByMap"));
        menu = lMenu.GetComponent<RectTransform>();
        menu.SetParent(menuSpace);
        menu.offsetMax = Vector2.zero;
        menu.offsetMin = Vector2.zero;
        // Runs after the zero offsets, so the width of 500 replaces the horizontal stretch while
        // the height still fills the space.
        menu.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 500f);
        menu.GetComponent<CanvasGroup>().alpha = 0f;

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 1f, false);
        yield return lAnim.DoAnimation();
    }

    

    public IEnumerator UpdateState(string url)
    {
        yield break;
    }

    public IEnumerator Closing()
    {

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 0f, false);
        yield return lAnim.DoAnimation();

        GameObject.Destroy(menu.gameObject);
    }
}
