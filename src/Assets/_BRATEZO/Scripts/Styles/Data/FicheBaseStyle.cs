/// <summary>
/// Declares the style keys shared by detail panels: four colours and four images, each a static
/// instance carrying a key name, a value type and a description, filed under the FicheBase
/// reference class and the Main menu. FicheRando uses the background colour for its first Image and
/// the text colour for titles and blocs. It uses FicheBlocColor as the info bloc background and
/// FicheTextBlocColor, taken from the node's main style, as that bloc's text colour. It also uses
/// qr_back and qr_arrow to dress the companion QR block.
/// </summary>
public class FicheBaseStyle : InfosEnum
{
    public static FicheBaseStyle FicheBackgroundColor = new FicheBaseStyle("Fiche_background_color",
                                                                           InfosEnum.InfosType.Color,
                                                                           "Couleur de fond");

    public static FicheBaseStyle FicheTextColor = new FicheBaseStyle("Fiche_text_color",
                                                                     InfosEnum.InfosType.Color,
                                                                     "Couleur du texte");

    public static FicheBaseStyle FicheBlocColor = new FicheBaseStyle("Fiche_bloc-color",
                                                                     InfosEnum.InfosType.Color,
                                                                     "Couleur du texte dans les blocs");

    public static FicheBaseStyle FicheTextBlocColor = new FicheBaseStyle("Fiche_textBloc_color",
                                                                         InfosEnum.InfosType.Color,
                                                                         "Couleur des blocs");

    public static FicheBaseStyle openQuote = new FicheBaseStyle("Fiche_openQuote",
                                                                InfosEnum.InfosType.Image,
                                                                "(20x20) Image des guillemets démarrant la description");

    public static FicheBaseStyle closeQuote = new FicheBaseStyle("Fiche_closeQuote",
                                                                 InfosEnum.InfosType.Image,
                                                                 "(20x20) Image des guillemets finissant la description");

   public static FicheBaseStyle qr_back = new FicheBaseStyle("Fiche_qr_back",
                                                             InfosEnum.InfosType.Image,
                                                             "(183x267) Image de fond pour l'appli compagnon");

    public static FicheBaseStyle qr_arrow = new FicheBaseStyle("Fiche_qr_arrow",
                                                              InfosEnum.InfosType.Image,
                                                              "(86x83) Flèche sur l'image pour l'appli compagnon");

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "FicheBase";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }

    /// <summary>
    /// Public so that subclasses such as FicheServiceBaseStyle can declare further keys through it.
    /// </summary>
    public FicheBaseStyle(string name, InfosEnum.InfosType type, string desc) : base(name, type, desc) { }
}
