/*
 * Declares the style keys of ImageAndTextPopup, a popup-type menu. They cover the popup's size,
 * centre position and background image, the paddings around its title, description and image, and
 * the names of the text styles used for title and description. Each key is a static instance that
 * passes the InfosEnum base a name prefixed with ImageAndTextPopup_, its value type and a French
 * description.
 */
using System;
using UnityEngine;
public class ImageAndTextPopupStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "ImageAndTextPopup";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public ImageAndTextPopupStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    public static ImageAndTextPopupStyle width = new ImageAndTextPopupStyle("ImageAndTextPopup_width", InfosType.Integer, "Largeur de la popup");
    public static ImageAndTextPopupStyle height = new ImageAndTextPopupStyle("ImageAndTextPopup_height", InfosType.Integer, "Hauteur de la popup");
    /// <summary>
    /// The position is a Vector3 giving the popup's centre, not a corner.
    /// </summary>
    public static ImageAndTextPopupStyle position = new ImageAndTextPopupStyle("ImageAndTextPopup_position", InfosType.Vector3, "Position du centre de la popup");
    public static ImageAndTextPopupStyle background = new ImageAndTextPopupStyle("ImageAndTextPopup_background", InfosType.Image, "Image de fond de la popup, la taille dépend de celle de laa popup et du padding de l'image");
    /// <summary>
    /// Each padding Vector4 is ordered left, up, right, bottom, so x holds the left inset and w
    /// holds the bottom inset.
    /// </summary>
    public static ImageAndTextPopupStyle padding_title = new ImageAndTextPopupStyle("ImageAndTextPopup_titlePadding", InfosType.Vector4, "Padding pour le titre (left,up,right,bottom)");
    public static ImageAndTextPopupStyle padding_description = new ImageAndTextPopupStyle("ImageAndTextPopup_descriptionPadding", InfosType.Vector4, "Padding pour le texte de description(left,up,right,bottom)");
    public static ImageAndTextPopupStyle padding_image = new ImageAndTextPopupStyle("ImageAndTextPopup_imagePadding", InfosType.Vector4, "Padding pour l'image (left,up,right,bottom)");
    /// <summary>
    /// The text-style keys hold string references to other styles, not the formatting values
    /// themselves.
    /// </summary>
    public static ImageAndTextPopupStyle titleTextStyle = new ImageAndTextPopupStyle("ImageAndTextPopup_titleTextStyle", InfosType.String, "Référence du style de texte à appliquer sur le titre");
    public static ImageAndTextPopupStyle descriptionTextStyle = new ImageAndTextPopupStyle("ImageAndTextPopup_descriptionTextStyle", InfosType.String, "Référence du style de texte à appliquer sur la description");
}
