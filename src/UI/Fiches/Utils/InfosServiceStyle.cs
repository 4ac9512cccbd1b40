/// <summary>
/// Declares the flag-image style entries for service sheets. It defines six static instances, each
/// an Image-type entry whose name follows the langue_ pattern that InfosServiceBloc uses for flag
/// file names. All of them are grouped under the InfosService reference class, with the Style
/// enumeration type and the Other menu type.
/// </summary>
public class InfosServiceStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "InfosService";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    /// <summary>
    /// The shared French description says the image must be a png named after the field.
    /// SetLanguages loads "langue_" + the lowercased language + ".png", the same pattern these
    /// names follow.
    /// </summary>
    public static InfosServiceStyle Allemand = new InfosServiceStyle("langue_allemand", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Anglais = new InfosServiceStyle("langue_anglais", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Espagnol = new InfosServiceStyle("langue_espagnol", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Francais = new InfosServiceStyle("langue_francais", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Italien = new InfosServiceStyle("langue_italien", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Neerlandais = new InfosServiceStyle("langue_neerlandais", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");

    public InfosServiceStyle(string name, InfosType type, string desc) : base(name, type, desc, null) { }
}
