/*
 * Describes the mobility module's style entry: a Style enumeration, shown as a module menu and
 * tied to the reference class name MobiltyModule.
 */
using UnityEngine;
public class MobiltyModuleStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "MobiltyModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public MobiltyModuleStyle(string name, InfosType type, string desc) : base(name, type, desc, null)
    {
    }
}
