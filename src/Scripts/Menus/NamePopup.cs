/*
 * Shows a small name label for a node's 3D map object, keeps it pinned to the object's projected
 * screen position, and closes it when the label drifts too far or the object is deactivated.
 * NamePopupStyle provides the size, the screen offset and the colours; the static currentOpen
 * list, shared by all instances, stops a second label from opening for a node already shown. Init
 * places the popup, OnOpen widens it from zero, and Close runs the shrink animation in OnClose,
 * which removes the node from currentOpen and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NamePopupStyle : InfosEnum
{
    //INFO DE DATATREE
    public static NamePopupStyle
         Size = new NamePopupStyle("NamePopup_Size", InfosType.Vector2, "Taille de la popup")
        , Delta = new NamePopupStyle("NamePopup_Delta", InfosType.Vector2, "Delta appliquer à la position du menu")
        , Color = new NamePopupStyle("NamePopup_Color", InfosType.Color, "Couleur du fond de popup")
        , TxtColor = new NamePopupStyle("NamePopup_TxtColor", InfosType.Color, "Couleur du text de popup")
        ;

    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override string GetRefClassName() { return "NamePopup"; }
    public override MenuType GetMenuType() { return MenuType.Popup; }
    public NamePopupStyle(string name, InfosType type, string desc) : base(name, type, desc, null) { }
}


public class NamePopupData : InfosEnum
{
    //INFO DE BEHAVIOUR
    //pas besoin les popup sont separer entre des liens et des menu
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override string GetRefClassName() { return "NamePopup"; }
    public override MenuType GetMenuType() { return MenuType.Popup; }
    public NamePopupData(string name, InfosType type, string desc) : base(name, type, desc, null) { }
}


public class NamePopup : MonoBehaviour, IMenu<NamePopupStyle, NamePopupData>
{
    /// <summary>
    /// Entries are added in Init and removed only at the end of OnClose, after the closing
    /// animation.
    /// </summary>
    public static List<DataNode> currentOpen = new List<DataNode>();

    Style currentStyle;
    Vector2 size, delta;
    Vector3 worldPos;
    Camera cam;
    Vector2 startPos;
    /// <summary>
    /// Set by the first Close call so that repeated calls, such as those from Update every frame,
    /// start OnClose only once.
    /// </summary>
    bool close = false;

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // Si la popup est deja ouverte on supprime
        if (currentOpen.Contains(pDesc))
        {
            // The new duplicate is destroyed and the label already open stays.
            Destroy(gameObject);
            return;
        }
        currentOpen.Add(pDesc);
        RectTr = GetComponent<RectTransform>();
        RectTr.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);

        // Pour avoir toujours la popup derriere les facettes        
        RectTr.SetAsFirstSibling();

        CurrentData = pDesc;
        currentStyle = pStyle;

        cam = BaseApplication.GetInstance().CameraMgr.GetCamera();

        GetComponent<Image>().color = currentStyle.GetColor(NamePopupStyle.Color);
        Text lTxt = GetComponentInChildren<Text>();
        lTxt.color = currentStyle.GetColor(NamePopupStyle.TxtColor);

        lTxt.text = pDesc.Name;

        // voir si des styles changent ces valeurs
        size = currentStyle.GetVec2(NamePopupStyle.Size);
        delta = currentStyle.GetVec2(NamePopupStyle.Delta);

        // Width starts at 0 with full height, so the opening animation grows it horizontally to
        // size.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // The text gets its final width, 20 less than the popup, before the popup itself is
        // widened.
        lTxt.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x - 20);
        lTxt.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // initialiser la position vers le node object 3D a qui on rajoute un l'offset
        worldPos = pDesc.MapObject.gameObject.transform.position;
        // startPos keeps the first screen position as the reference for the drift check in Update.
        RectTr.anchoredPosition = startPos = RectTransformUtility.WorldToScreenPoint(cam, worldPos) + delta;
        GetComponent<Button>().onClick.AddListener(Close);
    }

    public System.Collections.IEnumerator OnOpen()
    {
        UIAnim_ChangeSize lAnim = new UIAnim_ChangeSize(0.3f, RectTr, size, InterpolationType.Berp, 0, true, true);
        yield return lAnim.DoAnimation();
    }

    public System.Collections.IEnumerator OnClose()
    {

        UIAnim_ChangeSize lAnim = new UIAnim_ChangeSize(0.1f, RectTr, new Vector2(0, size.y), InterpolationType.Lerp, 0, true, true);
        yield return lAnim.DoAnimation();
        currentOpen.Remove(CurrentData);
        try
        {
            // Any exception thrown by Destroy here is caught and ignored.
            Destroy(gameObject);
        }
        catch { }
    }

    void Close()
    {
        if (close)
            return;
        close = true;
        StartCoroutine(OnClose());
    }

    void Update()
    {
        if (cam != null)
        {
            RectTr.anchoredPosition = RectTransformUtility.WorldToScreenPoint(cam, worldPos) + delta;
            // Closes once the label has moved more than a tenth of the screen width from startPos,
            // compared as squared lengths: at 1920 pixels wide the limit is 192 pixels, 36864
            // squared; it also closes when the map object is deactivated.
            if ((startPos - RectTr.anchoredPosition).sqrMagnitude > Screen.width * 0.1f * (Screen.width * 0.1f) || !CurrentData.MapObject.gameObject.activeSelf)
            {
                Close();
            }
        }
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
