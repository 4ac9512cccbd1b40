/*
 * Shows one transit line in a menu: a name, a coloured number badge, and a collapsible list of its
 * directions. Init fills the item from a DataNode, rebuilds one button per direction, adds a
 * styled separator, and leaves the item collapsed. ItemClicked animates the Directions container
 * and the item together, between the collapsed height itemHeight and itemHeight plus dirHeight.
 * Each direction button asks the menu manager to navigate to that child's URL. The two InfosEnum
 * classes declare the style keys this item reads; the data class declares none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Each static instance declares one style key with its value type and a label; GetRefClassName
/// ties the keys to "LineMenuItem".
/// </summary>
public class LineMenuItemStyle : InfosEnum
{
    public static LineMenuItemStyle BackgroundColor = new LineMenuItemStyle("LineMenuItem_background_color", InfosType.Color, "Couleur de fond");
    public static LineMenuItemStyle HighlightColor = new LineMenuItemStyle("LineMenuItem_highlight_color", InfosType.Color, "Couleur de séléction");
    public static LineMenuItemStyle TextColor = new LineMenuItemStyle("LineMenuItem_text_color", InfosType.Color, "Couleur du texte");
    public static LineMenuItemStyle Arrow = new LineMenuItemStyle("LineMenuItem_menuItemArrow", InfosType.Image, "Flèche du menu");
    public static LineMenuItemStyle ArrowColor = new LineMenuItemStyle("LineMenuItem_menuItemArrow_color", InfosType.Color, "Couleur de la flèche du menu");
    public static LineMenuItemStyle SeparatorColor = new LineMenuItemStyle("LineMenuItem_separator_color", InfosType.Color, "Couleur de séparation");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "LineMenuItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public LineMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc, null)
    {
    }
}

public class LineMenuItemData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "LineMenuItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public LineMenuItemData(string name, InfosType type, string desc) : base(name, type, desc, null)
    {
    }
}

public class LineMenuItem : MonoBehaviour, IMenu<LineMenuItemStyle, LineMenuItemData>
{
    public DataNode CurrentData { get; set; }
    public string Url { get; set; }
    public RectTransform RectTr { get; set; }
    public bool IsPopup { get { return false; } }
    public bool IsSelected { get; set; }

    private Text mNameTxt;
    private GameObject separator;
    private Style currentStyle;

    /// <summary>
    /// itemHeight is the collapsed height; dirHeight is the height the Directions container needs
    /// when expanded.
    /// </summary>
    private float itemHeight;
    private float dirHeight;

    private RectTransform DirectionsPart;

    /// <summary>
    /// Indique si l'item a été cliqué et s'il est ouvert ou fermé d'affichage des directions.
    /// </summary>
    private bool isOpen;
    
    public virtual void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        CurrentData = pData;
        currentStyle = pStyle;

        RectTr = GetComponent<RectTransform>();
        mNameTxt = transform.Find("ItemName").GetComponent<Text>();
        // Captured only on the first Init, so a later Init keeps the original collapsed height
        // even if the item is expanded at that moment.
        if (itemHeight == 0)
        {
            itemHeight = RectTr.rect.height;
        }

        Url = pData.Url;
        mNameTxt.text = pData.Name;
        mNameTxt.color = pStyle.GetColor(LineMenuItemStyle.TextColor);

        Image lineImg = transform.Find("LineBackground").GetComponent<Image>();
        // The badge colour, number and text colour come from the node's "color", "number" and
        // "textColor" content fields.
        lineImg.color = Utils.Str2Color(CurrentData.ContentNode["color"]);
        Text valueTxt = lineImg.GetComponentInChildren<Text>();
        valueTxt.text = CurrentData.ContentNode["number"];
        valueTxt.color = Utils.Str2Color(CurrentData.ContentNode["textColor"].Value);

        transform.Find("FakeButton").GetComponent<Button>().onClick.AddListener(ItemClicked);

        CreateDirections();
        CreateSeparator();

        // Directions is shrunk to zero and the item reset to itemHeight, so the item always comes
        // out of Init collapsed.
        DirectionsPart.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        DirectionsPart.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, itemHeight);
    }

    /// <summary>
    /// Removes the existing direction children, then adds one button per child node. Each row adds
    /// 5 px of spacing plus its height, and 5 px more closes the list. Example: three 40 px rows
    /// give 3 × 45 + 5 = 140; no children give 0.
    /// </summary>
    private void CreateDirections()
    {
        DirectionsPart = transform.Find("Directions") as RectTransform;
        List<GameObject> lLst = new List<GameObject>();
        for (int i = 0; i < DirectionsPart.childCount; i++)
        {
            lLst.Add(DirectionsPart.GetChild(i).gameObject);
        }
        for (int i = 0; i < lLst.Count; i++)
        {
            Destroy(lLst[i]);
        }

        dirHeight = 0;

        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            DataNode lNode = CurrentData.Children[i];
            string lName = lNode.Name;
            GameObject lDirection = Instantiate(Resources.Load<GameObject>("DirectionMenuItem"));
            lDirection.GetComponentInChildren<Text>().text = lName;
            // lNode is declared inside the loop, so each listener captures its own node and URL.
            lDirection.GetComponent<Button>().onClick.AddListener(() => { BaseApplication.GetInstance().MenuMgr.NavigateTo(lNode.Url); });
            lDirection.transform.SetParent(DirectionsPart);

            // The height is read right after instantiation, so it is the prefab's height.
            dirHeight += 5 + (lDirection.transform as RectTransform).rect.height;
        }
        if (CurrentData.Children.Count != 0)
            dirHeight += 5;
    }

    /// <summary>
    /// Opening animates Directions to (width, dirHeight) and the item to (width, dirHeight +
    /// itemHeight), for example 140 + 60 = 200. Closing shrinks Directions to zero and the item
    /// back to itemHeight. Both take 0.2 s.
    /// </summary>
    private void ItemClicked()
    {
        float width = RectTr.rect.width;
        UIAnim_Group lAnimG = new UIAnim_Group(false, 0);

        if (!isOpen)
        {
            lAnimG.AddAnimation(new UIAnim_ChangeSize(0.2f, DirectionsPart, new Vector2(width, dirHeight), InterpolationType.Lerp, 0, true, true));
            lAnimG.AddAnimation(new UIAnim_ChangeSize(0.2f, RectTr, new Vector2(width, dirHeight + itemHeight), InterpolationType.Lerp, 0, true, true));

            isOpen = true;
        }
        else
        {
            lAnimG.AddAnimation(new UIAnim_ChangeSize(0.2f, DirectionsPart, new Vector2(0, 0), InterpolationType.Lerp, 0, true, true));
            lAnimG.AddAnimation(new UIAnim_ChangeSize(0.2f, RectTr, new Vector2(width, itemHeight), InterpolationType.Lerp, 0, true, true));

            isOpen = false;
        }

        StartCoroutine(lAnimG.DoAnimation());
    }

    #region item

    /// <summary>
    /// Créé le séparateur
    /// </summary>
    protected void CreateSeparator()
    {
        if (separator == null)
        {
            GameObject go = Instantiate(Resources.Load<GameObject>("Separator"));
            go.transform.SetParent(transform);
            separator = go;
            separator.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        separator.GetComponent<Image>().color = currentStyle.GetColor(LineMenuItemStyle.SeparatorColor);
    }

    #endregion

    /// <summary>
    /// Select, Deselect, OnOpen and OnClose satisfy IMenu. The first two do nothing, and the
    /// coroutines only wait one frame.
    /// </summary>
    public virtual void Select(DataNode pNode)
    {
    }

    public virtual void Deselect(DataNode pNode)
    {
    }

    public virtual System.Collections.IEnumerator OnOpen()
    {
        yield return null;
    }

    public virtual System.Collections.IEnumerator OnClose()
    {
        yield return null;
    }
}
