/// <summary>
/// Defines style entries of enumeration type Style, tied to the reference class name
/// "ProfilElevation" and menu type Other. Its four static instances are Color entries whose keys
/// carry the ProfilElevation_ prefix: the curve colour, the two colours of the gradient beneath it
/// and the axis label colour, each passed to the InfosEnum base with a French description.
/// </summary>
public class ProfilElevationStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "ProfilElevation";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public ProfilElevationStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    public static ProfilElevationStyle mainColor = new ProfilElevationStyle("ProfilElevation_mainColor", InfosType.Color, "Couleur de la courbe du profil altimétrique");
    public static ProfilElevationStyle bottomColorA = new ProfilElevationStyle("ProfilElevation_bottomColorA", InfosType.Color, "Première couleur du dégradé sous la courbe");
    public static ProfilElevationStyle bottomColorB = new ProfilElevationStyle("ProfilElevation_bottomColorB", InfosType.Color, "Seconde couleur du dégradé sous la courbe");
    public static ProfilElevationStyle labelColor = new ProfilElevationStyle("ProfilElevation_labelColor", InfosType.Color, "Couleur des libellés des axes");
}
