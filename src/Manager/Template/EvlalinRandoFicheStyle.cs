/*
 * Declares the keys of the menu named "EvlalinRandoFiche" under the Main menu type. The Style
 * class lists the icons, colours and QR-code settings used to draw a route sheet. The Data class
 * lists the fields expected in a route's data: description, waymarking, images, start, distance,
 * elevation, duration, difficulty and PDF/GPX links. Data entries can take a parent entry; only
 * the three difficulty children set one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EvlalinRandoFicheStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "EvlalinRandoFiche";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// Style entries take no parent, unlike the Data entries below.
    /// </summary>
    public EvlalinRandoFicheStyle(string name, InfosType type, string desc) : base(name, type, desc)
    { }
    
    /// <summary>
    /// Each 50x50 icon labels one route fact: duration, trip type, markup, elevation, distance or
    /// difficulty. The last two icons label the PDF and GPX links.
    /// </summary>
    public static EvlalinRandoFicheStyle TimeIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_TimeIcon", InfosType.Image, "(50x50) Icone pour la durée");
    public static EvlalinRandoFicheStyle TripTypeIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_TripTypeIcon", InfosType.Image, "(50x50) Icone pour le type de trajet");
    public static EvlalinRandoFicheStyle MarkupIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_MarkupIcon", InfosType.Image, "(50x50) Icone pour le balisage");
    public static EvlalinRandoFicheStyle ElevationIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_ElevationIcon", InfosType.Image, "(50x50) Icone pour le dénivelé");
    public static EvlalinRandoFicheStyle DistanceIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_DistanceIcon", InfosType.Image, "(50x50) Icone pour la distance");
    public static EvlalinRandoFicheStyle DifficultyIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_DifficultyIcon", InfosType.Image, "(50x50) Icone pour la difficulté");
    public static EvlalinRandoFicheStyle PDFIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_PDFIcon", InfosType.Image, "(50x50) Icone pdf");
    public static EvlalinRandoFicheStyle GPXIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_GPXIcon", InfosType.Image, "(50x50) Icone gpx");
    public static EvlalinRandoFicheStyle BackgroundColor = new EvlalinRandoFicheStyle("EvlalinRandoFiche_BackgroundColor", InfosType.Color, "Couleur du fond de fiche");
    /// <summary>
    /// The left band's titles and icons share one foreground colour, so they always change
    /// together.
    /// </summary>
    public static EvlalinRandoFicheStyle LeftBackgroundColor = new EvlalinRandoFicheStyle("EvlalinRandoFiche_LeftBackgroundColor", InfosType.Color, "Couleur de fond du bandeau gauche");
    public static EvlalinRandoFicheStyle LeftForegroundColor = new EvlalinRandoFicheStyle("EvlalinRandoFiche_LeftForegroundColor", InfosType.Color, "Couleur des titres et icones sur la partie de gauche");
    /// <summary>
    /// The QR code uses a 155x155 background image plus separate colours for its squares and for
    /// its own background.
    /// </summary>
    public static EvlalinRandoFicheStyle QrBackgroundIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_QRIcon", InfosType.Image, "(155x155) Image en fond du QRCode");
    public static EvlalinRandoFicheStyle QrForeground = new EvlalinRandoFicheStyle("EvlalinRandoFiche_QRColorFg", InfosType.Color, "Couleur des 'carrés' du QRCode");
    public static EvlalinRandoFicheStyle QrBackground = new EvlalinRandoFicheStyle("EvlalinRandoFiche_QRColorBg", InfosType.Color, "Couleur du fond du QRCode");
    /// <summary>
    /// Play, stop and pause are 45x45 icons for the simulation control. TutoIcon is the 200x200
    /// touch icon of the tutorial.
    /// </summary>
    public static EvlalinRandoFicheStyle PlayIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_PlayIcon", InfosType.Image, "(45x45) Icone play simulation");
    public static EvlalinRandoFicheStyle StopIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_StopIcon", InfosType.Image, "(45x45) Icone stop simulation");
    public static EvlalinRandoFicheStyle PauseIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_PauseIcon", InfosType.Image, "(45x45) Icone de pause simulation");
    public static EvlalinRandoFicheStyle TutoIcon = new EvlalinRandoFicheStyle("EvlalinRandoFiche_TutoIcon", InfosType.Image, "(200x200) Icone touch du tuto");
}

public class EvlalinRandoFicheData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "EvlalinRandoFiche";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
    /// <summary>
    /// pParent defaults to null. Only DifficultyTitle, DifficultyValue and DifficultyMaxValue pass
    /// one, namely Difficulty.
    /// </summary>
    public EvlalinRandoFicheData(string name, InfosType type, string desc, InfosEnum pParent = null) : base(name, type, desc, pParent)
    { }

    /// <summary>
    /// Data keys are lower-case field names, some in French such as balisage, denivele and
    /// type_trajet, and are used exactly as written.
    /// </summary>
    public static EvlalinRandoFicheData DescriptionTrack = new EvlalinRandoFicheData("description", InfosType.String, "Description du parcours");
    public static EvlalinRandoFicheData Markup = new EvlalinRandoFicheData("balisage", InfosType.Node, "Noeud contenant les information de balisage");
    /// <summary>
    /// title and color describe the markup. color is a keyword used to fetch an icon or build one
    /// on the fly, not a colour value.
    /// </summary>
    public static EvlalinRandoFicheData MarkupTitle = new EvlalinRandoFicheData("title", InfosType.String, "Nom du balisage (ex : Jaune, Vert, Bleu n°5, Papillon)");
    public static EvlalinRandoFicheData MarkupColor = new EvlalinRandoFicheData("color", InfosType.String, "Couleur de balisage. Il s'agit d'un mot clé qui permet de récupérer une icône ou de créé l'icone à la volée.");
    /// <summary>
    /// Images holds image URLs. Each item in Labels is tied to a style that supplies that label's
    /// text and icon.
    /// </summary>
    public static EvlalinRandoFicheData Images = new EvlalinRandoFicheData("images", InfosType.ImageArray, "Urls des images");
    public static EvlalinRandoFicheData Departure = new EvlalinRandoFicheData("departure", InfosType.String, "Texte du bloc \"Lieu de départ\", descriptif d'accès au lieu de départ de la randonnée");
    public static EvlalinRandoFicheData City = new EvlalinRandoFicheData("city", InfosType.String, "Commune de départ");
    public static EvlalinRandoFicheData Topo = new EvlalinRandoFicheData("ref_topoguide", InfosType.String, "Référence  des topoguides liés à la randonnée");
    public static EvlalinRandoFicheData Labels = new EvlalinRandoFicheData("labels", InfosType.StringArray, "Liste des labels liés à la rando, chaque item de la liste est lié à un style qui permet d'afficher un texte et une icône pour chaque label");
    /// <summary>
    /// BikeType accepts Cyclo or VTT and is shown only for bike routes. TripType accepts boucle,
    /// aller_simple or aller_retour.
    /// </summary>
    public static EvlalinRandoFicheData BikeType = new EvlalinRandoFicheData("type_velo", InfosType.String, "Valeurs gérées : Cyclo | VTT. Affiche le type de trajet pour les parcours vélo");
    /// <summary>
    /// Distance is a float in kilometres and Elevation an integer in metres. Duration is a
    /// ready-to-display string such as 2h30 or 1jour.
    /// </summary>
    public static EvlalinRandoFicheData Distance = new EvlalinRandoFicheData("distance", InfosType.Float, "Distance du parcours, en kilomètres");
    public static EvlalinRandoFicheData Elevation = new EvlalinRandoFicheData("denivele", InfosType.Integer, "Dénivelé de la randonnée, en mètres");
    public static EvlalinRandoFicheData Duration = new EvlalinRandoFicheData("duration", InfosType.String, "Durée de randonnée au format d'affichage. (ex : 2h30, 1jour, 30min, 6h)");
    public static EvlalinRandoFicheData TripType = new EvlalinRandoFicheData("type_trajet", InfosType.String, "type du trajet : boucle | aller_simple | aller_retour");
    /// <summary>
    /// Difficulty is a node whose children give a display text and a value out of max_value, for
    /// example value 3 with max_value 5.
    /// </summary>
    public static EvlalinRandoFicheData Difficulty = new EvlalinRandoFicheData("difficulty", InfosType.Node, "Difficulté du parcours");
    public static EvlalinRandoFicheData DifficultyTitle = new EvlalinRandoFicheData("text", InfosType.String, "Difficulté du parcours", Difficulty);
    public static EvlalinRandoFicheData DifficultyValue = new EvlalinRandoFicheData("value", InfosType.Integer, "Valeur de difficulté", Difficulty);
    public static EvlalinRandoFicheData DifficultyMaxValue = new EvlalinRandoFicheData("max_value", InfosType.Integer, "Valeur de difficulté maximale possible", Difficulty);
    /// <summary>
    /// Both hold URLs: PDF points to the route's document and GPX to the downloadable track.
    /// </summary>
    public static EvlalinRandoFicheData PDF = new EvlalinRandoFicheData("pdf", InfosType.String, "url vers le pdf associé à la rando");
    public static EvlalinRandoFicheData GPX = new EvlalinRandoFicheData("gpx", InfosType.String, "url de téléchargement de la trace gpx");

}
