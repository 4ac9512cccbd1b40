/*
 * Loads named styles from JSON files into a static registry and applies their values to Unity
 * text, images and generated 3D objects. LoadAllStyles fills the registry on first use, reading
 * the main styles file and then the template's default file. CreateStyle and GetStyle return
 * registered styles or register inline ones. Each Style wraps one JSON node, and its typed getters
 * go through GetInfo, which searches that node, then the style named by chainRef, then the base
 * style. Apply and the ApplyOn methods push the values into components, reaching legacy Text or
 * TextMeshPro through TextInterface.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using System;
using UnityEngine.Video;
using TMPro;
using System.Linq;

public class Style
{
    /// <summary>
    /// Wraps either a legacy Text or a TextMeshProUGUI, whichever the constructor received, and
    /// routes each setter to it; isTextMeshPro is true only when the TextMeshPro constructor was
    /// used.
    /// </summary>
    class TextInterface
    {
        Text txt;
        TextMeshProUGUI txtmp;
        public bool isTextMeshPro { get { return txtmp != null; } }
        public TextInterface(Text txt)
        {
            this.txt = txt;
        }
        public TextInterface(TextMeshProUGUI txt)
        {
            this.txtmp = txt;
        }

        /// <summary>
        /// Sets a property by name through reflection on the wrapped component's runtime type, so
        /// the name must match a public property of that type, such as color or fontSize, and the
        /// value must fit its type.
        /// </summary>
        public void SetValue<T>(string name, T value)
        {
            if (isTextMeshPro)
                txtmp.GetType().GetProperty(name).SetValue(txtmp, value);
            else
                txt.GetType().GetProperty(name).SetValue(txt, value);
        }
        public void SetAlign(string vertical, string horizontal)
        {
            if (isTextMeshPro)
            {
                // Builds a hex code from the vertical digit followed by a two-digit horizontal
                // code and casts it to the TMP alignment enum; middle plus center gives 0x202, and
                // unknown values fall back to top and left, giving 0x101.
                string CODE = "0x";
                switch (vertical)
                {
                    case "top":
                    default:
                        CODE += "1";
                        break;
                    case "middle":
                        CODE += "2";
                        break;
                    case "bottom":
                        CODE += "4";
                        break;
                }
                switch (horizontal)
                {
                    case "left":
                    default:
                        CODE += "01";
                        break;
                    case "center":
                        CODE += "02";
                        break;
                    case "right":
                        CODE += "04";
                        break;
                    case "justify":
                        CODE += "08";
                        break;
                    case "flush":
                        CODE += "10";
                        break;
                }
                txtmp.alignment = (TextAlignmentOptions)System.Convert.ToInt32(CODE, 16);
            }
            else
            {
                // Legacy TextAnchor is row-major: the vertical choice picks the row start (0, 3 or
                // 6) and the horizontal choice adds 0, 1 or 2, so bottom plus right gives 8.
                // Unrecognised values, including justify and flush, add nothing and so act as top
                // or left.
                int alignment = 0;
                switch (vertical)
                {
                    case "top":
                        alignment = 0;
                        break;
                    case "middle":
                        alignment = 3;
                        break;
                    case "bottom":
                        alignment = 6;
                        break;
                }
                switch (horizontal)
                {
                    case "left":
                        alignment = alignment;
                        break;
                    case "center":
                        alignment++;
                        break;
                    case "right":
                        alignment += 2;
                        break;
                }
                txt.alignment = (TextAnchor)alignment;
            }
        }
        /// <summary>
        /// Loads the font by name from a Fonts folder in Resources, as a TMP font asset or a legacy
        /// Font depending on the wrapped component.
        /// </summary>
        public void SetFont(string name)
        {
            if (isTextMeshPro)
                txtmp.font = Resources.Load<TMP_FontAsset>("Fonts/" + name);
            else
                txt.font = Resources.Load<Font>("Fonts/" + name);
        }
        /// <summary>
        /// Only a legacy Text accepts a Font object; for TextMeshPro this call does nothing.
        /// </summary>
        public void SetFont(UnityEngine.Font font)
        {
            if (isTextMeshPro == false)
                txt.font = font;
        }
        public void SetStyle(List<string> styles)
        {
            // A null or empty list leaves the current font style untouched.
            if (styles != null && styles.Count > 0)
            {
                if (isTextMeshPro)
                {
                    // Starts from Normal and ORs in each flag in list order; normal or any unknown
                    // entry clears every flag gathered so far, so [bold, normal] ends Normal while
                    // [normal, bold] ends Bold.
                    txtmp.fontStyle = FontStyles.Normal;
                    foreach (string style in styles)
                    {
                        switch (style)
                        {
                            case "bold":
                                txtmp.fontStyle |= FontStyles.Bold;
                                break;
                            case "italic":
                                txtmp.fontStyle |= FontStyles.Italic;
                                break;
                            case "underlined":
                                txtmp.fontStyle |= FontStyles.Underline;
                                break;
                            case "strikethrough":
                                txtmp.fontStyle |= FontStyles.Strikethrough;
                                break;
                            case "normal":
                            default:
                                txtmp.fontStyle = FontStyles.Normal;
                                break;
                        }
                    }
                }
                else
                {
                    // Adds 1 for bold and 2 for italic to reach the legacy FontStyle values, so
                    // [bold, italic] gives 3, bold and italic together; normal or any other entry,
                    // including underlined and strikethrough, resets the sum to 0.
                    int FStyle = 0;
                    foreach (string style in styles)
                    {
                        switch (style)
                        {
                            case "bold":
                                FStyle += 1;
                                break;
                            case "italic":
                                FStyle += 2;
                                break;
                            case "normal":
                            default:
                                FStyle = 0;
                                break;
                        }
                    }
                    txt.fontStyle = (FontStyle)FStyle;
                }
            }
        }
        /// <summary>
        /// Unrecognised modes leave the current setting in place; a legacy Text only handles
        /// overflow and truncate, and applies them to its vertical overflow.
        /// </summary>
        public void SetOverflow(string overflow)
        {
            if (isTextMeshPro)
            {
                switch (overflow)
                {
                    case "overflow":
                        txtmp.overflowMode = TextOverflowModes.Overflow;
                        break;
                    case "ellipsis":
                        txtmp.overflowMode = TextOverflowModes.Ellipsis;
                        break;
                    case "truncate":
                        txtmp.overflowMode = TextOverflowModes.Truncate;
                        break;
                }
            }
            else
            {
                switch (overflow)
                {
                    case "overflow":
                        txt.verticalOverflow = VerticalWrapMode.Overflow;
                        break;
                    case "truncate":
                        txt.verticalOverflow = VerticalWrapMode.Truncate;
                        break;
                }
            }
        }
        /// <summary>
        /// Expects a [min, max] pair; a null or empty list, or a first entry of 0, leaves auto
        /// sizing as it is.
        /// </summary>
        public void SetAutoSize(List<int> sizes)
        {
            if (sizes != null && sizes.Count > 0 && sizes[0] != 0)
            {
                if (isTextMeshPro)
                {
                    txtmp.fontSizeMin = sizes[0];
                    txtmp.fontSizeMax = sizes[1];
                    txtmp.enableAutoSizing = true;
                }
                else
                {
                    txt.resizeTextMinSize = sizes[0];
                    txt.resizeTextMaxSize = sizes[1];
                    txt.resizeTextForBestFit = true;
                }
            }
        }
        /// <summary>
        /// TextMeshPro gets a case flag added to its font style, so only the display changes; a
        /// legacy Text has its current string rewritten, so text assigned afterwards is not
        /// converted.
        /// </summary>
        public void SetCase(string value)
        {
            if (isTextMeshPro)
            {
                switch (value)
                {
                    case "lower":
                        txtmp.fontStyle |= FontStyles.LowerCase;
                        break;
                    case "upper":
                        txtmp.fontStyle |= FontStyles.UpperCase;
                        break;
                }
            }
            else
            {
                switch (value)
                {
                    case "lower":
                        txt.text = txt.text.ToLower();
                        break;
                    case "upper":
                        txt.text = txt.text.ToUpper();
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Every style by name, shared by all instances; null until LoadAllStyles fills it, and null
    /// again after Reset.
    /// </summary>
    private static Dictionary<string, Style> mAllStyleByRef;

    const string cRefTag = "ref";
    const string cFilePath = "config/styles.json";
    const string cDefaultName = "default";
    /// <summary>
    /// JSON key naming another style that this one searches for values it lacks.
    /// </summary>
    const string cChainName = "chainRef";

    /// <summary>
    /// JSON object holding this style's own properties.
    /// </summary>
    SimpleJSON.JSONNode mInfos;

    /// <summary>
    /// Style searched last by GetInfo and GetRaw; it stays default unless CreateStyle finds a ref
    /// on an inline style.
    /// </summary>
    private string mBaseStyleRef = cDefaultName;
    //--------------------------------------------	

    private Style()
    {
    }

    /// <summary>
    /// True when the key is in this node or, through chainRef, in the chained style, which GetStyle
    /// turns into the default style when the name is unknown; unlike GetInfo, the base style is not
    /// searched.
    /// </summary>
    public bool InfoExist(string pJson)
    {
        if (mInfos[pJson] != null)
            return true;
        if (mInfos[cChainName] != null)
            return GetStyle(mInfos[cChainName]).InfoExist(pJson);
        return false;
    }

    /// <summary>
    /// The enum entry's Value is the JSON key.
    /// </summary>
    public bool InfoExist(InfosEnum info)
    {
        return InfoExist(info.Value);
    }

    /// <summary>
    /// The key must be present and its resolved string value non-empty.
    /// </summary>
    public bool InfoExistAndNotNullOrEmpty(InfosEnum info)
    {
        return InfoExist(info.Value) && !string.IsNullOrEmpty(GetString(info));
    }

    /// <summary>
    /// Collects the value of each top-level entry and of each entry one level below it; deeper
    /// nesting is not visited.
    /// </summary>
    public List<string> GetAllValues()
    {
        List<string> txts = new List<string>();
        for (int i = 0; i < mInfos.Count; i++)
        {
            txts.Add(mInfos[i].Value);
            if (mInfos[i].Count > 0)
            {
                for (int j = 0; j < mInfos[i].Count; j++)
                {
                    txts.Add(mInfos[i][j].Value);
                }
            }
        }
        return txts;
    }

    /// <summary>
    /// Runs the extractor on the first node that holds the key: this style's own, then the chainRef
    /// style if registered (searched recursively), then the base style, searched with recursive
    /// false so only its own node counts. Finding it nowhere yields default(T), such as 0 for an
    /// int or null for a reference. The extractor indexes the node it receives, so it must read the
    /// same key.
    /// </summary>
    private T GetInfo<T>(Func<SimpleJSON.JSONNode, T> l, InfosEnum name, bool recursive = true)
    {

        if (mInfos[name.Value] != null)
        {
            return l.Invoke(mInfos);
        }
        else if (mAllStyleByRef.ContainsKey(mInfos[cChainName].Value) && recursive)
        {
            return mAllStyleByRef[mInfos[cChainName].Value].GetInfo<T>(l, name, true);
        }
        else if (mAllStyleByRef.ContainsKey(mBaseStyleRef) && recursive)
        {
            return mAllStyleByRef[mBaseStyleRef].GetInfo<T>(l, name, false);
        }
        return default(T);
    }

    /// <summary>
    /// Same search order as GetInfo but with no extractor; it searches the chain and base styles in
    /// full and returns an empty string when the key is found nowhere.
    /// </summary>
    public string GetRaw(string pValue)
    {
        if (mInfos[pValue] != null)
        {
            return mInfos[pValue];
        }
        if (mAllStyleByRef.ContainsKey(mInfos[cChainName].Value))
            return mAllStyleByRef[mInfos[cChainName].Value].GetRaw(pValue);
        else if (mAllStyleByRef.ContainsKey(mBaseStyleRef))
            return mAllStyleByRef[mBaseStyleRef].GetRaw(pValue);
        return "";
    }

    public Color GetColor(InfosEnum pInfo)
    {
        return GetInfo(node =>
            Utils.Str2Color(node[pInfo.Value])
            , pInfo);
    }
    public Sprite GetSprite(InfosEnum pInfo)
    {
        return GetInfo(node =>
            MediaManager.GetInstance().GetSprite(node[pInfo.Value])
            , pInfo);
    }
    /// <summary>
    /// Uses SimpleJSON's implicit conversion from the node; a key missing everywhere gives 0.
    /// </summary>
    public int GetInteger(InfosEnum pInfo)
    {
        return GetInfo(node =>
            node[pInfo.Value], pInfo);
    }
    public float GetFloat(InfosEnum pInfo)
    {
        return GetInfo(node =>
            node[pInfo.Value], pInfo);
    }
    public Vector2 GetVec2(InfosEnum pInfo)
    {
        return GetInfo(node =>
            Utils.Str2Vec2(node[pInfo.Value]), pInfo);
    }
    public Vector3 GetVec3(InfosEnum pInfo)
    {
        return GetInfo(node =>
            Utils.Str2Vec3(node[pInfo.Value]), pInfo);
    }
    public Vector4 GetVec4(InfosEnum pInfo)
    {
        return GetInfo(node =>
            Utils.Str2Vec4(node[pInfo.Value]), pInfo);
    }
    public Texture2D GetTexture2D(InfosEnum pInfo, FilterMode filter = FilterMode.Trilinear, TextureWrapMode wrap = TextureWrapMode.Clamp)
    {
        return GetInfo(node =>
            MediaManager.GetInstance().GetTexture(node[pInfo.Value], filter, wrap), pInfo);
    }
    public Texture2D GetTexture2D_Thumbnail(InfosEnum pInfo, FilterMode filter = FilterMode.Trilinear, TextureWrapMode wrap = TextureWrapMode.Clamp)
    {
        return GetInfo(node =>
            MediaManager.GetInstance().GetTexture(node[pInfo.Value], filter, wrap, true), pInfo);
    }
    public string GetString(InfosEnum pInfo)
    {
        return GetInfo(node =>
            node[pInfo.Value], pInfo);
    }
    public SimpleJSON.JSONNode GetValue(InfosEnum pInfo)
    {
        return GetInfo(node =>
            node[pInfo.Value], pInfo);
    }
    /// <summary>
    /// The stored value is itself a style name; GetStyle resolves it, falling back to the default
    /// style, and each call builds a fresh object from that style.
    /// </summary>
    public GameObject Get3DObject(InfosEnum pInfo)
    {
        return GetInfo(node =>
            Get3DObjectFromCompleteStyle(GetStyle(node[pInfo.Value])), pInfo);
    }
    Mesh GetMesh(InfosEnum pInfo)
    {
        return GetInfo(node =>
            MediaManager.GetInstance().GetMesh(node[pInfo.Value]), pInfo);
    }
    public Font GetFont(InfosEnum pInfo)
    {
        return GetInfo(node =>
            MediaManager.GetInstance().GetFont(node[pInfo.Value]), pInfo);
    }

    /// <summary>
    /// Builds from a mesh file when objFile is set and non-empty, otherwise from an asset bundle.
    /// resizeWithDistance accepts true in any letter case and adds a component that keeps the
    /// style's scale as its base.
    /// </summary>
    public static GameObject Get3DObjectFromCompleteStyle(Style pStyle)
    {
        GameObject lGO = null;
        if (pStyle.InfoExistAndNotNullOrEmpty(Object3DStyle.objFile))
            lGO = Object3DFromObj(pStyle);
        else
            lGO = Object3DFromAssetBundle(pStyle);

        if (pStyle.InfoExistAndNotNullOrEmpty(Object3DStyle.resizeWithDistance) &&
            pStyle.GetString(Object3DStyle.resizeWithDistance).ToLower() == "true")
        {
            ResizeObjectWithDistance lResizeComponent = lGO.AddComponent<ResizeObjectWithDistance>();
            lResizeComponent.baseScale = pStyle.GetVec3(Object3DStyle.scale);
            lResizeComponent.lookAtCam = false;
        }

        return lGO;
    }

    /// <summary>
    /// Reads the list from this style's own node only, with no chain or base fallback, and skips
    /// entries whose sprite fails to load, so the array can be shorter than the list.
    /// </summary>
    public Sprite[] GetSpriteArray(DynamicScreenModuleStyle icons)
    {
        List<Sprite> icos = new List<Sprite>();
        for (int i = 0; i < mInfos[icons.Value].Count; i++)
        {
            Sprite ico = MediaManager.GetInstance().GetSprite(mInfos[icons.Value][i]);
            if (ico != null)
                icos.Add(ico);
        }
        return icos.ToArray();
    }

    /// <summary>
    /// Creates a new object with the mesh, an unlit textured material and optional scale and
    /// rotation, named after the mesh file without its extension.
    /// </summary>
    static GameObject Object3DFromObj(Style pStyle)
    {
        GameObject obj = new GameObject();
        obj.AddComponent<MeshFilter>().mesh = pStyle.GetMesh(Object3DStyle.objFile);

        MeshRenderer mrd = obj.AddComponent<MeshRenderer>();
        Material mat = new Material(Shader.Find("Unlit/Texture"));
        mat.mainTexture = pStyle.GetTexture2D(Object3DStyle.texture);
        mrd.material = mat;

        if (pStyle.InfoExistAndNotNullOrEmpty(Object3DStyle.scale))
            obj.transform.localScale = pStyle.GetVec3(Object3DStyle.scale);
        if (pStyle.InfoExistAndNotNullOrEmpty(Object3DStyle.rotation))
            obj.transform.eulerAngles = pStyle.GetVec3(Object3DStyle.rotation);
        obj.name = Path.GetFileNameWithoutExtension(pStyle.GetString(Object3DStyle.objFile));

        return obj;
    }

    static GameObject Object3DFromAssetBundle(Style pStyle)
    {
        return MediaManager.GetInstance().GetGameObjectFromAssetBundle(pStyle.GetString(Object3DStyle.abName), pStyle.GetString(Object3DStyle.ab_ObjName));
    }

    /// <summary>
    /// Returns null, not an empty list, when the key resolves nowhere; SetStyle accepts null and
    /// does nothing with it.
    /// </summary>
    public List<string> GetStringArray(InfosEnum pInfo)
    {
        List<string> Strings = null;
        SimpleJSON.JSONNode StringsNode = GetValue(pInfo);
        if (StringsNode != null)
        {
            SimpleJSON.JSONNode.ValueEnumerator ValuesEnumerator = StringsNode.Values;
            Strings = new List<string>();
            while (ValuesEnumerator.MoveNext())
            {
                Strings.Add(ValuesEnumerator.Current.Value);
            }
        }
        return Strings;
    }
    /// <summary>
    /// Same as GetStringArray but reads each entry as an int; a null result makes SetAutoSize do
    /// nothing.
    /// </summary>
    public List<int> GetIntArray(InfosEnum pInfo)
    {
        List<int> Ints = null;
        SimpleJSON.JSONNode StringsNode = GetValue(pInfo);
        if (StringsNode != null)
        {
            SimpleJSON.JSONNode.ValueEnumerator ValuesEnumerator = StringsNode.Values;
            Ints = new List<int>();
            while (ValuesEnumerator.MoveNext())
            {
                Ints.Add(ValuesEnumerator.Current.AsInt);
            }
        }
        return Ints;
    }

    public void Apply(GameObject daddy, bool applyDefault = false)
    {
        TextInterface txt = null;
        // Searches daddy and its descendants for a legacy Text first, so when both kinds exist
        // only the legacy one gets styled.
        if (daddy.GetComponentInChildren<Text>() != null)
            txt = new TextInterface(daddy.GetComponentInChildren<Text>());
        else if (daddy.GetComponentInChildren<TextMeshProUGUI>() != null)
            txt = new TextInterface(daddy.GetComponentInChildren<TextMeshProUGUI>());

        RawImage mediaImage = null;
        // The first direct child with a RawImage becomes the media image and daddy's own RawImage
        // becomes the background; with no such child, daddy's own RawImage is the media image and
        // there is no background.
        for (int i = 0; i < daddy.transform.childCount && mediaImage == null; i++)
        {
            mediaImage = daddy.transform.GetChild(i).GetComponent<RawImage>();
        }

        RawImage bgRawImg = null;
        if (mediaImage == null)
        {
            mediaImage = daddy.GetComponent<RawImage>();
        }
        else
        {
            bgRawImg = daddy.GetComponent<RawImage>();
        }


        if (txt != null)
            ApplyOnTextInternal(txt, applyDefault);
        if (mediaImage != null)
            ApplyOnImg(mediaImage, bgRawImg, applyDefault);
    }
    public void ApplyOnText(Text txt, bool applyDefault = false)
    {
        ApplyOnTextInternal(new TextInterface(txt), applyDefault);
    }
    /// <summary>
    /// The default for applyDefault is true here, but false in the legacy Text overload.
    /// </summary>
    public void ApplyOnText(TextMeshProUGUI txt, bool applyDefault = true)
    {
        ApplyOnTextInternal(new TextInterface(txt), applyDefault);
    }
    /// <summary>
    /// With applyDefault every property is written from its resolved value or the type's default,
    /// so a font size found nowhere gives 0; without it, only properties present in this style or
    /// its chain are written, so keys only in the base style are skipped. Font style and auto size
    /// need only the key to exist, so an empty list still reaches its setter, which then ignores
    /// it.
    /// </summary>
    void ApplyOnTextInternal(TextInterface txt, bool applyDefault = false)
    {
        if (txt == null)
        {
            Debug.LogWarning("Text reference is null");
            return;
        }

        if (applyDefault || InfoExistAndNotNullOrEmpty(Text_Style.TextColor))
        {
            txt.SetValue("color", GetColor(Text_Style.TextColor));
        }

        if (applyDefault || InfoExistAndNotNullOrEmpty(Text_Style.VerticalAlign) || InfoExistAndNotNullOrEmpty(Text_Style.HorizontalAlign))
        {
            txt.SetAlign(GetString(Text_Style.VerticalAlign), GetString(Text_Style.HorizontalAlign));
        }

        if (applyDefault || InfoExistAndNotNullOrEmpty(Text_Style.Font))
        {
            // A font from MediaManager is used first; when that is null the name is loaded from
            // Resources, which is the only route that reaches TextMeshPro.
            Font cFont = GetFont(Text_Style.Font);
            if (cFont != null)
                txt.SetFont(cFont);
            else
                txt.SetFont(GetString(Text_Style.Font));
        }

        if (applyDefault || InfoExist(Text_Style.FontStyle))
        {
            txt.SetStyle(GetStringArray(Text_Style.FontStyle));
        }

        if (applyDefault || InfoExistAndNotNullOrEmpty(Text_Style.FontSize))
        {
            txt.SetValue("fontSize", GetInteger(Text_Style.FontSize));
        }

        if (applyDefault || InfoExistAndNotNullOrEmpty(Text_Style.Overflow))
        {
            txt.SetOverflow(GetString(Text_Style.Overflow));
        }

        if (applyDefault || InfoExist(Text_Style.AutoSize))
        {
            txt.SetAutoSize(GetIntArray(Text_Style.AutoSize));
        }

        if (applyDefault || InfoExistAndNotNullOrEmpty(Text_Style.Case))
        {
            txt.SetCase(GetString(Text_Style.Case));
        }
    }
    public void ApplyOnImg(Image img, Image bgimg = null, bool applyDefault = true)
    {
        ApplyOnImgInternal(img, bgimg, applyDefault);
    }
    public void ApplyOnImg(RawImage img, RawImage bgimg = null, bool applyDefault = true)
    {
        ApplyOnImgInternal(img, bgimg, applyDefault);
    }
    void ApplyOnImgInternal(MaskableGraphic _img, MaskableGraphic _bgimg, bool applyDefault)
    {
        // A fully transparent colour on an object with a Mask hides the mask graphic instead and
        // leaves the colour unchanged.
        void ApplyColor(MaskableGraphic img, InfosEnum tag)
        {
            if (applyDefault || InfoExist(tag))
            {
                if (GetColor(tag).a == 0 && img.GetComponent<Mask>() != null)
                {
                    //hide img
                    img.GetComponent<Mask>().showMaskGraphic = false;
                    return;
                }
                else
                    img.color = GetColor(tag);
            }
        }

        // Compares the exact runtime type, so subclasses of Image or RawImage are skipped; a null
        // sprite or texture leaves the current one in place.
        void ApplyImage(MaskableGraphic img, InfosEnum tag)
        {
            if (applyDefault || InfoExist(tag))
            {
                if (img.GetType() == typeof(Image))
                {
                    Sprite cSprite = GetSprite(tag);
                    if (cSprite != null)
                        (img as Image).sprite = cSprite;
                }
                else if (img.GetType() == typeof(RawImage))
                {
                    Texture2D cTex = GetTexture2D(tag);
                    if (cTex != null)
                        (img as RawImage).texture = cTex;
                }
            }
        }

        // The foreground uses blendColor and image, the background bgBlendColor and bgImage.
        if (_img != null)
        {
            ApplyColor(_img, ImageContent_Style.blendColor);
            ApplyImage(_img, ImageContent_Style.image);
        }

        if (_bgimg != null)
        {
            ApplyColor(_bgimg, ImageContent_Style.bgBlendColor);
            ApplyImage(_bgimg, ImageContent_Style.bgImage);
        }
    }

    /// <summary> Return a new list of all loaded styles</summary>
    public static List<Style> GetAllStyles()
    {
        // A style registered under several names appears once per name, so the list can hold the
        // same instance more than once.
        LoadAllStyles();
        return new List<Style>(mAllStyleByRef.Values);
    }

    /// <summary>
    /// A node holding only a ref, or a bare string, returns a registered style, found by that name
    /// or else the default, and registers nothing. Any other node becomes a new inline style,
    /// registered under the node id, an underscore and typeStyle, such as 42_title.
    /// </summary>
    public static Style CreateStyle(SimpleJSON.JSONNode pStyleNode, DataNode pNode, string typeStyle = "")
    {
        LoadAllStyles();
        Style lStyle = new Style();

        // Count 0 means a plain value such as "title", so its string value is taken as the name.
        if ((pStyleNode.Count == 1 && pStyleNode[cRefTag] != null) || pStyleNode.Count == 0)
        {
            string lRef = pStyleNode[cRefTag];
            if (pStyleNode.Count == 0)
                lRef = pStyleNode.Value;
            if (mAllStyleByRef.ContainsKey(lRef)) //use a ref
            {
                return mAllStyleByRef[lRef];
            }
            else if (mAllStyleByRef.ContainsKey(pStyleNode.Value)) //use a style by name
            {
                return mAllStyleByRef[pStyleNode.Value];
            }
            else //use the default style
            {
                return mAllStyleByRef[cDefaultName];
            }
        }
        else if (mAllStyleByRef.ContainsKey(pStyleNode.Value))
        {
            return mAllStyleByRef[pStyleNode.Value];
        }

        // Values missing from the inline style are looked up in the referenced style; without a
        // ref they come from default.
        if (pStyleNode[cRefTag] != null)
        {
            lStyle.mBaseStyleRef = pStyleNode[cRefTag];
        }

        lStyle.mInfos = pStyleNode;

        string lname = pNode.Id + "_" + typeStyle;

        // On a name clash the warning is logged and the new style is still returned, while the
        // registry keeps the earlier one.
        if (!mAllStyleByRef.ContainsKey(lname))
        {
            mAllStyleByRef.Add(lname, lStyle);
        }
        else
        {
            Debug.LogWarning(lname + " has already a style ! ");
        }
        return lStyle;
    }

    /// <summary>
    /// Unknown ids get the default style, so the registry must hold a style named default or this
    /// lookup throws.
    /// </summary>
    public static Style GetStyle(string pId)
    {
        LoadAllStyles();
        if (mAllStyleByRef.ContainsKey(pId))
            return mAllStyleByRef[pId];
        else
            return mAllStyleByRef[cDefaultName];
    }

    public string Name
    {
        get
        {
            // When ref is an array of names, the first one is reported.
            if (mInfos[cRefTag].Count > 1)
                return mInfos[cRefTag][0];
            return mInfos[cRefTag];
        }
    }
    /// <summary>
    /// Path of the main styles file; empty means config/styles.json under StreamingAssets. Reset
    /// sets it.
    /// </summary>
    public static string styleFilepath;

    static void LoadAllStyles()
    {
        // Runs only while the registry is null, so the files are read once until Reset.
        if (mAllStyleByRef == null)
        {
            mAllStyleByRef = new Dictionary<string, Style>();
            string filepath = "";
            SimpleJSON.JSONNode lConfigNode;
            // A missing or malformed main file is logged, and loading goes on with whatever styles
            // were added before the failure.
            try
            {
                filepath = styleFilepath;
                if (String.IsNullOrEmpty(filepath))
                    filepath = Path.Combine(Application.streamingAssetsPath, cFilePath);

                lConfigNode = (SimpleJSON.JSON.Parse(File.ReadAllText(filepath)));
                for (int i = 0; i < lConfigNode.Count; i++)
                {
                    LoadStyle(lConfigNode[i]);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("The style.json file is empty or a ref key is undefined : " + e.Message + "(file :" + filepath + ")");
            }
            // The template and theme default file is read outside the try, so its errors
            // propagate. It loads second, so a name it shares with the main file is logged as a
            // duplicate and the main file's style is kept.
            string lTemplateName = $"styles/{ConfigurationManager.GetTemplate()}Default_{ConfigurationManager.GetTheme()}.json";
            filepath = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, lTemplateName));
            lConfigNode = SimpleJSON.JSON.Parse(filepath);
            for (int i = 0; i < lConfigNode.Count; i++)
            {
                LoadStyle(lConfigNode[i], true);
            }
        }
    }
    /// <summary>
    /// Sets the main file path and clears the registry; the next style access reloads both files.
    /// </summary>
    public static void Reset(string name = "")
    {
        styleFilepath = name;
        mAllStyleByRef = null;
    }

    /// <summary>
    /// A ref array registers the same instance under each name, so a change made through one name
    /// shows through all of them; duplicate names are logged and the first registration is kept.
    /// </summary>
    static void LoadStyle(SimpleJSON.JSONNode pNode, bool defaultStyleFile = false)
    {
        Style lStyle = new Style();
        lStyle.mInfos = (pNode);
        if (pNode[cRefTag] != null && pNode[cRefTag].Count > 1) //reference multiple 
        {
            for (int i = 0; i < pNode[cRefTag].Count; i++)
            {
                if (!mAllStyleByRef.ContainsKey(pNode[cRefTag][i]))
                    mAllStyleByRef.Add(pNode[cRefTag][i], lStyle);
                else
                    Debug.LogError("Style define twice or more : " + (string)pNode[cRefTag][i]);
            }
        }
        else
        {
            if (!mAllStyleByRef.ContainsKey(pNode[cRefTag]))
                mAllStyleByRef.Add(pNode[cRefTag], lStyle);
            else
                Debug.LogError("Style define twice or more : " + (string)pNode[cRefTag] + " / " + pNode.Value);
        }
    }
}
