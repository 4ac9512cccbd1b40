/*
 * Declares the style entries of the DrarimexFicheRando sheet: colors and images for the sheet
 * itself, its download buttons and its simulation player. Each static instance passes a key, a
 * type (Color or Image) and a French description to DrarimexFicheGotoStyle. The overrides mark
 * them as style for the main menu, under the same class name as DrarimexFicheRandoData. Unlike the
 * data names, every key begins with the DrarimexFicheRando_ prefix.
 */
using System;

public class DrarimexFicheRandoStyle : DrarimexFicheGotoStyle
{
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override String GetRefClassName() { return "DrarimexFicheRando"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    /// <summary>
    /// There is no parent argument here, so every style entry is top-level.
    /// </summary>
    public DrarimexFicheRandoStyle(String name, InfosType type, String desc) : base(name, type, desc) { }

    public static DrarimexFicheRandoStyle mainColor = new DrarimexFicheRandoStyle("DrarimexFicheRando_color", InfosType.Color, "Couleur principale utilisée (bordures des onglets, séparateurs, boutons)");
    public static DrarimexFicheRandoStyle secondColor = new DrarimexFicheRandoStyle("DrarimexFicheRando_secondColor", InfosType.Color, "Couleur du séparateur sous le titre");
    public static DrarimexFicheRandoStyle iconColor = new DrarimexFicheRandoStyle("DrarimexFicheRando_iconColor", InfosType.Color, "Couleur utilisée pour les icônes");

    /// <summary>
    /// The (50x50) at the start of these descriptions gives the expected icon size; the later
    /// images state no size.
    /// </summary>
    public static DrarimexFicheRandoStyle Duration = new DrarimexFicheRandoStyle("DrarimexFicheRando_duration", InfosType.Image, "(50x50) Icone de la durée dans l'onglet 'Description'");
    public static DrarimexFicheRandoStyle Distance = new DrarimexFicheRandoStyle("DrarimexFicheRando_distance", InfosType.Image, "(50x50) Icone de la distance dans l'onglet 'Description'");
    public static DrarimexFicheRandoStyle Denivelation = new DrarimexFicheRandoStyle("DrarimexFicheRando_denivelation", InfosType.Image, "(50x50) Icone du dénivelé dans l'onglet 'Description'");
    /// <summary>
    /// Notation and Notation_off form a pair. Per Notation_off's description, the off image lets
    /// the maximum rating be seen next to the reached one.
    /// </summary>
    public static DrarimexFicheRandoStyle Notation = new DrarimexFicheRandoStyle("DrarimexFicheRando_notation", InfosType.Image, "Image utilisée pour la notation de la difficulté");
    public static DrarimexFicheRandoStyle Notation_off = new DrarimexFicheRandoStyle("DrarimexFicheRando_notation_off", InfosType.Image, "Image utilisée pour la notation de la difficulté (version 'éteinte' permettant de visualiser la notation maximale)");
    /// <summary>
    /// One background image serves both the PDF and GPX buttons; only their icons differ.
    /// </summary>
    public static DrarimexFicheRandoStyle pdfBgButton = new DrarimexFicheRandoStyle("DrarimexFicheRando_pdfBgButton", InfosType.Image, "Image de fond des boutons de téléchargement PDF et GPX");
    public static DrarimexFicheRandoStyle pdfIcon = new DrarimexFicheRandoStyle("DrarimexFicheRando_pdfIcon", InfosType.Image, "Icone du bouton de téléchargement PDF");
    public static DrarimexFicheRandoStyle gpxIcon = new DrarimexFicheRandoStyle("DrarimexFicheRando_gpxIcon", InfosType.Image, "Icone du bouton de téléchargement GPX");

    /// <summary>
    /// simu_color1 is shared by the play and pause buttons, the pointer and the profile separator,
    /// while stop gets simu_color2.
    /// </summary>
    public static DrarimexFicheRandoStyle simu_color1 = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_color1", InfosType.Color, "Couleur des boutons lecture et pause de la simulation, du pointeur et du séparateur du profil");
    public static DrarimexFicheRandoStyle simu_color2 = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_color2", InfosType.Color, "Couleur du bouton stop de la simulation");
    public static DrarimexFicheRandoStyle simu_color3 = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_color3", InfosType.Color, "Couleur de la barre de décoration de la simulation");
    /// <summary>
    /// Play, pause and stop each have their own icon; this decoration image goes with the play
    /// button.
    /// </summary>
    public static DrarimexFicheRandoStyle simu_decoIcon = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_decoIcon", InfosType.Image, "Image de décoration du bouton lecture de la simulation");
    public static DrarimexFicheRandoStyle simu_playIcon = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_playIcon", InfosType.Image, "Icone lecture de la simulation");
    public static DrarimexFicheRandoStyle simu_pauseIcon = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_pauseIcon", InfosType.Image, "Icone pause de la simulation");
    public static DrarimexFicheRandoStyle simu_stopIcon = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_stopIcon", InfosType.Image, "Icone stop de la simulation");
    /// <summary>
    /// Per its description, this image marks the current point on the elevation profile while the
    /// simulation runs.
    /// </summary>
    public static DrarimexFicheRandoStyle simu_graphPointer = new DrarimexFicheRandoStyle("DrarimexFicheRando_simu_graphPointer", InfosType.Image, "Image du pointeur sur le profil altimétrique pendant la simulation");
}
