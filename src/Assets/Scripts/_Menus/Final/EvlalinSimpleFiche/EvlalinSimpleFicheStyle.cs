/*
 * Declares the style entry set for EvlalinSimpleMenu, a main menu, holding one colour entry for
 * the menus' background.
 */
using UnityEngine;

public class EvlalinSimpleMenuStyle : InfosEnum
{
    public static EvlalinSimpleMenuStyle BackgroundColor = new EvlalinSimpleMenuStyle("EvlalinSimpleMenu_BackgroundColor", InfosEnum.InfosType.Color, "Couleur de fond des menus");
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override string GetRefClassName() { return "EvlalinSimpleMenu"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public EvlalinSimpleMenuStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
}
