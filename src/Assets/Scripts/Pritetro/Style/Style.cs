/*
 * Declares the entries of the "Shadow" style as static ShadowStyle values, with Boolean types for
 * the enable flags and Color types for the images. They are classed as Style enumerations under
 * the Other menu. GetRefClassName returns "Shadow", the name ShadowScript passes to Style.GetStyle
 * before reading these entries.
 */
using System;
using UnityEngine;

public class ShadowStyle : InfosEnum
{
    public ShadowStyle(string name, InfosType type, string description) : base(name, type, description, null) { }

    public static ShadowStyle shadow_enable = new ShadowStyle("Shadow_enable", InfosType.Boolean, "Si vrai, active les ombres sur les scrolls");
    public static ShadowStyle shadow_image = new ShadowStyle("Shadow_image", InfosType.Color, "Shadow bottom");

    public static ShadowStyle shadowTop_enable = new ShadowStyle("Shadow_Top_enable", InfosType.Boolean, "Si vrai, active les ombres haute sur les scrolls");
    public static ShadowStyle shadowTop_image = new ShadowStyle("Sahdow_Top_image", InfosType.Color, "Shadow top");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Shadow";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}
