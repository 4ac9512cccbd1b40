/*
 * Style keys for map objects, all filed as Style entries with the Other menu type. Markup has a
 * colour and a background image for its icon. Label has an icon and a text value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MarkupStyle : InfosEnum
{

	public static MarkupStyle Balisage_Color = new MarkupStyle("Markup_color_balisage", InfosType.Color, "Couleur du balisage");
	public static MarkupStyle Balisage_Type = new MarkupStyle("Markup_type_balisage", InfosType.Image, "Image en fond de l'icone");

	public MarkupStyle(string name, InfosType type, string description) : base(name, type, description)
	{

	}

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "Markup";
	}

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}

public class LabelStyle : InfosEnum
{

	public static LabelStyle Icon = new LabelStyle("Label_icon", InfosType.Image, "Icon du label");
	/// <summary>
	/// The text is a String style entry, so a label's wording comes from the style. Inside
	/// LabelStyle, the name Text refers to this field rather than UnityEngine.UI.Text.
	/// </summary>
	public static LabelStyle Text = new LabelStyle("Label_text", InfosType.String, "Text du label");

	public LabelStyle(string name, InfosType type, string description) : base(name, type, description)
	{

	}

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "Label";
	}

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}
