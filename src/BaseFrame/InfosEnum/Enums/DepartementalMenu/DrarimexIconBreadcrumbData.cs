/// <summary>
/// Registers the "DrarimexIconBreadcrumb" breadcrumb class as a data-type enumeration, with no
/// predefined entries.
/// </summary>
public class DrarimexIconBreadcrumbData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override string GetRefClassName() { return "DrarimexIconBreadcrumb"; }
    public override MenuType GetMenuType() { return MenuType.Breadcrumb; }

    public DrarimexIconBreadcrumbData(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }
}
