/*
 * Declares the style keys a Track's world style can carry: colour, line count, height and width
 * offsets, and references to the simulation, start, end, middle and moving objects. Each is a
 * named, typed entry with a description, and Selector reads deltaHeight through this class.
 */
using UnityEngine;

//liste les différent styles accessible a l'utilisateur pour les objets Tracks
public class TrackStyle : InfosEnum {
    public static TrackStyle mainColor = new TrackStyle("Track_mainColor", InfosType.Color, "Couleur de la trace");
    public static TrackStyle lineCount = new TrackStyle("Track_lineCount", InfosType.Integer, "nombre de lignes à tracer (1 ou 2)");
    /// <summary>
    /// Selector multiplies this value by the coordinate system's Scale, turning real metres into
    /// world units.
    /// </summary>
    public static TrackStyle deltaHeight = new TrackStyle("Track_deltaHeight", InfosType.Float, "Delta en hauteur appliqué à la trace, en mètre 'réel'");
    public static TrackStyle deltaWidth = new TrackStyle("Track_deltaWidth", InfosType.Float, "Delta en largeur appliqué à la trace, en mètre 'réel'");

    public static TrackStyle simulationObject = new TrackStyle("Track_simulationObject", InfosType.String, "Réference sur l'objet de simulation, Arrow par défaut, à voir dans le futur");

    public static TrackStyle startObj = new TrackStyle("Track_startObj", InfosType.String, "Réference sur le style de l'objet en début de parcours");
    public static TrackStyle endObj = new TrackStyle("Track_endObj", InfosType.String, "Réference sur le style de l'objet en fin de parcours");
    public static TrackStyle middleObj = new TrackStyle("Track_middleObj", InfosType.String, "Réference sur le style de l'objet en milieu de parcours");

    public static TrackStyle moveableObj = new TrackStyle("Track_moveableObj", InfosType.String, "Réference sur le style de l'objet se déplacant de parcours");

    /// <summary>
    /// Each static field is built through this constructor, which hands the name, type and
    /// description to the base class.
    /// </summary>
    public TrackStyle(string name, InfosType type, string desc)
        : base(name, type, desc)
    {
        //cette ligne suffit pour le moment à déclarer un nouvel enum de style que tous les objets métier de type Track pourront utiliser
    }

    /// <summary>
    /// Classes these entries as Style enumerations in the MapObject menu, tied to the class name
    /// "Track".
    /// </summary>
    public override InfosEnum.EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override InfosEnum.MenuType GetMenuType() { return MenuType.MapObject; }

    public override string GetRefClassName() { return "Track"; }
}
