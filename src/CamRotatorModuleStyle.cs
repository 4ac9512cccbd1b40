/*
 * Declares the style entries CamRotatorModule reads for its strip images, size and position,
 * marked as module-menu styles of that module.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CamRotatorModuleStyle : InfosEnum
{              
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
		return "CamRotatorModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public CamRotatorModuleStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    public static CamRotatorModuleStyle Background = new CamRotatorModuleStyle("CamRotatorModule_BackgroundImage", InfosType.Image, "Image de fond");

    /// <summary>
    /// Loaded with trilinear filtering and Repeat wrap so the scrolling uvRect wraps across the
    /// texture seam.
    /// </summary>
    public static CamRotatorModuleStyle FrontImage = new CamRotatorModuleStyle("CamRotatorModule_FrontImage", InfosType.Image, "Image front");

	public static CamRotatorModuleStyle CenterImage = new CamRotatorModuleStyle("CamRotatorModule_CenterImage", InfosType.Image, "Image Center");

    /// <summary>
    /// Read through GetVec3 and applied as the strip's anchored position.
    /// </summary>
    public static CamRotatorModuleStyle Position = new CamRotatorModuleStyle("CamRotatorModule_Position", InfosType.Vector2, "Position de la boussole");

    /// <summary>
    /// Only x is read, as the strip width; the height is derived from the texture aspect and camera
    /// view angle.
    /// </summary>
    public static CamRotatorModuleStyle Size = new CamRotatorModuleStyle("CamRotatorModule_Size", InfosType.Vector2, "Taille de la boussole");

}
