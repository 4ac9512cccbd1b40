/// <summary>
/// Style entry list for the DemoComMenu template, holding a single video entry for the home page;
/// the overrides classify it as a Style entry of Template menu type.
/// </summary>
public class DemoComMenuStyle : InfosEnum
{
    public DemoComMenuStyle(string name, InfosType type, string description) : base(name, type, description, null) { }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "DemoComMenu";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Template;
    }

    public static DemoComMenuStyle Video = new DemoComMenuStyle("DemoComMenu_video" , InfosType.Video, "video sur la page d'accueil");
}
