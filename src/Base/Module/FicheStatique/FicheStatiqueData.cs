/*
 * Declares the single data key of the main-menu FicheStatique: html, a string holding the markup
 * that FicheStatique.OnOpen hands to its HTMLCreator.
 */
using System;
using UnityEngine;

public class FicheStatiqueData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }
    public override string GetRefClassName()
    {
        return "FicheStatique";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public FicheStatiqueData(string name, InfosType type, string desc) : base(name, type, desc) { }

    public static FicheStatiqueData HTML = new FicheStatiqueData("html", InfosType.String, "texte html servant à générer le html");
}
