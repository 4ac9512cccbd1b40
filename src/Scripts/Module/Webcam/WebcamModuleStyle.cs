/// <summary>
/// Style entries for the webcam button: its on and off images, a position offset from the top-right
/// corner, and a size, all read by WebcamModule. The overrides mark them as Style entries of Module
/// menu type tied to the class name WebcamModule.
/// </summary>
public class WebcamModuleStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "WebcamModule";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }
    public WebcamModuleStyle(string name, InfosType type, string desc) : base(name, type, desc, null) { }

    public static WebcamModuleStyle IconOn = new WebcamModuleStyle("WebcamModule_IconOn", InfosType.Image, "Image quand les pins webcam sont affichées");
    public static WebcamModuleStyle IconOff = new WebcamModuleStyle("WebcamModule_IconOff", InfosType.Image, "Image quand les pins webcam sont cachées");
    public static WebcamModuleStyle Position = new WebcamModuleStyle("WebcamModule_Position", InfosType.Vector2, "Position du bouton (top,right reference)");
    public static WebcamModuleStyle Size = new WebcamModuleStyle("WebcamModule_Size", InfosType.Vector2, "Taille du bouton");
}
