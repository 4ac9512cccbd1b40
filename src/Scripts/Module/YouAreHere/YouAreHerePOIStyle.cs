/// <summary>
/// Style entries for the you-are-here marker, its image and its width/height ratio, which
/// YouAreHerePOI.Setup reads. The overrides mark them as Style entries of Module menu type tied to
/// YouAreHerePOI.
/// </summary>
public class YouAreHerePOIStyle : InfosEnum
{
    public YouAreHerePOIStyle(string name, InfosType type, string description) : base(name, type, description, null) { }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "YouAreHerePOI";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public static YouAreHerePOIStyle Img = new YouAreHerePOIStyle("YouAreHerePOI_image", InfosType.Image, "Image du Vous-êtes ici");
    public static YouAreHerePOIStyle Ratio = new YouAreHerePOIStyle("YouAreHerePOI_ratio", InfosType.Float, "Ratio largeur/hauteur de l'image");
}
