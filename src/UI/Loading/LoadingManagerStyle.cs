/// <summary>
/// Style entries for the loading screen: each static instance names an image file through its
/// Value. The overrides classify them as style enumerations of menu kind Other tied to
/// LoadingManager, and InfosEnum.GetAll&lt;LoadingManagerStyle&gt;() returns both instances.
/// </summary>
public class LoadingManagerStyle : InfosEnum
{
    protected LoadingManagerStyle(string name, InfosType type, string desc) : base(name, type, desc, null)
    {
    }

    public static LoadingManagerStyle Splash = new LoadingManagerStyle("Splash.png", InfosType.Image, "Image afficher en fond lors du chargement, doit obligatoirement être nommé Splash");
    public static LoadingManagerStyle LogoLoading = new LoadingManagerStyle("LoadingLogo.png", InfosType.Image, "Image afficher comme Logo lors du chargemnet, doit obligatoirment être nommé LoadingLogo.png");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public override string GetRefClassName()
    {
        return "LoadingManager";
    }
}
