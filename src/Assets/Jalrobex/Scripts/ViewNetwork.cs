/*
 * Menu state that shows the transport network. Init builds the panel, hides the mobility group and
 * all stop areas and stop points, shows every direction, fades the panel in, then runs
 * UpdateState. UpdateState moves the camera to the selected node, shows only the directions of
 * that node and its children, and swaps the node menu inside the scroll view when the selection
 * changes.
 */
using static Jalrobex_Mobility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ViewNetworkState : IState
{
    private RectTransform menu;
    private RectTransform content;
    private ScrollRect scroll;
    private DirectionModule dirMod;
    private GenericMapModule<StopArea> stopAreaMod;
    private GenericMapModule<StopPoint> stopPtMod;

    private IMenu<InfosEnum, InfosEnum> currentMenu;

    public IEnumerator Init(RectTransform menuSpace, string url)
    {
        var buf = GameObject.Instantiate(Resources.Load<GameObject>("Jalrobex_NetworkMenu"));
        menu = buf.GetComponent<RectTransform>();

        menu.SetParent(menuSpace);
        menu.offsetMax = Vector2.zero;
        menu.offsetMin = Vector2.zero;

        content = menu.Find("Scroll View/Viewport") as RectTransform;
        scroll = buf.transform.GetComponentInChildren<ScrollRect>();

        menu.GetComponent<CanvasGroup>().alpha = 0;
        BaseApplication.GetInstance().Disp3D.HideGroup("mobility");
        // The three modules are assumed to be registered; the HideAll calls below fail if one is
        // missing.
        BaseApplication.GetModule<DirectionModule>(out dirMod);
        BaseApplication.GetModule<GenericMapModule<StopArea>>(out stopAreaMod);
        BaseApplication.GetModule<GenericMapModule<StopPoint>>(out stopPtMod);
        dirMod.HideAll();
        stopAreaMod.HideAll();
        stopPtMod.HideAll();
        dirMod.ShowAll();
        
        UIAnimation lAnimation = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 1, false, 0f);
        yield return lAnimation.DoAnimation();
        yield return UpdateState(url);
    }

    public IEnumerator UpdateState(string url)
    {
        MoveCameraToViewSelection(url);
        var lNode = DataManager.GetInstance().GetNode(url);

        // Hiding first clears the directions of the previous selection before the new subset is
        // shown.
        dirMod.HideAll();
        dirMod.ShowAll(DataManager.GetInstance().GetNodeAndChildren(url));

        if (lNode != null)
        {
            // The menu is rebuilt only when the node differs from the one shown. The old menu is
            // closed first so only one menu lives in the viewport. An unknown url keeps the
            // current menu.
            if (currentMenu == null || currentMenu.CurrentData != lNode)
            {
                if (currentMenu != null)
                {
                    yield return currentMenu.OnClose();
                }
                currentMenu = BaseApplication.GetInstance().MenuMgr.CreateMenu(lNode, content, "");
                if (currentMenu != null)
                {
                    yield return currentMenu.OnOpen();
                }
            }
        }
        if (currentMenu != null)
        {
            // Points the scroll view at the menu's own RectTransform so that content is what
            // scrolls.
            scroll.content = currentMenu.RectTr;
        }
    }

    public IEnumerator Closing()
    {
        UIAnimation lAnimation = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 0, false, 0f);
        yield return lAnimation.DoAnimation();
        GameObject.Destroy(menu.gameObject);
    }

    private void MoveCameraToViewSelection(string url)
    {
        var node = DataManager.GetInstance().GetNode(url);
        CameraManager camMgr = BaseApplication.GetInstance().CameraMgr;
        // Nodes without a map object leave the camera where it is.
        if (node != null && node.MapObject != null)
        {

            camMgr.GoTo(node.MapObject.GetCamPositionToViewObject(), true);
        }
    }
}
