/*
 * Declares the style keys of the main-menu FicheStatique; its only key is a highlight colour,
 * which no code here reads.
 */
using UnityEngine;
public class FicheStatiqueStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "FicheStatique";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public FicheStatiqueStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    public static FicheStatiqueStyle HighlightColor = new FicheStatiqueStyle("FcheStatique_highlight_color", InfosType.Color, "Couleur de surbrillance");

}
