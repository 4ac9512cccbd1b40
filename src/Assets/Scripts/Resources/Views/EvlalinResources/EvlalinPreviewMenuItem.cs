/*
 * Declares the style and data key catalogues for the EvlalinPreviewMenuItem template. The style
 * keys cover the card, border, "more" button and address colours, plus an address icon and a
 * fallback image. The data keys name the fields read from a node. The media sub-fields are
 * declared with Medias as their parent, so they describe fields inside each element of that node
 * array rather than top-level fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three overrides class these keys as style keys, at menu-item level, for the
/// EvlalinPreviewMenuItem template.
/// </summary>
public class EvlalinPreviewMenuItemStyle : InfosEnum
{
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "EvlalinPreviewMenuItem";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.MenuItem;
    }

    public EvlalinPreviewMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }
    /// <summary>
    /// Each entry pairs a prefixed style key string with its value type and a French description.
    /// </summary>
    public static EvlalinPreviewMenuItemStyle BackgroundColor = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_BgColor", InfosType.Color, "couleur de fond de fiche");
    public static EvlalinPreviewMenuItemStyle TitleColor = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_textColor", InfosType.Color, "couleur de fond de fiche");
    public static EvlalinPreviewMenuItemStyle BorderColor = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_BorderColor", InfosType.Color, "couleur de la bordure de fiche");
    /// <summary>
    /// Border size is the only entry typed Integer; the others are colours or images.
    /// </summary>
    public static EvlalinPreviewMenuItemStyle BorderSize = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_BorderSize", InfosType.Integer, "Taille de la bordure de l'item");
    public static EvlalinPreviewMenuItemStyle MoreColor = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_MoreColor", InfosType.Color, "Couleur du En savoir plus");
    public static EvlalinPreviewMenuItemStyle MoreTextColor = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_MoreTextColor", InfosType.Color, "Couleur du texte En savoir plus");
    public static EvlalinPreviewMenuItemStyle AdressIcon = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_AdressIcon", InfosType.Image, "Icone de l'adresse");
    public static EvlalinPreviewMenuItemStyle AdressColor = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_AdressColor", InfosType.Color, "Couleur du texte et de l'icone de l'adresse");
    public static EvlalinPreviewMenuItemStyle NoImageFallBack = new EvlalinPreviewMenuItemStyle("EvlalinPreviewMenuItem_NoImageFallback", InfosType.Image, "Image affichée si pas de photos");

}
/// <summary>
/// The data keys are bare field names such as images or commune, whereas the style keys carry the
/// template prefix.
/// </summary>
public class EvlalinPreviewMenuItemData : InfosEnum
{

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "EvlalinPreviewMenuItem";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.MenuItem;
    }

    /// <summary>
    /// The optional pParent links a key to an enclosing key; top-level keys leave it null.
    /// </summary>
    public EvlalinPreviewMenuItemData(string name, InfosType type, string desc, InfosEnum pParent = null) : base(name, type, desc, pParent)
    {

    }
    /// <summary>
    /// Images is typed ImageArray and Medias is typed NodeArray, so pictures can be listed either
    /// directly or as media nodes that each hold a url.
    /// </summary>
    public static EvlalinPreviewMenuItemData Images = new EvlalinPreviewMenuItemData("images", InfosType.ImageArray, "Listes des images liées au poi (on prend l'image dans cette liste si les deux listes medias & images sont présentes), seule la première image est affichée pour le moment");
    public static EvlalinPreviewMenuItemData Medias = new EvlalinPreviewMenuItemData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affichée pour le moment");
    /// <summary>
    /// Passing Medias as the parent makes url, type and credits keys inside each Medias element.
    /// </summary>
    public static EvlalinPreviewMenuItemData Medias_URL = new EvlalinPreviewMenuItemData("url", InfosType.String, "url de du media, doit se terminer par l'extension du fichier", Medias);
    public static EvlalinPreviewMenuItemData Medias_Type = new EvlalinPreviewMenuItemData("type", InfosType.String, "type de media, pas utilisé", Medias);
    public static EvlalinPreviewMenuItemData Medias_Credits = new EvlalinPreviewMenuItemData("credits", InfosType.String, "credits lié au médi, pas encore afficher dans l'application", Medias);
    public static EvlalinPreviewMenuItemData CodePostal = new EvlalinPreviewMenuItemData("code_postal", InfosType.String, "Code postal");
    public static EvlalinPreviewMenuItemData Commune = new EvlalinPreviewMenuItemData("commune", InfosType.String, "Commune");
    public static EvlalinPreviewMenuItemData DescriptionCourte = new EvlalinPreviewMenuItemData("description_courte", InfosType.String, "Description");
    /// <summary>
    /// description is declared next to description_courte as a second text field, and its
    /// description string names it as the fallback.
    /// </summary>
    public static EvlalinPreviewMenuItemData DescriptionFallback = new EvlalinPreviewMenuItemData("description", InfosType.String, "Description utilisée si aucune description_courte n'est renseignée");
    /// <summary>
    /// Date, duration and distance are all typed String, so any formatting or units come from the
    /// source data.
    /// </summary>
    public static EvlalinPreviewMenuItemData Date = new EvlalinPreviewMenuItemData("date", InfosType.String, "date");
    public static EvlalinPreviewMenuItemData Duration = new EvlalinPreviewMenuItemData("duration", InfosType.String, "Durée de la randonnée");
    public static EvlalinPreviewMenuItemData Distance = new EvlalinPreviewMenuItemData("distance", InfosType.String, "Distance de la randonnée");

}
