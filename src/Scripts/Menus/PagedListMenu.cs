/*
 * Declares the keys for a paged list menu: two style entries for the pagination chip image and its
 * colour, and a data enumeration with no keys, both tied to the PagedListMenu class as a main
 * menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PagedListMenuStyle : InfosEnum
{
    //INFO DE DATATREE
    public static PagedListMenuStyle
        PageChip = new PagedListMenuStyle("PagedListMenu_pageChip", InfosType.Image, "Puce utilisée pour la pagination"),
        PageChip_Color = new PagedListMenuStyle("PagedListMenu_pageChip_color", InfosType.Color, "Couleur de la puce")
        ;

    //INFO DE STYLE
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override string GetRefClassName() { return "PagedListMenu"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public PagedListMenuStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
}

/// <summary>
/// Declares no static key instances of its own, unlike the style class above.
/// </summary>
public class PagedListMenuData : InfosEnum
{
    //INFO DE BEHAVIOUR
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override string GetRefClassName() { return "PagedListMenu"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public PagedListMenuData(string name, InfosType type, string desc) : base(name, type, desc) { }

}
