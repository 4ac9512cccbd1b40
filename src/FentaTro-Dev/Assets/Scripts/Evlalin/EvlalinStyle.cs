/*
 * Declares the style entries that configure the EvlalinMenu template. Each static field is one
 * entry built from a key, a value type (image or colour) and a French description. Image
 * descriptions begin with a recommended pixel size such as (1080x1920). The overrides classify
 * every entry as a style belonging to the EvlalinMenu reference class and the Template menu type.
 */
using UnityEngine;

public class EvlalinMenuStyle : InfosEnum
{
    /// <summary>
    /// Only name, type and description vary, and the fourth base argument is always null.
    /// </summary>
    public EvlalinMenuStyle(string name, InfosType type, string description) : base(name, type, description, null) { }

    /// <summary>
    /// Marks these entries as style settings rather than another enumeration kind.
    /// </summary>
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Matches the "EvlalinMenu_" prefix used by every key below.
    /// </summary>
    public override string GetRefClassName()
    {
        return "EvlalinMenu";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Template;
    }

    /// <summary>
    /// The first argument is the lookup key read when the style is applied. The background image is
    /// meant for a 1080x1920 portrait screen.
    /// </summary>
    public static EvlalinMenuStyle BackgroundImage = new EvlalinMenuStyle("EvlalinMenu_backgroundImage", InfosType.Image, "(1080x1920) Image de fond de l'application");
    public static EvlalinMenuStyle BottomColor = new EvlalinMenuStyle("EvlalinMenu_bottomColor", InfosType.Color, "Couleur de la barre du bas");

    /// <summary>
    /// One colour tints both decorative images beside the time, each sized 360x96.
    /// </summary>
    public static EvlalinMenuStyle TimeDecoratorColor = new EvlalinMenuStyle("EvlalinMenu_timeDecoColor", InfosType.Color, "Couleur des images gauche et droite du temps");
    public static EvlalinMenuStyle TimeDecoratorLeftImage = new EvlalinMenuStyle("EvlalinMenu_timeDecoLeft", InfosType.Image, "(360x96) Image de déco à gauche du temps");
    public static EvlalinMenuStyle TimeDecoratorRightImage = new EvlalinMenuStyle("EvlalinMenu_timeDecoRight", InfosType.Image, "(360x96) Image de déco à droite du temps");

    public static EvlalinMenuStyle BreadcrumbBgColor = new EvlalinMenuStyle("EvlalinMenu_BreadcrumbZoneBgColor", InfosType.Color, "Couleur de fond de la zone des breadcrumbs");

    public static EvlalinMenuStyle HomeTextColor = new EvlalinMenuStyle("EvlalinMenu_homeTxtColor", InfosType.Color, "Couleur du texte Accueil");
    /// <summary>
    /// Home and back icons are 75x75 images, each tinted by its own separate colour entry.
    /// </summary>
    public static EvlalinMenuStyle HomeIcon = new EvlalinMenuStyle("EvlalinMenu_homeIcon", InfosType.Image, "(75x75) Icone du bouton home");
    public static EvlalinMenuStyle HomeIconColor = new EvlalinMenuStyle("EvlalinMenu_homeIcon_color", InfosType.Color, "Couleur de l'icone du bouton home");

    public static EvlalinMenuStyle BackTextColor = new EvlalinMenuStyle("EvlalinMenu_backTxtColor", InfosType.Color, "Couleur du texte Retour");
    public static EvlalinMenuStyle BackIcon = new EvlalinMenuStyle("EvlalinMenu_backIcon", InfosType.Image, "(75x75) Icone du bouton retour");
    public static EvlalinMenuStyle BackIconColor = new EvlalinMenuStyle("EvlalinMenu_backIcon_color", InfosType.Color, "Couleur de l'icone du bouton retour");

    /// <summary>
    /// Background and border colours are shared by the back and home buttons.
    /// </summary>
    public static EvlalinMenuStyle NavButtons_Bg = new EvlalinMenuStyle("EvlalinMenu_navButtonsBgColor", InfosType.Color, "Couleur de fond des boutons retour & home");
    public static EvlalinMenuStyle NavButtons_Border = new EvlalinMenuStyle("EvlalinMenu_navButtonsBorderColor", InfosType.Color, "Couleur des bordures des boutons retour & home");


    /// <summary>
    /// Sets the colours of the scroll bar and of its track.
    /// </summary>
    public static EvlalinMenuStyle ScrollColor = new EvlalinMenuStyle("EvlalinMenu_scrollBarColor", InfosType.Color, "Couleur de la barre de scroll");
    public static EvlalinMenuStyle ScrollColorBackground = new EvlalinMenuStyle("EvlalinMenu_scrollBarBgColor", InfosType.Color, "Couleur de fond de la barre de scroll");
}
