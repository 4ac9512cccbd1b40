/*
 * Declares the style keys that EvlalinBreadcrumb.Init reads (icon and its colour, background and
 * text colours, text padding and a text style name), together with an empty companion Data class.
 * Both classes tie their entries to the class name "EvlalinBreadcrumb" and the Breadcrumb menu
 * type, differing only in Style versus Data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EvlalinBreadcrumbStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "EvlalinBreadcrumb";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Breadcrumb;
    }

    public EvlalinBreadcrumbStyle(string name, InfosType type, string desc) : base(name, type, desc)
    { }

    public static EvlalinBreadcrumbStyle Icon = new EvlalinBreadcrumbStyle("EvlalinBreadcrumbStyle_icon", InfosType.Image, "(176x176) Icone affichée sur le poi");
    public static EvlalinBreadcrumbStyle IconColor = new EvlalinBreadcrumbStyle("EvlalinBreadcrumbStyle_iconColor", InfosType.Color, "Couleur de l'icone");
    public static EvlalinBreadcrumbStyle BackgroundColor = new EvlalinBreadcrumbStyle("EvlalinBreadcrumbStyle_Background", InfosType.Color, "Couleur de fond");
    public static EvlalinBreadcrumbStyle TextColor = new EvlalinBreadcrumbStyle("EvlalinBreadcrumbStyle_TextColor", InfosType.Color, "Couleur de texte");
    /// <summary>
    /// The Vector4 is read by Init in left, top, right, bottom order.
    /// </summary>
    public static EvlalinBreadcrumbStyle TextPadding = new EvlalinBreadcrumbStyle("EvlalinBreadcrumb_textPadding", InfosType.Vector4, "Padding du texte");
    /// <summary>
    /// Holds the name of another Style that Style.GetStyle resolves, not text settings themselves.
    /// </summary>
    public static EvlalinBreadcrumbStyle TextStyle = new EvlalinBreadcrumbStyle("EvlalinBreadcrumb_textStyle", InfosType.String, "Référence sur le style de texte à appliquer");
}

/// <summary>
/// Has no entries; Init takes the label and the navigation target straight from the DataNode's Name
/// and Url.
/// </summary>
public class EvlalinBreadcrumbData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "EvlalinBreadcrumb";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Breadcrumb;
    }

    public EvlalinBreadcrumbData(string name, InfosType type, string desc) : base(name, type, desc)
    { }
}
