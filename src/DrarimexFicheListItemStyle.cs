/*
 * Describes what a list item of the "DrarimexFicheListItem" kind may be configured with. The Style
 * class holds a colour and a placeholder image. The Data class lists the fields read from a data
 * node: an "images" array and a "medias" node array whose entries hold "url", "type" and "credits"
 * strings. Both classes report the MenuItem menu type.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DrarimexFicheListItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override String GetRefClassName() { return "DrarimexFicheListItem"; }
    public override MenuType GetMenuType() { return MenuType.MenuItem; }
    public DrarimexFicheListItemStyle(String name, InfosType type, String desc) : base(name, type, desc) { }

    /// <summary>
    /// One colour is used both for the item's background and for its bullet.
    /// </summary>
    public static DrarimexFicheListItemStyle Color = new DrarimexFicheListItemStyle("DrarimexFicheListItem_color", InfosType.Color, "Couleur de fond et de la puce");
    /// <summary>
    /// Placeholder shown when the node has no image, expected at 210x134.
    /// </summary>
    public static DrarimexFicheListItemStyle NoImage = new DrarimexFicheListItemStyle("DrarimexFicheListItem_noImage", InfosType.Image, "(210x134) Image de remplacement utilisé si la donnée ne contient pas d'images");
}

/// <summary>
/// Unlike the Style class, these entries are data field names, so the keys carry no class prefix;
/// they match the field names in the node.
/// </summary>
public class DrarimexFicheListItemData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override String GetRefClassName() { return "DrarimexFicheListItem"; }
    public override MenuType GetMenuType() { return MenuType.MenuItem; }
    /// <summary>
    /// The optional parent lets an entry describe a field inside another entry instead of a
    /// top-level field.
    /// </summary>
    public DrarimexFicheListItemData(String name, InfosType type, String desc, InfosEnum pParent = null) : base(name, type, desc, pParent) { }

    public static DrarimexFicheListItemData Medias = new DrarimexFicheListItemData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affiché pour le moment");
    /// <summary>
    /// Passing Medias as parent places the short key "url" inside each element of the "medias"
    /// array; the value must end with the file extension.
    /// </summary>
    public static DrarimexFicheListItemData Medias_URL = new DrarimexFicheListItemData("url", InfosType.String, "url du media, doit se terminé par l'extension du fichier", Medias);
    public static DrarimexFicheListItemData Medias_Type = new DrarimexFicheListItemData("type", InfosType.String, "type de media, pas utilisé côté application pour le moment", Medias);
    public static DrarimexFicheListItemData Medias_Credits = new DrarimexFicheListItemData("credits", InfosType.String, "Credits liés au média. Pas encore affichés dans l'application.", Medias);
    /// <summary>
    /// Kept as a plain list of image URLs beside the richer "medias" array.
    /// </summary>
    public static DrarimexFicheListItemData Images = new DrarimexFicheListItemData("images", InfosType.ImageArray, "Urls des images");
}
