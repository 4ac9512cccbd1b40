/*
 * Two InfosEnum subtypes that both name SimpleListMenu and MenuType.Main. One lists its style
 * entries and the other lists its data entries.
 */
using UnityEngine;

public class SimpleListMenuStyle : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "SimpleListMenu";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Main;
	}

	public SimpleListMenuStyle(string name, InfosType type, string desc) : base(name, type, desc, null) { }

	/// <summary>
	/// Three color style entries, for the background, the separators and the separator text. Each
	/// is identified by its name string.
	/// </summary>
	public static SimpleListMenuStyle BackgroundColor = new SimpleListMenuStyle("SimpleListMenu_background_color", InfosType.Color, "Couleur de fond");
	public static SimpleListMenuStyle SeparatorColor = new SimpleListMenuStyle("SimpleListMenu_separator_color", InfosType.Color, "Couleur des séparateurs");
	public static SimpleListMenuStyle SeparatorTextColor = new SimpleListMenuStyle("SimpleListMenu_separator_textColor", InfosType.Color, "Couleur du texte des séparateurs");
}


public class SimpleListMenuData : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Data;
	}

	public override string GetRefClassName()
	{
		return "SimpleListMenu";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Main;
	}

	public SimpleListMenuData(string name, InfosType type, string desc) : base(name, type, desc, null) { }
}
