using UnityEngine;

/// <summary>
/// Declares the data entry type for the EvlalinSimpleMenu main menu; no data entries are defined
/// yet.
/// </summary>
public class EvlalinSimpleMenuData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override string GetRefClassName() { return "EvlalinSimpleMenu"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public EvlalinSimpleMenuData(string name, InfosType type, string desc) : base(name, type, desc) { }
}
