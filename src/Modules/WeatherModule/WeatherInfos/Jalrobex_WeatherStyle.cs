/// <summary>
/// Style entries for the weather widget. Each static field declares a style key, its value type and
/// a French description, and the overrides mark these as style enumerations for the
/// Jalrobex_Weather module menu. The keys cover the widget position, the icon background colour, a
/// city name shown instead of the forecast's own, and the profile graph's line colour, marker image
/// and marker colour.
/// </summary>
public class Jalrobex_WeatherStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Jalrobex_Weather";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public Jalrobex_WeatherStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    public static Jalrobex_WeatherStyle Position = new Jalrobex_WeatherStyle("Jalrobex_Weather_position", InfosType.Vector3, "Position du widget météo");
    public static Jalrobex_WeatherStyle IconBgColor = new Jalrobex_WeatherStyle("Jalrobex_Weather_iconBgColor", InfosType.Color, "Couleur de fond des icones des prévisions");
    public static Jalrobex_WeatherStyle OverrrideCityName = new Jalrobex_WeatherStyle("Jalrobex_Weather_overrideCityName", InfosType.String, "Nom de ville affiché à la place de celui donné par la météo");
    public static Jalrobex_WeatherStyle lineColor = new Jalrobex_WeatherStyle("Jalrobex_Weather_profil-line-color", InfosType.Color, "Couleur de la ligne du profil");
    public static Jalrobex_WeatherStyle markupImg = new Jalrobex_WeatherStyle("Jalrobex_Weather_markupImg", InfosType.Image, "Puce affichée sur le graphe");
    public static Jalrobex_WeatherStyle markupColor = new Jalrobex_WeatherStyle("Jalrobex_Weather_markupColor", InfosType.Color, "Couleur de la puce affichée sur le graphe");
}
