/*
 * Lists the JSON keys a route's content node can hold, each as a static FicheRandoData carrying
 * the key name, a value type, a description and, for nested keys, the parent entry. FicheRando
 * indexes the content node with each entry's Value, e.g. ContentNode[Distance.Value]. Child keys
 * are looked up inside their parent's node, so title and color are read from within the balisage
 * object, and text, value and max_value from within difficulty. The entries are filed as Data, not
 * Style, under the FicheRando reference class.
 */
using UnityEngine;

public class FicheRandoData : InfosEnum
{
    public static FicheRandoData DescriptionTrack = new FicheRandoData("description",
                                                                       InfosEnum.InfosType.String,
                                                                       "Description du parcours");

    /// <summary>
    /// Shown in its own text bloc under the localised precision title, and hidden when empty.
    /// </summary>
    public static FicheRandoData MarkupPrecision = new FicheRandoData("precision_balisage",
                                                                  InfosEnum.InfosType.String,
                                                                  "Informations précises sur le balisage, peut être utilisé en lieu et place du balisage");

    /// <summary>
    /// A missing or empty node hides the balisage bloc.
    /// </summary>
    public static FicheRandoData Markup = new FicheRandoData("balisage",
                                                             InfosEnum.InfosType.Node,
                                                             "Noeud contenant les information de balisage");

    public static FicheRandoData MarkupTitle = new FicheRandoData("title",
                                                                  InfosEnum.InfosType.String,
                                                                  "Nom du balisage (ex : Jaune, Vert, Bleu n°5, Papillon)",
                                                                  Markup);

    /// <summary>
    /// Used as a style name: when a Style of that name exists, its balisage colour and icon replace
    /// the white default.
    /// </summary>
    public static FicheRandoData MarkupColor = new FicheRandoData("color",
                                                                  InfosEnum.InfosType.String,
                                                                  "Couleur de balisage. Il s'agit d'un mot clé qui permet de récupérer une icône ou de créé l'icone à la volée.",
                                                                  Markup);

    public static FicheRandoData Images = new FicheRandoData("images",
                                                             InfosEnum.InfosType.ImageArray,
                                                             "Urls des images");

    /// <summary>
    /// Departure, City and Topo each fill a text bloc under the Infos child, and each bloc is
    /// hidden when its value is empty.
    /// </summary>
    public static FicheRandoData Departure = new FicheRandoData("departure",
                                                                InfosEnum.InfosType.String,
                                                                "Texte du bloc \"Lieu de départ\", descriptif d'accès au lieu de départ de la randonnée");

    public static FicheRandoData City = new FicheRandoData("city",
                                                           InfosEnum.InfosType.String,
                                                           "Commune de départ");

    public static FicheRandoData Topo = new FicheRandoData("ref_topoguide",
                                                           InfosEnum.InfosType.String,
                                                           "Référence  des topoguides liés à la randonnée");

    /// <summary>
    /// Each item is a style name; a label whose style lacks an icon or a text is not shown.
    /// </summary>
    public static FicheRandoData Labels = new FicheRandoData("labels",
                                                             InfosEnum.InfosType.StringArray,
                                                             "Liste des labels liés à la rando, chaque item de la liste est lié à un style qui permet d'afficher un texte et une icône pour chaque label");

    /// <summary>
    /// Only the exact value VTT is matched; every other present value shows the Cyclo icon.
    /// </summary>
    public static FicheRandoData BikeType = new FicheRandoData("type_velo",
                                                               InfosEnum.InfosType.String,
                                                               "Valeurs gérées : Cyclo | VTT. Affiche le type de trajet pour les parcours vélo");

    /// <summary>
    /// The decimal point is shown as a comma, and a value of 0 or a missing value falls back on the
    /// linked track's distance.
    /// </summary>
    public static FicheRandoData Distance = new FicheRandoData("distance",
                                                               InfosEnum.InfosType.Float,
                                                               "Distance du parcours, en kilomètres");

    /// <summary>
    /// A missing value falls back on the track's altitude range, or on its positive cumulative
    /// height when configured; 0 shows nothing.
    /// </summary>
    public static FicheRandoData Elevation = new FicheRandoData("denivele",
                                                                InfosEnum.InfosType.Integer,
                                                                "Dénivelé de la randonnée, en mètres");

    /// <summary>
    /// Displayed as given, with no parsing.
    /// </summary>
    public static FicheRandoData DurationStr = new FicheRandoData("durationStr",
                                                                  InfosEnum.InfosType.String,
                                                                  "Durée de randonnée au format d'affichage. (ex : 2h30, 1jour, 30min, 6h)");

    /// <summary>
    /// Matched case-sensitively by FicheRando, which accepts both Aller-retour and Aller-Retour.
    /// </summary>
    public static FicheRandoData TripType = new FicheRandoData("type_trajet",
                                                               InfosEnum.InfosType.String,
                                                               "type du trajet : Boucle | Aller | Aller-Retour");

    /// <summary>
    /// Any failure while reading this node hides the difficulty bloc.
    /// </summary>
    public static FicheRandoData Difficulty = new FicheRandoData("difficulty",
                                                                 InfosEnum.InfosType.Node,
                                                                 "Difficulté du parcours");

    public static FicheRandoData DifficultyTitle = new FicheRandoData("text",
                                                                      InfosEnum.InfosType.String,
                                                                      "Difficulté du parcours",
                                                                      Difficulty);

    public static FicheRandoData DifficultyValue = new FicheRandoData("value",
                                                                      InfosEnum.InfosType.Integer,
                                                                      "Valeur de difficulté",
                                                                      Difficulty);

    /// <summary>
    /// Treated as 4 when absent.
    /// </summary>
    public static FicheRandoData DifficultyMaxValue = new FicheRandoData("max_value",
                                                                      InfosEnum.InfosType.Integer,
                                                                      "Valeur de difficulté maximale possible",
                                                                      Difficulty);

    //
    // Medias
    //

    public static FicheRandoData Medias = new FicheRandoData("medias",
                                                              InfosEnum.InfosType.NodeArray,
                                                              "Listes des médias (images & videos) liées au poi");

    /// <summary>
    /// The media manager uses this URL to tell a video from an image.
    /// </summary>
    public static FicheRandoData Medias_URL = new FicheRandoData("url",
                                                          InfosEnum.InfosType.String,
                                                          "Url du media (doit se terminée par le nom de l'extension du media)",
                                                          Medias);

    public static FicheRandoData Medias_Type = new FicheRandoData("type",
                                                                  InfosEnum.InfosType.String,
                                                                  "Type de media, pas utilisé pour le moment",
                                                                  Medias);

    public static FicheRandoData Medias_Credits = new FicheRandoData("credits",
                                                               InfosEnum.InfosType.String,
                                                               "Credits liés au média, pas affichés côté application pour le moment",
                                                               Medias);

    /// <summary>
    /// Nested entries pass their parent as the fourth argument, and top-level entries leave it
    /// null.
    /// </summary>
    public FicheRandoData(string name, InfosEnum.InfosType type, string desc, FicheRandoData parent = null) : base(name, type, desc, parent) { }

    /// <summary>
    /// Reports Data rather than Style, unlike the style key classes.
    /// </summary>
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "FicheRando";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }
}
