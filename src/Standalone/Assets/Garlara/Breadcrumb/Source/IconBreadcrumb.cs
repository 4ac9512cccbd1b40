/*
 * Extends the simple breadcrumb with an icon. The style class adds icon and icon-colour keys on
 * top of the inherited breadcrumb keys. The data class only files the inherited data under
 * "IconBreadcrumb". The component runs the base setup, then applies the icon sprite and colour to
 * its "Icon" child.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconBreadcrumbStyle : SimpleBreadcrumbStyle
{
    public static IconBreadcrumbStyle Icon = new IconBreadcrumbStyle("IconBreadcrumb_icon", InfosType.Image, "(50x50) Icone affichée");
    public static IconBreadcrumbStyle IconColor = new IconBreadcrumbStyle("IconBreadcrumb_iconColor", InfosType.Color, "Couleur de l'icône");

    public override string GetRefClassName()
    {
        return "IconBreadcrumb";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Breadcrumb;
    }

    public IconBreadcrumbStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {

    }
}

public class IconBreadcrumbData : SimpleBreadcrumbData
{
    public override string GetRefClassName()
    {
        return "IconBreadcrumb";
    }

    public IconBreadcrumbData(string name, InfosType type, string desc) : base(name, type, desc)
    {

    }
}

public class IconBreadcrumb : SimpleBreadcrumb , IMenu<IconBreadcrumbStyle,IconBreadcrumbData>
{
    Image mIcon;

    public override void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // The base returns early when pDesc is already the current node, but the icon below is
        // still looked up and restyled.
        base.Init(pDesc, pParent, pStyle);
        mIcon = transform.Find("Icon").GetComponent<Image>();

        mIcon.sprite = pStyle.GetSprite(IconBreadcrumbStyle.Icon);
        mIcon.color = pStyle.GetColor(IconBreadcrumbStyle.IconColor);
    }
}
