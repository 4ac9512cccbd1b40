/*
 * Declares two InfosEnum catalogs bound to the "EvlalinSimpleFiche" menu: EvlalinSimpleFicheStyle
 * lists styling keys (icons and colors), and EvlalinSimpleFicheData lists the field keys read from
 * a node's JSON content. Each entry is a static instance built from a key name, an InfosType and a
 * French description. The overrides mark the first class as Style and the second as Data, and give
 * both the same reference class name and the Main menu type. EvlalinRandoFiche reads DotColor and
 * TitleColor from the style class for its description block. Data entries built with Medias as
 * their fourth argument are keys inside each media entry rather than top-level fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Styling keys; each static entry names one image or color setting with a description for whoever
/// configures it.
/// </summary>
public class EvlalinSimpleFicheStyle : InfosEnum
{
	/// <summary>
	/// Icons for the address, phone and web rows.
	/// </summary>
	public static EvlalinSimpleFicheStyle GPSIcon = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_GPSIcon",							InfosEnum.InfosType.Image,				"Icone pour l'adresse");
	public static EvlalinSimpleFicheStyle PhoneIcon = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_PhoneIcon",						InfosEnum.InfosType.Image,				"Icone pour le téléphone");
	public static EvlalinSimpleFicheStyle WebIcon = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_WebIcon",							    InfosEnum.InfosType.Image,				"Icone pour l'adresse web");                                                                                
	/// <summary>
	/// Panel colors: main background, left band background, and the color for titles and icons on
	/// the left.
	/// </summary>
	public static EvlalinSimpleFicheStyle BackgroundColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_BackgroundColor",			InfosEnum.InfosType.Color,				"Couleur du fond de fiche");                                                                                
	public static EvlalinSimpleFicheStyle LeftBackgroundColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_LeftBackgroundColor",   InfosEnum.InfosType.Color,				"Couleur de fond du bandeau gauche");                                                                       
    public static EvlalinSimpleFicheStyle LeftForegroundColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_LeftForegroundColor",   InfosEnum.InfosType.Color,					"Couleur des titres et icones sur la partie de gauche");                                                                       
	/// <summary>
	/// QR code settings: the image behind the code, the color of its squares and its background
	/// color.
	/// </summary>
	public static EvlalinSimpleFicheStyle QrBackgroundIcon = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_QRIcon",					InfosEnum.InfosType.Image,				"(155x155)Image en fond du QRCode");                                                                        
	public static EvlalinSimpleFicheStyle QrForeground = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_QRColorFg",					InfosEnum.InfosType.Color,				"Couleur des 'carrés' du QRCode");                                                                          
	public static EvlalinSimpleFicheStyle QrBackground = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_QRColorBg",					InfosEnum.InfosType.Color,				"Couleur du fond du QRCode");                                                                               
	public static EvlalinSimpleFicheStyle TitleColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_TitleColorText",				InfosEnum.InfosType.Color,				"Couleur des titres dans la fiche (partie de droite)");                                                     
	/// <summary>
	/// Bullet point icon and its color; the field keeps the name DotICon.
	/// </summary>
	public static EvlalinSimpleFicheStyle DotICon = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_DotIcon",							InfosEnum.InfosType.Image,				"(10x10) Icône pour les points");                                                                           
	public static EvlalinSimpleFicheStyle DotColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_DotColor",						InfosEnum.InfosType.Color,				"Couleur de l'icône pour les points");                                                                      
	/// <summary>
	/// Colors of the inner scroll and its background.
	/// </summary>
	public static EvlalinSimpleFicheStyle ScrollColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_ScrollColor",				InfosEnum.InfosType.Color,				"Couleur du scroll intérieur");                                                                             
	public static EvlalinSimpleFicheStyle ScrollBackgroundColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_BackgroundScrollColor", InfosEnum.InfosType.Color,				"Couleur du fond du scroll");                                                                               
    /// <summary>
    /// Fallback image shown when the data defines no image.
    /// </summary>
    public static EvlalinSimpleFicheStyle NoImage = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_NoImageFallBack",					InfosEnum.InfosType.Image,				"(720x450) Image affichée par défaut si aucune image n'est définie dans la donnée");                        
	/// <summary>
	/// Image carousel settings: next and previous icons, their shared color, and the chip icon with
	/// normal and selected colors.
	/// </summary>
	public static EvlalinSimpleFicheStyle NextImage = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_NextImage",					    InfosEnum.InfosType.Image,				"(50x50) Icone pour passer à l'image suivante");                                                            
 	public static EvlalinSimpleFicheStyle PreviousImage = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_PreviousImage",				InfosEnum.InfosType.Image,				"(50x50) Couleur pour revenir à l'image précédente");                                                       
	public static EvlalinSimpleFicheStyle NextPreviousColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_NextAndPreviousColor",InfosEnum.InfosType.Color,				"Couleur boutons suivant/précédent");                                                                       
	public static EvlalinSimpleFicheStyle ChipImage = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_ChipImage",					    InfosEnum.InfosType.Image,				"(20x20) Icone pour les puces des images");                                                                 
	public static EvlalinSimpleFicheStyle ChipImageColor = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_ChipImageColor",			InfosEnum.InfosType.Color,				"Couleur des icones pour les puces des images");                                                            
    public static EvlalinSimpleFicheStyle ChipImageColorSelected = new EvlalinSimpleFicheStyle("EvlalinSimpleFiche_ChipImageColorSelected",InfosEnum.InfosType.Color,       "Couleur des icones pour la puce de l'image courante");                                                     



    /// <summary>
    /// Marks these entries as style keys rather than data fields.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    /// <summary>
    /// Both classes return the same name, which binds styles and data to the same menu.
    /// </summary>
    public override string GetRefClassName()
    {
        return "EvlalinSimpleFiche";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }

    /// <summary>
    /// Style keys never have a parent, so null is always passed as the fourth argument.
    /// </summary>
    public EvlalinSimpleFicheStyle(string name, InfosType type, string desc) : base(name, type, desc, null) { }
}

/// <summary>
/// JSON field keys read from a node's content.
/// </summary>
public class EvlalinSimpleFicheData : InfosEnum
{
    /// <summary>
    /// Two description keys, "description" and "description_courte", are declared as separate
    /// entries.
    /// </summary>
    public static EvlalinSimpleFicheData DescriptionCard = new EvlalinSimpleFicheData("description", InfosType.String, "Description du parcours");
    public static EvlalinSimpleFicheData DescriptionFallBack = new EvlalinSimpleFicheData("description_courte", InfosType.String, "Description du parcours");
    /// <summary>
    /// Image URLs, read as an array.
    /// </summary>
    public static EvlalinSimpleFicheData Images = new EvlalinSimpleFicheData("images", InfosType.ImageArray, "Urls des images");
    /// <summary>
    /// Each label in the array is linked to a style that provides its text and icon.
    /// </summary>
    public static EvlalinSimpleFicheData Labels = new EvlalinSimpleFicheData("labels", InfosType.StringArray, "Liste des labels, chaque item de la liste est lié à un style qui permet d'afficher un texte et une icône");
    public static EvlalinSimpleFicheData TypeCard = new EvlalinSimpleFicheData("type", InfosType.String, "Type de service, affiché sous le nom et à gauche de la notation");
    /// <summary>
    /// Integer rating, such as the stars of a hotel.
    /// </summary>
    public static EvlalinSimpleFicheData notation = new EvlalinSimpleFicheData("notation", InfosType.Integer, "Notation du service (les étoiles pour un hôtel par exemple)");
    /// <summary>
    /// Plain string fields: opening hours, prices, address, mails, web site and phone numbers.
    /// </summary>
    public static EvlalinSimpleFicheData opening = new EvlalinSimpleFicheData("opening", InfosType.String, "Ouverture du service");
    public static EvlalinSimpleFicheData prices = new EvlalinSimpleFicheData("prices", InfosType.String, "Prix du service");
    public static EvlalinSimpleFicheData address = new EvlalinSimpleFicheData("address", InfosType.String, "Adresse du service");
    public static EvlalinSimpleFicheData mails = new EvlalinSimpleFicheData("mails", InfosType.String, "Mails de contact");
    public static EvlalinSimpleFicheData web = new EvlalinSimpleFicheData("web", InfosType.String, "Site web lié au service");
    public static EvlalinSimpleFicheData phone = new EvlalinSimpleFicheData("phone", InfosType.String, "Numéro(s) de téléphone lié au service");
    /// <summary>
    /// String arrays: spoken languages, payment methods, equipment and services; the services key
    /// is "service".
    /// </summary>
    public static EvlalinSimpleFicheData languages = new EvlalinSimpleFicheData("languages", InfosType.StringArray, "Langues parlées");
    public static EvlalinSimpleFicheData payment = new EvlalinSimpleFicheData("payment", InfosType.StringArray, "Moyens de paiement");
    public static EvlalinSimpleFicheData equipment = new EvlalinSimpleFicheData("equipment", InfosType.StringArray, "Equipements");
    public static EvlalinSimpleFicheData services = new EvlalinSimpleFicheData("service", InfosType.StringArray, "Services");
    /// <summary>
    /// Free-form block for anything else.
    /// </summary>
    public static EvlalinSimpleFicheData other_infos = new EvlalinSimpleFicheData("other_infos", InfosType.String, "Autres infos, bloc fourre-tout");
    /// <summary>
    /// Array of media nodes; the entries that follow name keys inside each node.
    /// </summary>
    public static EvlalinSimpleFicheData Medias = new EvlalinSimpleFicheData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affiché pour le moment");
    /// <summary>
    /// Medias as parent makes "url", "type" and "credits" relative to a media entry, so this "type"
    /// is distinct from the top-level "type" of TypeCard.
    /// </summary>
    public static EvlalinSimpleFicheData Medias_URL = new EvlalinSimpleFicheData("url", InfosType.String, "url de du media, doit se terminer par l'extension du média", Medias);
    public static EvlalinSimpleFicheData Medias_Type = new EvlalinSimpleFicheData("type", InfosType.String, "type de media", Medias);
    public static EvlalinSimpleFicheData Medias_Credits = new EvlalinSimpleFicheData("credits", InfosType.String, "credits lié au média, pas affichés pour le moment", Medias);

    /// <summary>
    /// Marks these entries as data fields rather than style keys.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "EvlalinSimpleFiche";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }

    /// <summary>
    /// pData defaults to null, which makes the entry a top-level field.
    /// </summary>
    public EvlalinSimpleFicheData(string name, InfosType type, string desc, InfosEnum pData = null) : base(name, type, desc, pData) { }
}
