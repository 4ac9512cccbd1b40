using UnityEngine;

//liste les différent styles accessible a l'utilisateur pour les objets point
public class PointStyle : InfosEnum
{
    /// <summary>
    /// Normal and selected POI images. Point builds its texture cache keys from the style string
    /// plus each entry's value.
    /// </summary>
    public static PointStyle POI = new PointStyle("Point_poi", InfosType.Image, "Image du poi");
    public static PointStyle POI_Selected = new PointStyle("Point_poi_selected", InfosType.Image, "Image du poi quand il est selectionné");

    public PointStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
        //cette ligne suffit pour le moment à déclarer un nouvel enum de style que tous les objets métier de type Point pourront utiliser
    }

    public override InfosEnum.EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override InfosEnum.MenuType GetMenuType() { return MenuType.MapObject; }

    public override string GetRefClassName() { return "Point"; }
}
