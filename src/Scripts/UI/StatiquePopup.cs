/*
 * Shows an HTML page in a box over a full-screen, semi-transparent backdrop, which closes itself
 * when the HTML content asks to close. The two enumeration classes declare the style keys (box
 * width, height and position) and the data key (the HTML text), both tied to the popup by class
 * name. Init must run before OnOpen, because it sets CurrentData and builds the container and the
 * HTMLCreator that OnOpen fills. When the creator raises OnClose, the popup runs its own OnClose
 * coroutine, which destroys the game object one frame later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// StatiquePopup style
/// </summary>
public class StatiquePopupStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Ties these style keys to the StatiquePopup menu class by name.
    /// </summary>
    public override string GetRefClassName()
    {
        return "StatiquePopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public StatiquePopupStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    /// <summary>
    /// Read in Init as integers for the HTML box's width and height, and as a Vector3 for its
    /// anchored position.
    /// </summary>
    public static StatiquePopupStyle width = new StatiquePopupStyle("StatiquePopup_width", InfosType.Integer, "largeur de la popup");
    public static StatiquePopupStyle height = new StatiquePopupStyle("StatiquePopup_height", InfosType.Integer, "Hauteur de la popup");
    public static StatiquePopupStyle position = new StatiquePopupStyle("StatiquePopup_position", InfosType.Vector3, "position de la popup");
}

public class StatiquePopupData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "StatiquePopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public StatiquePopupData(string name, InfosType type, string desc) : base(name, type, desc) { }

    /// <summary>
    /// OnOpen looks up the content node with this entry's Value and passes that string to the HTML
    /// creator.
    /// </summary>
    public static StatiquePopupData HTML = new StatiquePopupData("html", InfosType.String, "texte html servant à générer le html");
}

public class StatiquePopup : MonoBehaviour, IMenu<StatiquePopupStyle, StatiquePopupData>
{
    /// <summary>
    /// Created in Init and stays null until Init has run, so OnOpen depends on Init having been
    /// called first.
    /// </summary>
    private HTMLCreator htmlCreator;
    private Vector2 size = Vector2.zero;
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }

    public bool IsPopup
    {
        get
        {
            return true;
        }
    }

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {
    }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        // Parents to the main canvas and ignores pParent, so the popup sits above the menus.
        RectTr.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
        // Zero offsets followed by an explicit size make the popup match the screen, for example
        // 1920 by 1080 pixels on a 1920x1080 display.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height);
        CurrentData = pDesc;

        GameObject lHtmlContainer = new GameObject("HtmlPart");
        lHtmlContainer.transform.SetParent(RectTr);
        Image lContainerImage = lHtmlContainer.AddComponent<Image>();
        lContainerImage.color = new Color(0, 0, 0, 0.3f);
        // Size and position come from the node's behaviour main style, not from the pStyle
        // argument.
        Style lStyle = CurrentData.Behaviour.MainStyle;
        size = new Vector2(lStyle.GetInteger(StatiquePopupStyle.width), lStyle.GetInteger(StatiquePopupStyle.height));
        // The top-left anchor and pivot make the style position an offset from the top-left
        // corner: (100, -50, 0) puts the box's top-left corner 100 px right and 50 px down.
        lContainerImage.rectTransform.anchorMin = new Vector2(0, 1);
        lContainerImage.rectTransform.anchorMax = new Vector2(0, 1);
        lContainerImage.rectTransform.pivot = new Vector2(0, 1);
        lContainerImage.rectTransform.offsetMin = Vector2.zero;
        lContainerImage.rectTransform.offsetMax = Vector2.zero;
        lContainerImage.rectTransform.anchoredPosition3D = lStyle.GetVec3(StatiquePopupStyle.position);
        lContainerImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        lContainerImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        htmlCreator = HTMLCreator.Create(lContainerImage.rectTransform);
        // The creator's close event routes back to this popup so that the HTML content can dismiss
        // it.
        htmlCreator.OnClose += HtmlCreator_OnClose;
    }

    private void HtmlCreator_OnClose(object sender, EventArgs e)
    {
        StartCoroutine(OnClose());
    }

    public IEnumerator OnClose()
    {
        // Waits one frame so the object is destroyed on a later frame rather than inside the
        // caller's event handling; any exception from Destroy is swallowed.
        yield return null;

        try
        {
            Destroy(this.gameObject);
        }
        catch
        {

        }
    }

    public IEnumerator OnOpen()
    {
        // When started through StartCoroutine, OnOpen finishes only after the creator's Init
        // routine has finished.
        yield return htmlCreator.Init((string)CurrentData.ContentNode[StatiquePopupData.HTML.Value], true);
    }
}
