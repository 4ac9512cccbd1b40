/*
 * Describes the configurable look and the data fields of a "DrarimexFicheService" card. The Style
 * class derives from DrarimexFicheGotoStyle rather than directly from InfosEnum, and it overrides
 * all three identity methods, so its own entries report "DrarimexFicheService" and the Main menu
 * type. The Data class lists the node fields the card reads. These are plain strings, string
 * arrays, an image-URL array, a "medias" node array with nested "url", "type" and "credits"
 * entries, and an integer rating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inheriting from the goto style keeps the goto keys declared there reachable through this type's
/// name. Each instance made here still reports this class's own ref name and menu type.
/// </summary>
public class DrarimexFicheServiceStyle : DrarimexFicheGotoStyle
{
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override String GetRefClassName() { return "DrarimexFicheService"; }
    /// <summary>
    /// Main here, where the base class returns Other, so entries created through this class are
    /// filed under a different menu type than the goto ones.
    /// </summary>
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexFicheServiceStyle(String name, InfosType type, String desc) : base(name, type, desc) { }

    /// <summary>
    /// Keys follow the same "DrarimexFicheService_" prefix pattern as the base class's
    /// "DrarimexFicheGoto_" keys.
    /// </summary>
    public static DrarimexFicheServiceStyle mainColor = new DrarimexFicheServiceStyle("DrarimexFicheService_color", InfosType.Color, "Couleur principale utilisée (separateur, item, etc.)");
    public static DrarimexFicheServiceStyle iconColor = new DrarimexFicheServiceStyle("DrarimexFicheService_iconColor", InfosType.Color, "Couleur utilisée pour le icônes (gris foncé par défaut)");
    /// <summary>
    /// A 25x25 address icon, smaller than the 40x40 address icon declared on the base class.
    /// </summary>
    public static DrarimexFicheServiceStyle cityIcon = new DrarimexFicheServiceStyle("DrarimexFicheService_cityIcon", InfosType.Image, "(25x25) Icone de l'adresse dans l'onglet 'Comment s'y rendre'");

    /// <summary>
    /// The five icons for the 'Description' tab all share the same 50x50 size.
    /// </summary>
    public static DrarimexFicheServiceStyle description_phone = new DrarimexFicheServiceStyle("DrarimexFicheService_description_phone", InfosType.Image, "(50x50)Icone de téléphone dans l'onglet 'Description'");
    public static DrarimexFicheServiceStyle description_web = new DrarimexFicheServiceStyle("DrarimexFicheService_description_web", InfosType.Image, "(50x50)Icone du site internet dans l'onglet 'Description'");
    public static DrarimexFicheServiceStyle description_opening = new DrarimexFicheServiceStyle("DrarimexFicheService_description_opening", InfosType.Image, "(50x50)Icone des ouvertures dans l'onglet 'Description'");
    public static DrarimexFicheServiceStyle description_prices = new DrarimexFicheServiceStyle("DrarimexFicheService_description_prices", InfosType.Image, "(50x50)Icone des tarifs dans l'onglet 'Description'");
    public static DrarimexFicheServiceStyle description_language = new DrarimexFicheServiceStyle("DrarimexFicheService_description_language", InfosType.Image, "(50x50)Icone des langues dans l'onglet 'Description'");
    /// <summary>
    /// Unlike the square icons above, this is a 130x35 background for the button that opens the web
    /// site.
    /// </summary>
    public static DrarimexFicheServiceStyle description_webBg = new DrarimexFicheServiceStyle("DrarimexFicheService_description_webBg", InfosType.Image, "(130x35) Image de fond du bouton voir le site dans l'onglet 'Description'");
}

/// <summary>
/// The field names here are the raw keys read from a service data node, without a class prefix.
/// </summary>
public class DrarimexFicheServiceData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override String GetRefClassName() { return "DrarimexFicheService"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexFicheServiceData(String name, InfosType type, String desc, InfosEnum pParent = null) : base(name, type, desc, pParent) { }

    /// <summary>
    /// The "Card" suffix names the entry, not the key; the key read from the node is just
    /// "description".
    /// </summary>
    public static DrarimexFicheServiceData DescriptionCard = new DrarimexFicheServiceData("description", InfosType.String, "Description du parcours");
    public static DrarimexFicheServiceData city = new DrarimexFicheServiceData("city", InfosType.String, "Ville du service");
    public static DrarimexFicheServiceData postal = new DrarimexFicheServiceData("postal", InfosType.String, "Code postale de la ville du service");
    /// <summary>
    /// Per its description, this holds the full address when "city" and "postal" are filled, and
    /// only the street number and name otherwise.
    /// </summary>
    public static DrarimexFicheServiceData address = new DrarimexFicheServiceData("address", InfosType.String, "Adresse du service, complète si les champs 'city' et 'postal' sont remplis, numéro et rue sinon");
    public static DrarimexFicheServiceData TypeCard = new DrarimexFicheServiceData("type", InfosType.String, "Type de service, affiché sous le nom et la ville");
    public static DrarimexFicheServiceData web = new DrarimexFicheServiceData("web", InfosType.String, "Url du site web lié au service");
    public static DrarimexFicheServiceData phone = new DrarimexFicheServiceData("phone", InfosType.String, "Numéro(s) de téléphone lié au service");
    public static DrarimexFicheServiceData opening = new DrarimexFicheServiceData("opening", InfosType.String, "Ouverture du service");
    public static DrarimexFicheServiceData prices = new DrarimexFicheServiceData("prices", InfosType.String, "Prix du service");
    /// <summary>
    /// StringArray, unlike the single-string fields above, so a node may list several languages;
    /// "service" and "equipment" below are read the same way.
    /// </summary>
    public static DrarimexFicheServiceData languages = new DrarimexFicheServiceData("languages", InfosType.StringArray, "Langues parlées");
    public static DrarimexFicheServiceData service = new DrarimexFicheServiceData("service", InfosType.StringArray, "Services");
    public static DrarimexFicheServiceData equipment = new DrarimexFicheServiceData("equipment", InfosType.StringArray, "Equipements");
    /// <summary>
    /// Both a plain "images" URL array and the richer "medias" node array are declared, matching
    /// the list item data class.
    /// </summary>
    public static DrarimexFicheServiceData Images = new DrarimexFicheServiceData("images", InfosType.ImageArray, "Urls des images");
    public static DrarimexFicheServiceData Medias = new DrarimexFicheServiceData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affiché pour le moment");
    /// <summary>
    /// The three Medias_ entries use Medias as parent, so their keys name fields inside each
    /// element of the "medias" array.
    /// </summary>
    public static DrarimexFicheServiceData Medias_URL = new DrarimexFicheServiceData("url", InfosType.String, "url du media, doit se terminé par l'extension du fichier", Medias);
    public static DrarimexFicheServiceData Medias_Type = new DrarimexFicheServiceData("type", InfosType.String, "type de media, pas utilisé côté application pour le moment", Medias);
    public static DrarimexFicheServiceData Medias_Credits = new DrarimexFicheServiceData("credits", InfosType.String, "Credits liés au média. Pas encore affichés dans l'application.", Medias);
    /// <summary>
    /// The only Integer field, holding a rating count such as a hotel's stars.
    /// </summary>
    public static DrarimexFicheServiceData notation = new DrarimexFicheServiceData("notation", InfosType.Integer, "Notation du service (les étoiles pour un hôtel par exemple)");
}
