/// <summary>
/// Declares the two 60x60 bike-type icon keys, VTT and Cyclo, filed as Style entries under the
/// BikeType reference class and the Other menu; FicheRando.SetTypeCyclo reads them from its style
/// to pick the icon for a route's bike type.
/// </summary>
public class BikeTypeStyle : InfosEnum
{
    public static BikeTypeStyle VTT = new BikeTypeStyle("BikeType_vtt",
                                                        InfosEnum.InfosType.Image,
                                                        "(60x60) Icone VTT");

    public static BikeTypeStyle Cyclo = new BikeTypeStyle("BikeType_cyclo",
                                                          InfosEnum.InfosType.Image,
                                                          "(60x60) Icone cyclotourisme");

    public BikeTypeStyle(string name, InfosEnum.InfosType type, string description) : base(name, type, description) { }

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "BikeType";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Other;
    }
}
