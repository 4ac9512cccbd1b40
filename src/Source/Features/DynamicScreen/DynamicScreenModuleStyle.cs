/*
 * Declares the style entries that DynamicScreenModule.Setup reads: paddings for the media view and
 * for the hand icon, the icon frames and the delay between frames.
 */
using UnityEngine;

public class DynamicScreenModuleStyle : InfosEnum
{
    /// <summary>
    /// Setup puts x and w into offsetMin and negated z and y into offsetMax, so a padding of
    /// (10,20,30,40) gives offsetMin (10,40) and offsetMax (-30,-20).
    /// </summary>
    public static DynamicScreenModuleStyle ViewPadding = new DynamicScreenModuleStyle("DynamicScreenModule_PaddingView", InfosType.Vector4, "Bordures (left, top, right, bottom) de la zone de vue");
    public static DynamicScreenModuleStyle IconPadding = new DynamicScreenModuleStyle("DynamicScreenModule_PaddingIcon", InfosType.Vector4, "Bordures (left, top, right, bottom) de l'icône de main");
    /// <summary>
    /// With a single frame the icon stays still; UpdateModule only cycles frames when there are at
    /// least two.
    /// </summary>
    public static DynamicScreenModuleStyle Icons = new DynamicScreenModuleStyle("DynamicScreenModule_Icon", InfosType.ImageArray, "Liste des images pour l'icon, plusieurs images possibles pour une animation");
    public static DynamicScreenModuleStyle IconsTime = new DynamicScreenModuleStyle("DynamicScreenModule_IconTime", InfosType.Float, "Temps entre 2 images");

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DynamicScreenModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public DynamicScreenModuleStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }
}
