/*
 * Declares the style entries for CompassModule's background and front images, position and size,
 * marked as module-menu styles of that module.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CompassModuleStyle : InfosEnum
{
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public override string GetRefClassName()
    {
		return "CompassModule";
    }

    public CompassModuleStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    public static CompassModuleStyle Background = new CompassModuleStyle("CompassModule_BackgroundImage", InfosType.Image, "Image de fond");

    public static CompassModuleStyle FrontImage = new CompassModuleStyle("CompassModule_FrontImage", InfosType.Image, "Image front");

    /// <summary>
    /// Declared as a Vector2 offset.
    /// </summary>
    public static CompassModuleStyle Position = new CompassModuleStyle("CompassModule_Position", InfosType.Vector2, "Position de la boussole");

    /// <summary>
    /// Also a Vector2, holding the size despite sharing the position description text.
    /// </summary>
    public static CompassModuleStyle Size = new CompassModuleStyle("CompassModule_Size", InfosType.Vector2, "Position de la boussole");

}
