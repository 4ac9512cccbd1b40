/*
 * Declares the style settings of the menu template named "JalrobexMenu" as shared static
 * instances. Each entry pairs a key string with a value kind (Color, Image, Integer or Vector2)
 * and a French description that gives sizes and usage rules. The class holds no values itself: the
 * key string identifies a setting. The three overrides tag every entry as a Style setting of the
 * Template menu type, tied to that class name.
 */
using UnityEngine;

public class JalrobexMenuStyle : InfosEnum
{
    /// <summary>
    /// Passes the key, value kind and description unchanged to InfosEnum. Every static field below
    /// calls it once, when the class is first used.
    /// </summary>
    public JalrobexMenuStyle(string name, InfosType type, string description) : base(name, type, description)
    {

    }

    /// <summary>
    /// Marks the entries as style settings. The companion Data classes elsewhere in this document
    /// return Data instead.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Returns the referenced class name as a plain string literal, so renaming that class does not
    /// update it.
    /// </summary>
    public override string GetRefClassName()
    {
        return "JalrobexMenu";
    }

    /// <summary>
    /// Files these entries under the Template menu type. The other style classes here use the
    /// Breadcrumb and Main types.
    /// </summary>
    public override MenuType GetMenuType()
    {
        return MenuType.Template;
    }

    /// <summary>
    /// Key strings must be used exactly as written, including their odd spellings and mixed
    /// separators, such as homBgColor, home-icon and partners-color.
    /// </summary>
    static public JalrobexMenuStyle HomeBackgroundColor = new JalrobexMenuStyle("JalrobexMenu_homBgColor", InfosType.Color, "Couleur de fond de la page d'accueil");
    static public JalrobexMenuStyle ButtonsBackgroundColor = new JalrobexMenuStyle("JalrobexMenu_ButtonsBgColor", InfosType.Color, "Couleur de fond des boutons accueil et retour");
    static public JalrobexMenuStyle TextButtonsBackgroundColor = new JalrobexMenuStyle("JalrobexMenu_ButtonsTxtColor", InfosType.Color, "Couleur du texte des boutons accueil et retour");

    /// <summary>
    /// A size at the start of an image description, such as 53x118 here, gives the expected pixel
    /// dimensions. These two images draw the button that shrinks or enlarges the menu.
    /// </summary>
    static public JalrobexMenuStyle SwitchButton = new JalrobexMenuStyle("JalrobexMenu_switchSizeButton", InfosType.Image, "(53x118) Image de fond du bouton pour réduire/agrandir le menu quand on a de la mobilité");
    static public JalrobexMenuStyle SwitchArrow = new JalrobexMenuStyle("JalrobexMenu_switchSizeArrow", InfosType.Image, "(20x24) Fléche dans le bouton pour réduire/agrandir le menu quand on a de la mobilité");

    static public JalrobexMenuStyle logo = new JalrobexMenuStyle("JalrobexMenu_logo", InfosType.Image, "(500x380) Image affichée sur la page d'accueil ");
    /// <summary>
    /// Winter variants, logo_winter and header_winter, sit beside the default images and match the
    /// summer/winter switch styled further down.
    /// </summary>
    static public JalrobexMenuStyle logo_winter = new JalrobexMenuStyle("JalrobexMenu_logo_winter", InfosType.Image, "(500x380) Image d'accueil utilisée en hiver");

    /// <summary>
    /// Both header images may differ from 120 px in height, but the real height must then be
    /// entered in headerHeight, an integer in pixels. header_bgColor fills behind a header image
    /// that has transparency.
    /// </summary>
    static public JalrobexMenuStyle header = new JalrobexMenuStyle("JalrobexMenu_header", InfosType.Image, "(500x120) Image d'en tête présente sur tous les menus de navigation (la hauteur peut être différente de 120 px elle doit être spécifié dans JalrobexMenu_headerHeight)");
    static public JalrobexMenuStyle header_winter = new JalrobexMenuStyle("JalrobexMenu_header_winter", InfosType.Image, "(500x120) Image d'en tête présente sur tous les menus de navigation (la hauteur peut être différente de 120 px elle doit être spécifié dans JalrobexMenu_headerHeight)");
    static public JalrobexMenuStyle headerHeight = new JalrobexMenuStyle("JalrobexMenu_headerHeight", InfosType.Integer, "Hauteur du header, en pixel");
    static public JalrobexMenuStyle header_bgColor = new JalrobexMenuStyle("JalrobexMenu_header_bgColor", InfosType.Color, "Couleur de fond du header, utilisée dans le cas où l'image de header à de la transparence");

    /// <summary>
    /// The partners image must be 500 px wide and either 145 or 530 px high. At 530 px only the top
    /// 100 px show at first, and a click reveals the rest drawn over the start buttons.
    /// </summary>
    static public JalrobexMenuStyle partners = new JalrobexMenuStyle("JalrobexMenu_partners", InfosType.Image, "Image des partenaires doit respectés les règles : 500px de large et soit 145 de hauteur, soit 530px, dans ce cas on affichera les 100px du haut de base, et on devra cliquer pour afficher le reste de l'image qui se superposera sur les boutons de démarrage");
    static public JalrobexMenuStyle partnersColor = new JalrobexMenuStyle("JalrobexMenu_partners-color", InfosType.Color, "Couleur du bouton partenaire");
    static public JalrobexMenuStyle partners_fgColor = new JalrobexMenuStyle("JalrobexMenu_partners_fg-color", InfosType.Color, "Couleur du texte du bouton partenaire");
    static public JalrobexMenuStyle byEvlarel = new JalrobexMenuStyle("JalrobexMenu_byEvlarel", InfosType.Image, "(500x40) Image du bas de l'accueil avec logo Evlarel en général");

    static public JalrobexMenuStyle home = new JalrobexMenuStyle("JalrobexMenu_home-icon", InfosType.Image, "(50x50) Icone Accueil");
    static public JalrobexMenuStyle homeColor = new JalrobexMenuStyle("JalrobexMenu_home-color", InfosType.Color, "Couleur icon accueil");
    static public JalrobexMenuStyle back = new JalrobexMenuStyle("JalrobexMenu_back-icon", InfosType.Image, "(50x50) Icone retour");
    static public JalrobexMenuStyle backColor = new JalrobexMenuStyle("JalrobexMenu_back-color", InfosType.Color, "Couleur Icone retour");
    static public JalrobexMenuStyle navigationButtonBorderColor = new JalrobexMenuStyle("JalrobexMenu_navigationButtonBorderColor", InfosType.Color, "Couleur des bordures des boutons de navigations");

    /// <summary>
    /// Per their descriptions, the selected text colour is the winter one and the unselected one is
    /// summer. The diamond and background colours come in explicit winter/summer pairs.
    /// </summary>
    static public JalrobexMenuStyle toggleTextColor_selected = new JalrobexMenuStyle("JalrobexMenu_toggleText_selected", InfosType.Color, "Couleur text hiver du switch été/hiver");
    static public JalrobexMenuStyle toggleTextColor_unselected = new JalrobexMenuStyle("JalrobexMenu_toggleText_unselected", InfosType.Color, "Couleur text été switch été/hiver");
    static public JalrobexMenuStyle toggleImage_winter = new JalrobexMenuStyle("JalrobexMenu_toggleImage_winter", InfosType.Image, "(65x65) Icone hiver du switch été/hiver");
    static public JalrobexMenuStyle toggleImage_summer = new JalrobexMenuStyle("JalrobexMenu_toggleImage_summer", InfosType.Image, "(65x65) Icone été du switch été/hiver");
    static public JalrobexMenuStyle toggleColor_winter = new JalrobexMenuStyle("JalrobexMenu_toggleColor_winter", InfosType.Color, "Couleur hiver du losange du switch été/hiver");
    static public JalrobexMenuStyle toggleColor_summer = new JalrobexMenuStyle("JalrobexMenu_toggleColor_summer", InfosType.Color, "Couleur été du losange du switch été/hiver");
    static public JalrobexMenuStyle toggleBgColor_winter = new JalrobexMenuStyle("JalrobexMenu_toggleBgColor_winter", InfosType.Color, "Couleur hiver du fond switch été/hiver");
    static public JalrobexMenuStyle toggleBgColor_summer = new JalrobexMenuStyle("JalrobexMenu_toggleBgColor_summer", InfosType.Color, "Couleur été du fond switch été/hiver");

    static public JalrobexMenuStyle LanguageBlocPosition = new JalrobexMenuStyle("JalrobexMenu_LanguageBlocPosition", InfosType.Vector2, "Position du bloc language");

    /// <summary>
    /// These two keys end in an underscore because they are prefixes completed with a language
    /// code. For example, "JalrobexMenu_LanguageName_" plus "fr" gives
    /// "JalrobexMenu_LanguageName_fr".
    /// </summary>
    static public JalrobexMenuStyle LanguageIcon = new JalrobexMenuStyle("JalrobexMenu_LanguageIcon_", InfosType.Vector2, "le nom doit être suffixé, ex : 'JalrobexMenu_LanguageIcon_fr'");
    static public JalrobexMenuStyle LanguageName = new JalrobexMenuStyle("JalrobexMenu_LanguageName_", InfosType.Vector2, "le nom doit être suffixé, ex : 'JalrobexMenu_LanguageIcon_fr'");
}
