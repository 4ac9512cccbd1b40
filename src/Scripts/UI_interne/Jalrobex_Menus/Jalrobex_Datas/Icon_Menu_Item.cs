/*
 * Declares the style keys for IconMenuItem, an icon sprite and a tint colour applied to it, plus a
 * data key set that adds nothing. Both classes inherit the simple menu item's keys and report
 * IconMenuItem as their class name.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconMenuItemStyle : SimpleMenuItemStyle
{
	public override string GetRefClassName()
	{
		return "IconMenuItem";
	}

	public IconMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
	{
	}

	public static IconMenuItemStyle Icon = new IconMenuItemStyle("IconMenuItem_icon", InfosType.Image, "(50x50) Icone à afficher");
	public static IconMenuItemStyle Icon_Color = new IconMenuItemStyle("IconMenuItem_iconColor", InfosType.Color, "Couleur appliquée à l'icone, pour conserver les couleurs, mettre du blanc");

}

public class IconMenuItemData : SimpleMenuItemData
{
	public override string GetRefClassName()
	{
		return "IconMenuItem";
	}

	public IconMenuItemData(string name, InfosType type, string desc) : base(name, type, desc)
	{
	}
}
