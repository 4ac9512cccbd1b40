/*
 * Declares the mobility module's style entries: two colours and several images. Each entry is
 * registered with a key name, a type and a French description, and image descriptions give the
 * expected pixel size. The overrides tell the InfosEnum base that these are Style entries of a
 * Module menu, tied to the class name string they return.
 */
using UnityEngine;

[System.Serializable]
public class Jalrobex_MobilityStyle : InfosEnum
{
    override public EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    override public MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    override public string GetRefClassName()
    {
        return "Jalrobex_Mobility";
    }

    /// <summary>
    /// These colour entries have keys prefixed like the images below. Their descriptions only say
    /// which shade of the design each one is.
    /// </summary>
    public static Jalrobex_MobilityStyle mainColor = new Jalrobex_MobilityStyle("JalrobexMobility_mainColor", InfosType.Color, "Couleur principale utilisée (vert le plus clair sur https://design.example/spec/mobility-screen)");
    public static Jalrobex_MobilityStyle secondColor = new Jalrobex_MobilityStyle("JalrobexMobility_secondColor", InfosType.Color, "Couleur secondaire utilisée (vert le plus foncé sur https://design.example/spec/mobility-screen)");

    /// <summary>
    /// The size in parentheses at the start of each image description is the expected pixel size of
    /// that image.
    /// </summary>
    public static Jalrobex_MobilityStyle SwitchButton = new Jalrobex_MobilityStyle("JalrobexMobility_switchSizeButton", InfosType.Image, "(53x118) Image de fond du bouton pour réduire/agrandir le menu mobilité");
    public static Jalrobex_MobilityStyle SwitchArrow = new Jalrobex_MobilityStyle("JalrobexMobility_switchSizeArrow", InfosType.Image, "(20x24) Fléche dans le bouton pour réduire/agrandir le menu mobilité");
    public static Jalrobex_MobilityStyle logoHome = new Jalrobex_MobilityStyle("JalrobexMobility_homeLogo", InfosType.Image, "(500x380) Image du logo sur la page d'accueil du module");
    public static Jalrobex_MobilityStyle logoHeader = new Jalrobex_MobilityStyle("JalrobexMobility_headerLogo", InfosType.Image, "(500x180) Image du logo sur les pages secondaires");
    public static Jalrobex_MobilityStyle imageDeco = new Jalrobex_MobilityStyle("JalrobexMobility_topButtonDeco", InfosType.Image, "(500x250) Image située au dessus des boutons sur la page d'accueil");
    public static Jalrobex_MobilityStyle partners = new Jalrobex_MobilityStyle("JalrobexMobility_Partners", InfosType.Image, "(500x170) Image des partenaires sur la page d'accueil");
    public static Jalrobex_MobilityStyle byEvlarel = new Jalrobex_MobilityStyle("JalrobexMobility_ByEvlarel", InfosType.Image, "(500x50) Image by evlarel en footer de la page d'accueil");

    public static Jalrobex_MobilityStyle homeButton = new Jalrobex_MobilityStyle("JalrobexMobility_HomeIcon", InfosType.Image, "(250x100) image du bouton home");
    public static Jalrobex_MobilityStyle backButton = new Jalrobex_MobilityStyle("JalrobexMobility_BackIcon", InfosType.Image, "(250x100) image du bouton retour");

    /// <summary>
    /// Every entry passes its key, type and description straight to the InfosEnum base.
    /// </summary>
    public Jalrobex_MobilityStyle(string name, InfosEnum.InfosType type, string desc) : base(name, type, desc)
    {

    }
}
