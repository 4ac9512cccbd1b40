/*
 * Declares the style keys for the "DrarimexFicheGoto" view: two colours and seven images, each a
 * static InfosEnum instance that carries a lookup key, a value kind and a French description, with
 * the expected pixel size in parentheses for the images. The three overrides file all of them as
 * Style entries under the Other menu type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DrarimexFicheGotoStyle : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override String GetRefClassName() { return "DrarimexFicheGoto"; }
    public override MenuType GetMenuType() { return MenuType.Other; }
    /// <summary>
    /// Only forwards to InfosEnum; DrarimexFicheServiceStyle derives from this class and calls it
    /// through its own constructor.
    /// </summary>
    public DrarimexFicheGotoStyle(String name, InfosType type, String desc) : base(name, type, desc) { }

    /// <summary>
    /// Each key is the ref class name followed by an underscore and a suffix, which keeps these
    /// keys apart from those of other style classes that share similar suffixes.
    /// </summary>
    public static DrarimexFicheGotoStyle gotoColor = new DrarimexFicheGotoStyle("DrarimexFicheGoto_gotoColor", InfosType.Color, "Couleur utilisée pour le icônes de l'onglet 'Comment s'y rendre ?'");
    public static DrarimexFicheGotoStyle gotoColor_selected = new DrarimexFicheGotoStyle("DrarimexFicheGoto_gotoColorSelected", InfosType.Color, "Couleur utilisée pour le icônes de l'onglet 'Comment s'y rendre ?'");
    /// <summary>
    /// The size in parentheses at the head of each image description is the pixel size the asset is
    /// expected to have, for example 80x80 here and 250x35 for the button background below.
    /// </summary>
    public static DrarimexFicheGotoStyle goto_QRIcon = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_QRIcon", InfosType.Image, "(80x80) Icone au dessus du bouton itinéraire sur smartphone dans l'onglet 'Comment s'y rendre'");
    public static DrarimexFicheGotoStyle goto_QRbg = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_QRbg", InfosType.Image, "(250x35) Icone de fond du bouton itinéraire sur smartphone dans l'onglet 'Comment s'y rendre'");
    public static DrarimexFicheGotoStyle goto_addressIcon = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_address", InfosType.Image, "(40x40) Icone de l'adresse dans l'onglet 'Comment s'y rendre'");
    public static DrarimexFicheGotoStyle goto_distanceIcon = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_distance", InfosType.Image, "(80x80) Icone de l'adresse dans l'onglet 'Comment s'y rendre'");
    public static DrarimexFicheGotoStyle goto_walkIcon = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_walk", InfosType.Image, "(80x80) Icone de la distance à pied dans l'onglet 'Comment s'y rendre'");
    public static DrarimexFicheGotoStyle goto_cycleIcon = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_cycle", InfosType.Image, "(80x80) Icone de la distance en vélo dans l'onglet 'Comment s'y rendre'");
    public static DrarimexFicheGotoStyle goto_carIcon = new DrarimexFicheGotoStyle("DrarimexFicheGoto_goto_car", InfosType.Image, "(80x80) Icone de la distance voiture dans l'onglet 'Comment s'y rendre'");
}
