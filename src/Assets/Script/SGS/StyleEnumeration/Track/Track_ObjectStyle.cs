/*
 * Declares style keys for 3D objects placed along a track: count, placement mode, circuit type,
 * distance, speed, height and width offsets, and hiding distance. The class derives from
 * Object3DStyle, and each key is a named, typed entry with a description.
 */
using UnityEngine;

//liste les différent styles accessible a l'utilisateur pour les objets Tracks
public class Track_ObjectStyle : Object3DStyle {
    public static Track_ObjectStyle nbObjs = new Track_ObjectStyle("TrackObject_nbObjs", InfosType.Integer, "Nombre d'objets à dupliquer");

    /// <summary>
    /// The allowed values are given only in the description text, and the entry's type is plain
    /// String.
    /// </summary>
    public static Track_ObjectStyle placement = new Track_ObjectStyle("TrackObject_placement", InfosType.String, "(regular|auto|points) Positionnement appliquer sur l'objet, utilisé lorsqu'il est placé sur une trace");
    public static Track_ObjectStyle typeCircuit = new Track_ObjectStyle("TrackObject_typeCircuit", InfosType.String, "(aller_retour|aller_simple) Type de parcours effectuer sur la trace, utilisé lorsqu'il est placé sur une trace");
    public static Track_ObjectStyle distance = new Track_ObjectStyle("TrackObject_distance", InfosType.Float, "distance, utilisé lorsqu'il est placé sur une trace");
    public static Track_ObjectStyle speed = new Track_ObjectStyle("TrackObject_speed", InfosType.Float, "vitesse de déplacement de l'objet, utilisé lorsqu'il est placé sur une trace");

    /// <summary>
    /// Separate from TrackStyle.deltaHeight, since it has its own key, TrackObject_deltaHeight.
    /// </summary>
    public static Track_ObjectStyle deltaHeight = new Track_ObjectStyle("TrackObject_deltaHeight", InfosType.Float, "décalage en hauteur de la trace pour coller avec l'objet");
    public static Track_ObjectStyle deltaWidth = new Track_ObjectStyle("TrackObject_deltaWidth", InfosType.Float, "décalage en largeur de la trace pour coller avec l'objet");

    /// <summary>
    /// The stored name is TrackObject_lodDistance, while the field is called LOD.
    /// </summary>
    public static Track_ObjectStyle LOD = new Track_ObjectStyle("TrackObject_lodDistance", InfosType.Float, "distance en mètre à partir de laquelle on cache l'objet pour les performances");

    public Track_ObjectStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
        //cette ligne suffit pour le moment à déclarer un nouvel enum de style que tous les objets placés sur une trace pourront utiliser
    }

    /// <summary>
    /// Same Style and MapObject classification as TrackStyle, but tied to the class name
    /// "Track_Object".
    /// </summary>
    public override InfosEnum.EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override InfosEnum.MenuType GetMenuType() { return MenuType.MapObject; }

    public override string GetRefClassName() { return "Track_Object"; }
}
