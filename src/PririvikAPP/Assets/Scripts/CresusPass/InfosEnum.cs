/*
 * Defines style keys as static instances of InfosEnum subclasses for materials, image content and
 * text. Each key's name starts with the prefix its class returns from GetRefClassName, such as
 * "_Text" in "_Text_font-size". Each key also carries an InfosType giving the kind of value it
 * holds, plus a description. All three classes report EnumerationType.Style and MenuType.Other,
 * and all pass null as the base constructor's fourth argument.
 */
using System;

public class MaterialContent_Style : InfosEnum
{
    /// <summary>
    /// The only material key, which holds an image value.
    /// </summary>
    public static MaterialContent_Style image           = new MaterialContent_Style("_Material_img", InfosType.Image, "");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "_Material";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public MaterialContent_Style(string name, InfosType type, string desc)
        : base(name, type, desc, null)
    {
    }
}

public class ImageContent_Style : InfosEnum
{
    /// <summary>
    /// Two color and image pairs: one for the content itself and one, with the bg- prefix, for its
    /// background.
    /// </summary>
    public static ImageContent_Style blendColor         = new ImageContent_Style("_ImageContentStyle_blendColor", InfosType.Color, "");
    public static ImageContent_Style image              = new ImageContent_Style("_ImageContentStyle_image", InfosType.Image, "");
    public static ImageContent_Style bgBlendColor       = new ImageContent_Style("_ImageContentStyle_bg-blendColor", InfosType.Color, "");
    public static ImageContent_Style bgImage            = new ImageContent_Style("_ImageContentStyle_bg-image", InfosType.Image, "");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "_ImageContentStyle";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
    
    public ImageContent_Style(string name, InfosType type, string desc)
        : base(name, type, desc, null)
    {
    }
}

public class Text_Style : InfosEnum
{
    public static Text_Style TextColor                 = new Text_Style("_Text_text-color", InfosType.Color, "Couleur du texte");
    /// <summary>
    /// For string-valued keys, the description lists the accepted words separated by "|", here top,
    /// middle or bottom.
    /// </summary>
    public static Text_Style VerticalAlign             = new Text_Style("_Text_vertical-align", InfosType.String, "top | middle | bottom");
    public static Text_Style HorizontalAlign           = new Text_Style("_Text_horizontal-align", InfosType.String, "left | center | right | justify | flush");
    public static Text_Style Font                      = new Text_Style("_Text_font", InfosType.Font, "Font");
    public static Text_Style FontStyle                 = new Text_Style("_Text_font-style", InfosType.String, "Font-Style : bold | italic | underlined | strikethrough | normal");
    /// <summary>
    /// FontSize holds an Integer value, while Overflow and AutoSize below hold Boolean values.
    /// </summary>
    public static Text_Style FontSize                  = new Text_Style("_Text_font-size", InfosType.Integer, "Taille du texte");
    public static Text_Style Overflow                  = new Text_Style("_Text_overflow", InfosType.Boolean, "Si vrai le texte dépassera de la zone prévue s'il est plus long");
    public static Text_Style AutoSize                  = new Text_Style("_Text_autosize", InfosType.Boolean, "Ajustement automatique de la taille du texte");
    public static Text_Style Case                      = new Text_Style("_Text_case", InfosType.String, "Casse :  lower | upper");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "_Text";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public Text_Style(string name, InfosType type, string desc)
        : base(name, type, desc, null)
    {
    }
}
