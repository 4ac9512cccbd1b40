/*
 * Adds the icon keys for service detail panels to the colours and images inherited from
 * FicheBaseStyle. These are address, mail, web and phone at 20x20, plus a 15x15 rating icon. The
 * class keeps the Style type and the Main menu but reports FicheServiceBase as its reference
 * class.
 */
using UnityEngine;

public class FicheServiceBaseStyle : FicheBaseStyle
{
    public static FicheServiceBaseStyle address = new FicheServiceBaseStyle("Fiche_address",
                                                                          InfosEnum.InfosType.Image,
                                                                          "(20x20) Icone adresse");

    public static FicheServiceBaseStyle mail = new FicheServiceBaseStyle("Fiche_mail",
                                                                          InfosEnum.InfosType.Image,
                                                                          "(20x20) Icone mail");

    public static FicheServiceBaseStyle web = new FicheServiceBaseStyle("Fiche_web",
                                                                          InfosEnum.InfosType.Image,
                                                                          "(20x20) Icone web");

    public static FicheServiceBaseStyle phone = new FicheServiceBaseStyle("Fiche_phone",
                                                                          InfosEnum.InfosType.Image,
                                                                          "(20x20) Icone phone");

    /// <summary>
    /// Its key starts with FicheServiceBase_, while the other four keys use the shared Fiche_
    /// prefix.
    /// </summary>
    public static FicheServiceBaseStyle notation_icon = new FicheServiceBaseStyle("FicheServiceBase_notation_icon",
                                                                                  InfosEnum.InfosType.Image,
                                                                                  "(15x15) Image utilisée pour la notation (les étoiles des hôtels par défaut)");

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "FicheServiceBase";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }


    /// <summary>
    /// Chains to the FicheBaseStyle constructor, so these entries are built the same way as the
    /// inherited keys.
    /// </summary>
    public FicheServiceBaseStyle(string name, InfosEnum.InfosType type, string desc) : base(name, type, desc) { }
}
