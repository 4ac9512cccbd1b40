/*
 * Shows a name label over a stop's map object and keeps it following the object on screen as the
 * camera moves. Init refuses a second popup for the same DataNode through the static currentOpen
 * list, starts the popup at zero width and places it. OnOpen then animates it to full width. Close
 * runs OnClose only once, which shrinks the popup, removes the node from currentOpen and destroys
 * the object. OnDestroy also removes the node, so destroying the popup by other means frees that
 * node for a new popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StopPointPopup : MonoBehaviour
{
    /// <summary>
    /// This list is shared by all popups and holds one entry per node that currently has a popup.
    /// </summary>
    public static List<DataNode> currentOpen = new List<DataNode>();

    public RectTransform RectTr { get; set; }

    public DataNode CurrentData { get; set; }
    public bool IsPopup
    {
        get
        {
            return true;
        }
    }

    public bool IsSelected
    {
        get; set;
    }

    private Style currentStyle;
    private Vector2 size;
    private Vector2 delta;
    private Vector3 worldPos;
    private CameraManager cam;
    private float deltaScale = 0.5f;
    private bool close;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // A duplicate destroys itself before setting anything. Its CurrentData and cam stay null,
        // so its OnDestroy leaves the existing entry in place and Update does nothing.
        if (currentOpen.Contains(pDesc))
        {
            Destroy(gameObject);
            return;
        }
        currentOpen.Add(pDesc);
        RectTr = GetComponent<RectTransform>();
        RectTr.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // The popup is made the first child of the main canvas, so it draws behind the canvas's
        // other children.
        RectTr.SetAsFirstSibling();
        CurrentData = pDesc;
        this.currentStyle = pStyle;
        cam = BaseApplication.GetInstance().CameraMgr;

        Text _text = transform.GetComponentInChildren<Text>();
        _text.text = pDesc.Name;

        size = currentStyle.GetVec2(NamePopupStyle.Size);
        delta = currentStyle.GetVec2(NamePopupStyle.Delta);

        // Width starts at zero so that OnOpen can grow it to size.x.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0.0f);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // The label is 20 units narrower than the full popup width.
        _text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x - 20.0f);
        _text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        worldPos = pDesc.MapObject.gameObject.transform.position;
        RectTr.anchoredPosition = RectTransformUtility.WorldToScreenPoint(cam.GetCamera(), worldPos) + delta;
    }

    public IEnumerator OnOpen()
    {
        UIAnim_ChangeSize anim = new UIAnim_ChangeSize(0.3f, RectTr, size, InterpolationType.Berp);
        yield return anim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        UIAnim_ChangeSize anim = new UIAnim_ChangeSize(0.1f, RectTr, new Vector2(0, size.y), InterpolationType.Lerp);
        yield return anim.DoAnimation();
        currentOpen.Remove(CurrentData);
        try
        {
            Destroy(gameObject);
        }
        catch
        {

        }
    }

    void OnDestroy()
    {
        try
        {
            currentOpen.Remove(CurrentData);
        }
        catch
        {

        }
    }

    public void Close()
    {
        // This guard stops repeated Close calls from starting a second shrink and destroy.
        if (close)
            return;
        close = true;
        StartCoroutine(OnClose());
    }

    void Update()
    {
        if (cam != null)
        {
            // alt is 0 at minimum altitude and 1 at maximum. The offset becomes delta × (1.05 −
            // alt) × 0.5, which is 0.525 of delta at the bottom and 0.025 at the top, so the label
            // closes in on the object as the camera rises.
            float alt = (cam.transform.position.y - cam.minAltitudeAboveTerrain) / (cam.maxAltitude - cam.minAltitudeAboveTerrain);


            RectTr.anchoredPosition = RectTransformUtility.WorldToScreenPoint(cam.GetCamera(), worldPos) + delta * (1.05f - alt) * deltaScale;
        }
    }
}
