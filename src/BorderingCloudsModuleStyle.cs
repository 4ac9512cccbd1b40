/*
 * Declares the single style entry read by BorderingCloudsModule, a Vector4 of cloud limits, and
 * ties the entry to that module as a module-menu style.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BorderingCloudsModuleStyle : InfosEnum
{
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
		return "BorderingCloudsModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public BorderingCloudsModuleStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
    
    /// <summary>
    /// Components are read as xMin, xMax, then the two z bounds, in that order.
    /// </summary>
    public static BorderingCloudsModuleStyle TerrainsLimits = new BorderingCloudsModuleStyle("BorderingCloudsModule_Limits", InfosType.Vector4, "Limite des nuages (xMin, xMax, yMin, yMax) ");
}
