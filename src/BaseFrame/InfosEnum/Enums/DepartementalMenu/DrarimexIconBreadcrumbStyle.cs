/// <summary>
/// Declares three styling entries for the "DrarimexIconBreadcrumb" breadcrumb: an icon image, a
/// background colour and an arrow image. Each entry pairs a unique key with a value type and a
/// description of the expected asset.
/// </summary>
public class DrarimexIconBreadcrumbStyle : InfosEnum
{
    //Init the enum instances
    public static DrarimexIconBreadcrumbStyle icon = new DrarimexIconBreadcrumbStyle("DrarimexIconBreadcrumb_icon", InfosType.Image, "(50x50) Icone affichée, blanche de préférence");
    public static DrarimexIconBreadcrumbStyle color = new DrarimexIconBreadcrumbStyle("DrarimexIconBreadcrumb_color", InfosType.Color, "Couleur en arrière-plan de l'icône");
    public static DrarimexIconBreadcrumbStyle arrow = new DrarimexIconBreadcrumbStyle("DrarimexIconBreadcrumb_arrow", InfosType.Image, "(24x24) Image de la flèche entre les breadcrumbs");
    public DrarimexIconBreadcrumbStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override string GetRefClassName() { return "DrarimexIconBreadcrumb"; }
    public override MenuType GetMenuType() { return MenuType.Breadcrumb; }
}
