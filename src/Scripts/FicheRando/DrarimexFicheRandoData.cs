/*
 * Declares the data fields of the DrarimexFicheRando sheet. Each static instance gives a field
 * name, a value type and a French description, plus a parent when the field sits inside another
 * one. The overrides mark the set as data for the main menu and tie it to the class name
 * DrarimexFicheRando, the same name DrarimexFicheRandoStyle returns. Nesting follows the parent
 * argument: url sits inside each medias element, and text, value and max_value sit inside
 * difficulty.
 */
using System;

public class DrarimexFicheRandoData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override String GetRefClassName() { return "DrarimexFicheRando"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    /// <summary>
    /// A null pParent makes a top-level field; passing another instance nests this field under it.
    /// </summary>
    public DrarimexFicheRandoData(String name, InfosType type, String desc, InfosEnum pParent = null) : base(name, type, desc, pParent) { }

    public static DrarimexFicheRandoData DescriptionCard = new DrarimexFicheRandoData("description", InfosType.String, "Description du parcours");
    public static DrarimexFicheRandoData city = new DrarimexFicheRandoData("city", InfosType.String, "Commune de départ");
    public static DrarimexFicheRandoData postal = new DrarimexFicheRandoData("postal", InfosType.String, "Code postal de la commune de départ");
    public static DrarimexFicheRandoData address = new DrarimexFicheRandoData("address", InfosType.String, "Adresse du départ, complète si les champs 'city' et 'postal' sont remplis, numéro et rue sinon");
    public static DrarimexFicheRandoData Images = new DrarimexFicheRandoData("images", InfosType.ImageArray, "Urls des images");
    /// <summary>
    /// Medias_URL is the only field declared with Medias as parent, so url is the one entry each
    /// media element has here.
    /// </summary>
    public static DrarimexFicheRandoData Medias = new DrarimexFicheRandoData("medias", InfosType.NodeArray, "Listes des médias liés à la rando");
    public static DrarimexFicheRandoData Medias_URL = new DrarimexFicheRandoData("url", InfosType.String, "url du media, doit se terminé par l'extension du fichier", Medias);
    public static DrarimexFicheRandoData DurationStr = new DrarimexFicheRandoData("durationStr", InfosType.String, "Durée de randonnée au format d'affichage. (ex : 2h30, 1jour, 30min, 6h)");
    /// <summary>
    /// Distance is a Float in kilometres while Elevation is an Integer in metres, per their
    /// descriptions.
    /// </summary>
    public static DrarimexFicheRandoData Distance = new DrarimexFicheRandoData("distance", InfosType.Float, "Distance du parcours, en kilomètres");
    public static DrarimexFicheRandoData TripType = new DrarimexFicheRandoData("type_trajet", InfosType.String, "type du trajet : boucle | aller_simple | aller_retour");
    public static DrarimexFicheRandoData Elevation = new DrarimexFicheRandoData("denivele", InfosType.Integer, "Dénivelé de la randonnée, en mètres");
    /// <summary>
    /// Three fields name this node as their parent: text, value and max_value.
    /// </summary>
    public static DrarimexFicheRandoData Difficulty = new DrarimexFicheRandoData("difficulty", InfosType.Node, "Difficulté du parcours");
    public static DrarimexFicheRandoData DifficultyTitle = new DrarimexFicheRandoData("text", InfosType.String, "Difficulté du parcours", Difficulty);
    public static DrarimexFicheRandoData DifficultyValue = new DrarimexFicheRandoData("value", InfosType.Integer, "Valeur de difficulté", Difficulty);
    public static DrarimexFicheRandoData DifficultyMaxValue = new DrarimexFicheRandoData("max_value", InfosType.Integer, "Valeur de difficulté maximale possible", Difficulty);
    public static DrarimexFicheRandoData PDF = new DrarimexFicheRandoData("pdf", InfosType.String, "url vers le pdf associé à la rando");
    public static DrarimexFicheRandoData GPX = new DrarimexFicheRandoData("gpx", InfosType.String, "url de téléchargement de la trace gpx");
}
