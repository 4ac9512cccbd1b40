/*
 * Declares the three 60x60 trip-type icon keys, AllerSimple, AllerRetour and Boucle, and maps a
 * trip type string to the matching sprite of a given style. FicheRando.SetTrajet reads these keys
 * directly through its own case-sensitive switch, while GetTripTypeSprite compares in lower case.
 * Entries are filed as Style under the Journey reference class and the Other menu.
 */
using UnityEngine;

public class JourneyStyle : InfosEnum
{
    public static JourneyStyle AllerSimple = new JourneyStyle("Journey_aller_simple",
                                                              InfosEnum.InfosType.Image,
                                                              "(60x60) Icone aller simple");

    public static JourneyStyle AllerRetour = new JourneyStyle("Journey_aller_retour",
                                                              InfosEnum.InfosType.Image,
                                                              "(60x60) Icone aller-retour");

    public static JourneyStyle Boucle = new JourneyStyle("Journey_boucle",
                                                         InfosEnum.InfosType.Image,
                                                         "(60x60) Icone boucle");

    public JourneyStyle(string name, InfosEnum.InfosType type, string description) : base(name, type, description) { }

    /// <summary>
    /// Lower-cases the value first, so Aller-Retour and aller-retour both give the AllerRetour
    /// sprite; a null, empty or unmatched value gives null.
    /// </summary>
    public static Sprite GetTripTypeSprite(string value, Style pStyle)
    {
        value = value == null ? null : value.ToLower();

        if(!string.IsNullOrEmpty(value)) {
            Sprite lSprite = null;

            switch(value) {
                case "aller":
                    lSprite = pStyle.GetSprite(JourneyStyle.AllerSimple);
                    break;

                case "aller-retour":
                    lSprite = pStyle.GetSprite(JourneyStyle.AllerRetour);
                    break;

                case "boucle":
                    lSprite = pStyle.GetSprite(JourneyStyle.Boucle);
                    break;

                default:
                    break;
            }

            return lSprite;
        }
        else {
            return null;
        }
    }

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Journey";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Other;
    }
}
