/*
 * Defines the data keys of a service card and the MonoBehaviour that fills a prebuilt card
 * hierarchy from a DataNode's content JSON. Init parks the card 500 units off to the left, reads
 * its colours and starts Initialazing, a coroutine that fills the title, media, description,
 * contact details, QR codes, text and grid blocs, labels, a geo QR code and travel times. It
 * yields one frame between groups of steps. Each step hides its own child object when the matching
 * JSON value is missing or empty. OnOpen slides the card in and sets the map object to mode 1;
 * OnClose slides it out, sets mode 0 and destroys the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data keys of the service card; FicheServiceBase reads each field from ContentNode using the
/// key's Value, and the opening, prices and other_infos fields are also read with literal strings
/// equal to these names.
/// </summary>
public class FicheServiceBaseData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }
    public override string GetRefClassName()
    {
        return "FicheServiceBase";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// The optional parent links a sub-key to an array key; the three Medias_ keys describe fields
    /// inside each element of the medias array.
    /// </summary>
    public FicheServiceBaseData(string name, InfosType type, string desc, InfosEnum pParent = null) : base(name, type, desc, pParent) { }

    public static FicheServiceBaseData DescriptionCard = new FicheServiceBaseData("description", InfosType.String, "Description du parcours");
    public static FicheServiceBaseData Images = new FicheServiceBaseData("images", InfosType.ImageArray, "Urls des images");
    public static FicheServiceBaseData Labels = new FicheServiceBaseData("labels", InfosType.StringArray, "Liste des labels, chaque item de la liste est lié à un style qui permet d'afficher un texte et une icône");
    public static FicheServiceBaseData TypeCard = new FicheServiceBaseData("type", InfosType.String, "Type de service, affiché sous le nom et à gauche de la notation");
    public static FicheServiceBaseData notation = new FicheServiceBaseData("notation", InfosType.Integer, "Notation du service (les étoiles pour un hôtel par exemple)");
    public static FicheServiceBaseData opening = new FicheServiceBaseData("opening", InfosType.String, "Ouverture du service");
    public static FicheServiceBaseData prices = new FicheServiceBaseData("prices", InfosType.String, "Prix du service");
    public static FicheServiceBaseData address = new FicheServiceBaseData("address", InfosType.String, "Adresse du service");
    public static FicheServiceBaseData mails = new FicheServiceBaseData("mails", InfosType.String, "Mails de contact");
    public static FicheServiceBaseData web = new FicheServiceBaseData("web", InfosType.String, "Site web lié au service");
    public static FicheServiceBaseData phone = new FicheServiceBaseData("phone", InfosType.String, "Numéro(s) de téléphone lié au service");
    public static FicheServiceBaseData languages = new FicheServiceBaseData("languages", InfosType.StringArray, "Langues parlées");
    public static FicheServiceBaseData payment = new FicheServiceBaseData("payment", InfosType.StringArray, "Moyens de paiement");
    public static FicheServiceBaseData equipment = new FicheServiceBaseData("equipment", InfosType.StringArray, "Equipements");
    public static FicheServiceBaseData service = new FicheServiceBaseData("service", InfosType.StringArray, "Services");
    public static FicheServiceBaseData other_infos = new FicheServiceBaseData("other_infos", InfosType.String, "Autres infos, bloc fourre-tout");
    public static FicheServiceBaseData qrcode = new FicheServiceBaseData("qrcode", InfosType.String, "Chaine de caractères qui sera mise dans un QRcode");
    public static FicheServiceBaseData Medias = new FicheServiceBaseData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affiché pour le moment");
    /// <summary>
    /// SetPhotoAndVideo reads this url field from each medias element and lets MediaManager decide
    /// whether it is a video or an image.
    /// </summary>
    public static FicheServiceBaseData Medias_URL = new FicheServiceBaseData("url", InfosType.String, "url du media, doit se terminé par l'extension du fichier", Medias);
    public static FicheServiceBaseData Medias_Type = new FicheServiceBaseData("type", InfosType.String, "type de media, pas utilisé côté application pour le moment", Medias);
    public static FicheServiceBaseData Medias_Credits = new FicheServiceBaseData("credits", InfosType.String, "Credits liés au média. Pas encore affichés dans l'application.", Medias);
}

public class FicheServiceBase : MonoBehaviour, IMenu<FicheServiceBaseStyle, FicheServiceBaseStyle>
{
    /// <summary>
    /// Holds the style passed to Init; later steps read sprites and colours from it, so Init sets
    /// it before starting Initialazing.
    /// </summary>
    private Style currentStyle;

    public DataNode CurrentData { get; set; }
    private float alpha = 1;
    /// <summary>
    /// Used as the colour of the title and type lines; Init replaces it with the style's
    /// FicheTextColor.
    /// </summary>
    private Color TextColor = new Color(0, 0, 0);
    /// <summary>
    /// Passed to the infos bloc as its text colour; Init reads it from the node's behaviour main
    /// style, not from pStyle.
    /// </summary>
    private Color TextBlocColor = Color.white;

    public RectTransform RectTr { get; set; }
    public bool IsPopup { get { return false; } }
    public bool IsSelected { get; set; }

    public void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        // Calling Init again with the node already shown returns without filling the card a second
        // time.
        if (pData == CurrentData)
            return;
        currentStyle = pStyle;
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        // Both offsets start at -500 on x, the same point OnOpen slides from, so the card stays
        // off to the side until the open animation runs.
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);
        RectTr.localScale = Vector3.one;

        Color bg_color = pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor);
        TextColor = pStyle.GetColor(FicheBaseStyle.FicheTextColor);
        TextBlocColor = pData.Behaviour.MainStyle.GetColor(FicheBaseStyle.FicheTextBlocColor);

        // GetComponentInChildren also searches this object itself, so the first Image found here
        // or below gets the background colour.
        GetComponentInChildren<Image>().color = bg_color;
        alpha = bg_color.a;
        // Content is filled by a coroutine, so Init returns before the card is complete.
        StartCoroutine(Initialazing());
    }

    /// <summary>
    /// Fills the card in batches with a one-frame yield between them. SetPhotoAndVideo runs as its
    /// own coroutine and is not awaited, so media keep loading while the later steps run.
    /// </summary>
    private IEnumerator Initialazing()
    {
        SetTitleAndNotation();
        yield return null;
        StartCoroutine(SetPhotoAndVideo());
        yield return null;
        SetDescription();
        SetInfos();
        SetQRCompanion();
        SetQRCode();
        yield return null;
        // Read again from the same style, so it matches TextColor as set in Init.
        Color text_color = currentStyle.GetColor(FicheBaseStyle.FicheTextColor);
        // Each call pairs a JSON field, the path of a child bloc and a localized title; the bloc
        // is hidden when the field is missing or empty.
        SetTitleAndTextBloc("opening", "Ouverture_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Opening"), text_color);
        SetTitleAndTextBloc("prices", "Tarif_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Prices"), text_color);
        SetTitleAndTextBloc("other_infos", "InfoSup_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Other"), text_color);
        yield return null;
        // Same pattern for array fields, shown as a grid of strings under a title.
        SetTitleAndGridTextBloc("equipment", "Equipment_TitleAndGridTextBloc", LanguageManager.GetValue("FicheService_Equipment"));
        SetTitleAndGridTextBloc("service", "Service_TitleAndGridTextBloc", LanguageManager.GetValue("FicheService_Service"));
        SetLabels();
        SetToGo();
        SetTimeToGo();
    }

    /// <summary>
    /// Shows a QR code with a geo: URI only when a JourneyModule is registered and the node's map
    /// object is a Point; otherwise GoTo is hidden.
    /// </summary>
    private void SetToGo()
    {
        Transform goTo = transform.Find("GoTo");
        JourneyModule journeyModule;
        if (BaseApplication.GetModule(out journeyModule) && CurrentData.MapObject != null && CurrentData.MapObject is Point)
        {
            goTo.gameObject.SetActive(true);
            // Point coordinates are stored in Lambert 93 and are converted to WGS84 latitude and
            // longitude for the URI.
            GPSCoords coords = Conversion.Lambert93ToWGS84((CurrentData.MapObject as Point).GPSCoord);
            // ToString follows the current culture, so commas are replaced by dots in each number
            // before they are joined with a comma; for example 45,76 and 4,83 give geo:45.76,4.83.
            string value = "geo:" + coords.latitude.ToString().Replace(",", ".") + "," + coords.longitude.ToString().Replace(",", ".");
            goTo.Find("Wrapper/QRCode").GetComponent<Image>().sprite = Utils.StringToQRCode(value, Color.white, new Color(0.2f, 0.2f, 0.2f));
        }
        else
        {
            goTo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Without an IsochroneModule the TimeToGo block is hidden. With one, it gets three lines for
    /// walking, cycling and driving, each being the module's string for this node and profile
    /// followed by a French suffix.
    /// </summary>
    private void SetTimeToGo()
    {
        IsochroneModule isoM;
        if (BaseApplication.GetModule(out isoM))
        {

            string timeToGoText = isoM.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.FootWalking, false);
            timeToGoText += " à pied";
            timeToGoText += "\n";
            timeToGoText += isoM.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.CyclingRegular, false);
            timeToGoText += " en vélo";
            timeToGoText += "\n";
            timeToGoText += isoM.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.DrivingCar, false);
            timeToGoText += " en voiture";
            transform.Find("TimeToGo/Text").GetComponent<Text>().text = timeToGoText;
            transform.Find("TimeToGo").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("TimeToGo").gameObject.SetActive(false);
        }
    }

    private void SetQRCompanion()
    {
        // The Companion module is treated as off when no activation value is configured.
        if (ConfigurationManager.GetModuleActivation("Companion", false))
        {
            // A node whose JSON has an origin and whose qrcode function flag is true encodes
            // origin.id. This branch takes priority even when a content id also exists.
            if (CurrentData.JSONNode["origin"] != null && CurrentData.FunctionNode["qrcode"] != null && CurrentData.FunctionNode["qrcode"].AsBool)
            {
                Transform tr = transform.Find("QRCodeCompanion");
                tr.Find("BackQR").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_back);
                tr.Find("Arrow").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_arrow);
                tr.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode((string)CurrentData.JSONNode["origin"]["id"], Color.white, Color.black);
            }
            else if (CurrentData.ContentNode["id"] != null && !String.IsNullOrEmpty((string)CurrentData.ContentNode["id"]))
            {
                Transform tr = transform.Find("QRCodeCompanion");
                tr.Find("BackQR").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_back);
                tr.Find("Arrow").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_arrow);
                tr.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode((string)CurrentData.ContentNode["id"], Color.white, Color.black);
            }
            else
            {
                transform.Find("QRCodeCompanion").gameObject.SetActive(false);
            }
        }
        else
        {
            transform.Find("QRCodeCompanion").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Encodes the qrcode content string. The QR's pixel size is the current height of the QR
    /// RectTransform, truncated to an int; when the string is empty or missing the block is hidden.
    /// </summary>
    private void SetQRCode()
    {
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[FicheServiceBaseData.qrcode.Value]))
        {
            Transform tr = transform.Find("QRCode");
            tr.Find("QR").GetComponent<Image>().sprite = Utils.StringToQRCode(CurrentData.ContentNode[FicheServiceBaseData.qrcode.Value], Color.white, Color.black, (int)tr.Find("QR").GetComponent<RectTransform>().rect.size.y);
        }
        else
            transform.Find("QRCode").gameObject.SetActive(false);
    }

    /// <summary>
    /// Each labels entry names a Style whose text and icon become one grid item. Entries whose
    /// style is not found are skipped, and entries with the same text keep only the last icon
    /// because the dictionary is keyed by text.
    /// </summary>
    private void SetLabels()
    {
        ImageAndTextGridBloc labels = transform.GetComponentInChildren<ImageAndTextGridBloc>();
        Dictionary<string, Sprite> dictUI = new Dictionary<string, Sprite>();
        var jsonLabels = CurrentData.ContentNode["labels"];
        if (jsonLabels != null)
        {
            for (int i = 0; i < jsonLabels.Count; i++)
            {
                Style style = Style.GetStyle(jsonLabels[i]);
                if (style != null)
                {
                    string valText = style.GetString(LabelStyle.Text);
                    dictUI[valText] = style.GetSprite(LabelStyle.Icon);
                }
            }
        }
        // With no resolved label, the first ImageAndTextGridBloc in the children is hidden.
        if (dictUI.Count > 0)
            labels.SetInfos(dictUI, Color.white, currentStyle.GetColor(FicheBaseStyle.FicheTextColor));
        else
            labels.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the name and type lines and rebuilds the rating as one notation_icon image per point.
    /// </summary>
    private void SetTitleAndNotation()
    {
        Text title = transform.Find("TitleLine/nameLine/nom").GetComponent<Text>();
        Text type = transform.Find("TitleLine/typeLine/type").GetComponent<Text>();
        title.text = CurrentData.Name;
        // Any exception while reading the type leaves it empty, and an empty type hides its line.
        try
        {
            type.text = CurrentData.ContentNode[FicheServiceBaseData.TypeCard.Value].Value;
        }
        catch
        {
            type.text = "";
        }
        type.gameObject.SetActive(!String.IsNullOrEmpty(type.text));
        Transform notation = transform.Find("TitleLine/typeLine/notation");
        // Removes icons already under the notation object before new ones are added; the loop runs
        // from the last index down to the first.
        for (int i = notation.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(notation.GetChild(i).gameObject);
        }
        if (CurrentData.ContentNode[FicheServiceBaseData.notation.Value] != null)
        {
            try
            {
                // A notation of 3 adds three icon images, while 0 or a negative value adds none;
                // an exception here is logged with the node id instead of stopping the card.
                var count = CurrentData.ContentNode[FicheServiceBaseData.notation.Value].AsInt;
                for (int i = 0; i < count; i++)
                {
                    Sprite icon = currentStyle.GetSprite(FicheServiceBaseStyle.notation_icon);
                    GameObject image = CreateImage(icon);
                    image.transform.SetParent(notation);
                }
            }
            catch
            {
                Debug.Log("Error with the key : " + FicheServiceBaseData.notation.Value + " (Fiche : " + CurrentData.Id + "), is not an integer.");
            }
        }
        title.color = TextColor;
        type.color = TextColor;
        notation.gameObject.SetActive(notation.childCount != 0);
    }

    /// <summary>
    /// Creates a new root GameObject holding only an Image with the given sprite; the caller gives
    /// it a parent.
    /// </summary>
    private GameObject CreateImage(Sprite pSprite)
    {
        var obj = new GameObject("Image");
        Image im = obj.AddComponent<Image>();
        im.sprite = pSprite;
        return obj;
    }

    /// <summary>
    /// Passes the description and the current style to the first DescriptionBloc in the children,
    /// and hides it when the field is missing or empty.
    /// </summary>
    private void SetDescription()
    {
        DescriptionBloc desc = transform.GetComponentInChildren<DescriptionBloc>();
        if (CurrentData.ContentNode[FicheServiceBaseData.DescriptionCard.Value] != null && !String.IsNullOrEmpty(CurrentData.ContentNode[FicheServiceBaseData.DescriptionCard.Value].Value))
        {
            desc.SetDescription(CurrentData.ContentNode[FicheServiceBaseData.DescriptionCard.Value].Value, currentStyle);
        }
        else
        {
            desc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Collects media from the images array and from the url of each medias element, yielding one
    /// frame per item. MediaManager decides whether each one is a video, kept as its returned
    /// string, or an image, loaded as a texture.
    /// </summary>
    private IEnumerator SetPhotoAndVideo()
    {
        var viewer = GetComponentInChildren<ImageViewer>();
        RawImage photo = transform.Find("Photo").GetComponent<RawImage>();
        List<string> videos = new List<string>();
        List<Texture2D> images = new List<Texture2D>();
        if (CurrentData.ContentNode[FicheServiceBaseData.Images.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Images.Value].Count; i++)
            {
                var node = CurrentData.ContentNode[FicheServiceBaseData.Images.Value][i];
                if (MediaManager.GetInstance().IsVideo(node))
                {
                    videos.Add(MediaManager.GetInstance().GetVideo(node));
                }
                else
                {
                    // In this loop the node goes to IsVideo but its Value string goes to
                    // GetTexture; the medias loop passes the url node to both.
                    images.Add(MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[FicheServiceBaseData.Images.Value][i].Value));
                }
                yield return null;
            }
        }
        if (CurrentData.ContentNode[FicheServiceBaseData.Medias.Value] != null)
        {
            var medias = CurrentData.ContentNode[FicheServiceBaseData.Medias.Value];
            for (int i = 0; i < medias.Count; i++)
            {
                var node = medias[i][FicheServiceBaseData.Medias_URL.Value];
                if (MediaManager.GetInstance().IsVideo(node))
                {
                    videos.Add(MediaManager.GetInstance().GetVideo(node));
                }
                else
                {
                    images.Add(MediaManager.GetInstance().GetTexture(node));
                }
                yield return null;
            }
        }

        // On retire les images totalement vides
        images = images.Where(img => img != null).ToList();
        // On retire les vidéo vides
        videos = videos.Where(video => !string.IsNullOrEmpty(video)).ToList();

        // Exactly one image and no video shows the plain Photo 500 wide with the texture's aspect
        // ratio. Integer division is used: 1000×600 gives 300 high, and 800×333 gives 208.
        if (images.Count == 1 && videos.Count == 0)
        {
            viewer.gameObject.SetActive(false);
            photo.texture = images[0];
            photo.gameObject.SetActive(true);
            LayoutElement le = photo.gameObject.AddComponent<LayoutElement>();
            le.preferredHeight = 500 * photo.texture.height / photo.texture.width;
            le.preferredWidth = 500;
        }
        else if (images.Count != 0 || videos.Count != 0)
        {
            photo.gameObject.SetActive(false);
            viewer.gameObject.SetActive(true);
            viewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);
            viewer.SetItems(images, videos, currentStyle);
        }
        else
        {
            viewer.gameObject.SetActive(false);
            photo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the child at pObjPath with the title and the field's text, or hides it when the field
    /// is missing or empty.
    /// </summary>
    private void SetTitleAndTextBloc(string pJSonTag, string pObjPath, string pTitle, Color pTitleColor)
    {
        TitleAndTextBloc obj = transform.Find(pObjPath).GetComponent<TitleAndTextBloc>();
        if (CurrentData.ContentNode[pJSonTag] != null && !String.IsNullOrEmpty(CurrentData.ContentNode[pJSonTag].Value))
        {
            obj.SetInfos(pTitle, CurrentData.ContentNode[pJSonTag].Value, pTitleColor);
        }
        else
        {
            obj.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds contact details from address, mails, web and phone, each empty when missing, plus the
    /// language and payment lists. It then colours the InfosServiceBloc.
    /// </summary>
    private void SetInfos()
    {
        InfosServiceBloc infos = GetComponentInChildren<InfosServiceBloc>();
        string address = "";
        if (CurrentData.ContentNode[FicheServiceBaseData.address.Value] != null)
            address = CurrentData.ContentNode[FicheServiceBaseData.address.Value].Value;
        string mails = "";
        // Unlike address, mails, web and phone are assigned from the node through its conversion
        // to string rather than through Value.
        if (CurrentData.ContentNode[FicheServiceBaseData.mails.Value] != null)
            mails = CurrentData.ContentNode[FicheServiceBaseData.mails.Value];
        string web = "";
        if (CurrentData.ContentNode[FicheServiceBaseData.web.Value] != null)
            web = CurrentData.ContentNode[FicheServiceBaseData.web.Value];
        string phone = "";
        if (CurrentData.ContentNode[FicheServiceBaseData.phone.Value] != null)
            phone = CurrentData.ContentNode[FicheServiceBaseData.phone.Value];
        ContactInfos contactInfos = new ContactInfos(address, mails, web, phone);
        List<string> langue = new List<string>();
        if (CurrentData.ContentNode[FicheServiceBaseData.languages.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.languages.Value].Count; i++)
            {
                langue.Add(CurrentData.ContentNode[FicheServiceBaseData.languages.Value][i].Value);
            }
        }
        List<string> payment = new List<string>();
        if (CurrentData.ContentNode[FicheServiceBaseData.payment.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.payment.Value].Count; i++)
            {
                payment.Add(CurrentData.ContentNode[FicheServiceBaseData.payment.Value][i].Value);
            }
        }

        // The band colour comes from the node's behaviour main style, like TextBlocColor, not from
        // the passed style.
        Color lBandeauColor = CurrentData.Behaviour.MainStyle.GetColor(FicheBaseStyle.FicheBlocColor);

        infos.SetInfos(contactInfos, langue, payment, currentStyle);
        infos.SetColor(lBandeauColor, TextBlocColor);
    }

    /// <summary>
    /// Converts a JSON array with Utils.CreateListFromJSONTable and shows it under the title. An
    /// empty list hides the bloc, and a child without TitleAndGridTextBloc is logged and left
    /// unchanged.
    /// </summary>
    private void SetTitleAndGridTextBloc(string pJSonTag, string pObjPath, string pTitle)
    {
        var obj = transform.Find(pObjPath);
        TitleAndGridTextBloc infos = obj.GetComponent<TitleAndGridTextBloc>();
        if (infos == null)
        {
            Debug.LogError("Object (" + pObjPath + ") doesn't contains TitleAndGridTextBloc");
            return;
        }
        List<string> result = Utils.CreateListFromJSONTable(CurrentData.ContentNode[pJSonTag]);
        if (result.Count != 0)
        {
            infos.SetInfos(pTitle, result, currentStyle.GetColor(FicheBaseStyle.FicheTextColor));
        }
        else
        {
            infos.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Slides from -500 to 0: time is the elapsed seconds divided by 0.2, so after 0.1 s both
    /// offsets are at -250. Vector2.Lerp clamps values past 1, and the offsets are then set exactly
    /// to 0.
    /// </summary>
    public IEnumerator OnOpen()
    {
        float startTime = Time.time;
        float time = 0;
        while (time < 1)
        {
            time = (Time.time - startTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, time);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, time);
            yield return null;
        }
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;

        // The map object switches to mode 1 only after the slide has finished.
        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(1);
        }
    }


    /// <summary>
    /// Reverse of OnOpen; afterwards the map object returns to mode 0 and the whole card GameObject
    /// is destroyed, so it cannot be opened again.
    /// </summary>
    public IEnumerator OnClose()
    {
        float startTime = Time.time;
        float time = 0;
        while (time < 1)
        {
            time = (Time.time - startTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), time);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), time);
            yield return null;
        }
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);

        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(0);
        }

        if (gameObject != null)
            GameObject.Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Selection does nothing on this card; Select and Deselect are empty.
    /// </summary>
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
