/*
 * Style keys for the hiking sheet: a rating image and a dimmed version showing the maximum rating,
 * filed under "FicheRando" for the Main menu type.
 */
using UnityEngine;
using UnityEngine.UI;

public class FicheRandoStyle : FicheBaseStyle
{
	public FicheRandoStyle(string name, InfosType type, string description) : base(name, type, description)
	{
	}

	public static FicheRandoStyle Notation = new FicheRandoStyle("FicheRando_notation_icon", InfosType.Image, "(30x58) Image utilisée pour la notation");
    /// <summary>
    /// The "off" image marks rating steps that are not reached.
    /// </summary>
    public static FicheRandoStyle Notation_off = new FicheRandoStyle("FicheRando_notation_icon_off", InfosType.Image, "(30x58) Image utilisée pour la notation (version 'éteinte' permettant de visualiser la notation maximale)");

    public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "FicheRando";
	}

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
