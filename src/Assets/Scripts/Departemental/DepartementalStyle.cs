/*
 * Declares the style keys of the departemental menu as static instances: each pairs a key name
 * with a value type, either color or image, and a description, and the image descriptions give the
 * expected size in pixels, such as 1000x492 for the home page logo. The overrides tag every key as
 * a style entry of a template menu tied to the DepartementalMenu reference class.
 */
using System.Collections.Generic;

/// <summary>
/// List all the attributes possible for the departemental style
/// </summary>
public class DrarimexMenuStyle : InfosEnum
{
    public static DrarimexMenuStyle mainMenuBgColor = new DrarimexMenuStyle("DepartementalMenu_MainMenuBgColor", InfosType.Color, "Couleur de fond du menu principal (accueil)");
    public static DrarimexMenuStyle Logo = new DrarimexMenuStyle("DepartementalMenu_logo", InfosType.Image, "(1000x492) Image affichée sur la page d'accueil ");
    public static DrarimexMenuStyle Header = new DrarimexMenuStyle("DepartementalMenu_header", InfosType.Image, "(784x130) Image d'en tête présente pendant la navigation");
    public static DrarimexMenuStyle SwitchButton = new DrarimexMenuStyle("DepartementalMenu_switchSizeButton", InfosType.Image, "(53x118) Image de fond du bouton pour réduire/agrandir le menu");
    public static DrarimexMenuStyle SwitchArrow = new DrarimexMenuStyle("DepartementalMenu_switchSizeArrow", InfosType.Image, "(20x24) Fléche dans le bouton pour réduire/agrandir le menu");
    public static DrarimexMenuStyle home = new DrarimexMenuStyle("DepartementalMenu_homeIcon", InfosType.Image, "(50x50) Icone Accueil");
    public static DrarimexMenuStyle homeColorBg = new DrarimexMenuStyle("DepartementalMenu_homeColorBg", InfosType.Color, "Couleur du fond du bouton accueil");
    public static DrarimexMenuStyle back = new DrarimexMenuStyle("DepartementalMenu_backIcon", InfosType.Image, "(50x50) Icone retour");
    public static DrarimexMenuStyle backColorBg = new DrarimexMenuStyle("DepartementalMenu_backColorbg", InfosType.Color, "Couleur du fond du bouton retour");
    public static DrarimexMenuStyle mainColor = new DrarimexMenuStyle("DepartementalMenu_mainColor", InfosType.Color, "Couleur principale de l'application");
    public static DrarimexMenuStyle secondaryColor = new DrarimexMenuStyle("DepartementalMenu_secondaryColor", InfosType.Color, "Couleur secondaire de l'appplication");

    /// <summary>
    /// The base receives null as its fourth argument for every key declared here.
    /// </summary>
    public DrarimexMenuStyle(string name, InfosType type, string description) : base(name, type, description, null)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Matches the DepartementalMenu prefix that starts every key name above, so the keys and this
    /// class name stay consistent.
    /// </summary>
    public override string GetRefClassName()
    {
        return "DepartementalMenu";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Template;
    }
}
