/*
 * Declares the image style entries for the weather icons, each keyed "WeatherModule_" plus a
 * suffix and carrying a French description. The overrides classify them as Style entries of Module
 * menu type, tied to the class name WeatherModule.
 */
using UnityEngine;

public class WeatherModuleStyle : InfosEnum
{

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }
    public override string GetRefClassName()
    {
        return "WeatherModule";
    }
    public WeatherModuleStyle(string name, InfosType type, string desc) : base(name, type, desc, null) { }

    /// <summary>
    /// Nine static entries of the same shape follow. Adding an icon means adding one more entry
    /// with its own key suffix, the Image type and a description.
    /// </summary>
    public static WeatherModuleStyle _01d = new WeatherModuleStyle("WeatherModule_01d", InfosEnum.InfosType.Image, "Icon ensoleillé ");
    public static WeatherModuleStyle _02d = new WeatherModuleStyle("WeatherModule_02d", InfosEnum.InfosType.Image, "Icon ensoleillé + quelque nuages");
    public static WeatherModuleStyle _03d = new WeatherModuleStyle("WeatherModule_03d", InfosEnum.InfosType.Image, "Icon nuageux");
    public static WeatherModuleStyle _04d = new WeatherModuleStyle("WeatherModule_04d", InfosEnum.InfosType.Image, "Icon très nuageux");
    public static WeatherModuleStyle _09d = new WeatherModuleStyle("WeatherModule_09d", InfosEnum.InfosType.Image, "Icon de pluie");
    public static WeatherModuleStyle _10d = new WeatherModuleStyle("WeatherModule_10d", InfosEnum.InfosType.Image, "Icon de pluie + soleil");
    public static WeatherModuleStyle _11d = new WeatherModuleStyle("WeatherModule_11d", InfosEnum.InfosType.Image, "Icon d'orage");
    public static WeatherModuleStyle _13d = new WeatherModuleStyle("WeatherModule_13d", InfosEnum.InfosType.Image, "Icon de neige");
    public static WeatherModuleStyle _50d = new WeatherModuleStyle("WeatherModule_50d", InfosEnum.InfosType.Image, "Icon de brouillard");
}
