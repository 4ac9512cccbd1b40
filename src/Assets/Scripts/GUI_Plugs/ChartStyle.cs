/*
 * Declares the style entries for a chart: the profile line colour, two gradient colours for the
 * filled area, a background colour and a background image, all listed under the Chart class in the
 * Other menu.
 */
using UnityEngine;

public class ChartStyle : InfosEnum
{
    public static ChartStyle mainColor = new ChartStyle("Chart_curveColor", InfosType.Color, "Couleur de la ligne du profil");
    public static ChartStyle bottomColorA = new ChartStyle("Chart_bottomColorA", InfosType.Color, "Couleur du degradé de la surface");
    public static ChartStyle bottomColorB = new ChartStyle("Chart_bottomColorB", InfosType.Color, "Couleur du degradé de la surface");
    public static ChartStyle bgColor = new ChartStyle("Chart_bgColor", InfosType.Color, "Couleur de l'image de fond");
    public static ChartStyle bgImg = new ChartStyle("Charte_bgImg", InfosType.Image, "Image de fond du ");
    
    /// <summary>
    /// Marks these entries as style values, as CalendarStyle does.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public override string GetRefClassName()
    {
        return "Chart";
    }

    public ChartStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }
}
