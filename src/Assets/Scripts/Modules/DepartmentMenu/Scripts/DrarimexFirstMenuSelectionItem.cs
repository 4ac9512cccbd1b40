/*
 * Defines the style and data enumeration types tied to a first-level menu tile, and the tile
 * itself, which shows a node's name over a tinted image. The node with id "departement", and any
 * node whose point lies at the configured coordinates, gets the main color. Every other node gets
 * the secondary color.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DrarimexFirstMenuSelectionItemStyle : InfosEnum
{
    public DrarimexFirstMenuSelectionItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }

    public override string GetRefClassName() {return "DrarimexFirstMenuSelectionItem";}
    public override MenuType GetMenuType()   { return MenuType.MenuItem;}
}

public class DrarimexFirstMenuSelectionItemData : InfosEnum
{
    public DrarimexFirstMenuSelectionItemData(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }

    public override string GetRefClassName() { return "DrarimexFirstMenuSelectionItem"; }
    public override MenuType GetMenuType() { return MenuType.MenuItem; }
}

public class DrarimexFirstMenuSelectionItem : MonoBehaviour, IMenu<DrarimexFirstMenuSelectionItemStyle, DrarimexFirstMenuSelectionItemData>
{
    public RectTransform RectTr { get; set; }
    public DataNode      CurrentData { get; set; }
    public bool          IsSelected { get; set; }
    public bool          IsPopup => false;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr        = GetComponent<RectTransform>();
        CurrentData   = pDesc;
        RectTr.Find("Text").GetComponent<Text>().text = pDesc.Name;

        // Both colors are read with DrarimexMenuStyle keys, not with this item's own style type.
        if (pDesc.Id == "departement" || IsLocal()) {
            RectTr.Find("Image").GetComponent<Image>().color = pStyle.GetColor(DrarimexMenuStyle.mainColor);
        } else {
            RectTr.Find("Image").GetComponent<Image>().color = pStyle.GetColor(DrarimexMenuStyle.secondaryColor);
        }
    }

    bool IsLocal() {
        if (CurrentData.MapObject is Point) {
            // Only the two coordinates are compared, as Vector2 values, and Unity's Vector2
            // equality tolerates tiny floating-point differences. A node whose map object is not a
            // Point is never local.
            return (CurrentData.MapObject as Point).GPSCoord.ToVector2() == ConfigurationManager.TabCoord.ToVector2();
        }
        return false;
    }

    public IEnumerator OnOpen() {
        yield break;
    }

    public IEnumerator OnClose()
    {
        try {
            // Exceptions from Destroy are swallowed, and the coroutine ends at once.
            Destroy(this.gameObject);
        }
        catch { }

        yield break;
    }

    public void Select(DataNode pNode)
    {
    }
    public void Deselect(DataNode pNode)
    {
    }
}
