/*
 * Builds and animates a sliding detail panel for one route DataNode. It fills the panel's child UI
 * blocs from the node's ContentNode JSON and the given Style, and hands the route to the
 * simulation, download and 3D display modules. Init is the entry point: it stores the node and
 * style, parks the panel 500 units to the left, starts a media-loading coroutine, registers the
 * route with the modules, then calls the Set* helpers, most of which fill one bloc or deactivate
 * it when its data is missing. OnOpen slides the panel in, and OnClose slides it out, undoes the
 * registrations made in Init and destroys the GameObject. CurrentData, RectTr and currentStyle are
 * shared by all these methods, so Init must run before any of the others.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.Video;
using System.Collections.Generic;
using System.Linq;


public class FicheRando : MonoBehaviour, IMenu<FicheRandoStyle, FicheRandoData>
{
    /// <summary>
    /// Style passed to Init; SetQRCompanion reads the QR sprites from it and SetPhotoAndVideo hands
    /// it to the ImageViewer.
    /// </summary>
    Style currentStyle;

    #region TrackSelect

    /// <summary>
    /// Route node shown by this panel; set in Init and read by every Set* helper, by the media
    /// coroutine and by OnClose.
    /// </summary>
    public DataNode CurrentData { get; set; }
    /// <summary>
    /// Cached in Init and moved by OnOpen and OnClose through its horizontal offsets.
    /// </summary>
    public RectTransform RectTr { get; set; }

    public bool IsPopup
    {
        get { return false; }
    }

    public bool IsSelected { get; set; }

    public virtual void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        // Calling Init again with the same node returns at once, so the panel is not re-parented
        // and the modules and 3D groups are not registered a second time.
        if(CurrentData == pData)
            return;
        
        CurrentData = pData;
        currentStyle = pStyle;
        
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        // Setting both offsets to -500 on x shifts the stretched panel 500 units to the left,
        // which is the closed position OnOpen animates from.
        RectTr.offsetMin = new Vector2(-500f, 0f);
        RectTr.offsetMax = new Vector2(-500f, 0f);
        RectTr.localScale = Vector3.one;

        Color lBGColor = pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor);
        Color lTextColor = pStyle.GetColor(FicheBaseStyle.FicheTextColor);
        // The bloc text colour comes from the node's behaviour main style, not from pStyle;
        // SetInfoBloc uses it as the text colour of the distance, duration and elevation bloc.
        Color lBlocColor = pData.Behaviour.MainStyle.GetColor(FicheBaseStyle.FicheTextBlocColor);
        
        // GetComponentInChildren also searches this object itself, so the first Image found,
        // possibly the panel's own, takes the background colour.
        GetComponentInChildren<Image>().color = lBGColor;

        // Media loading runs on the shared CoroutineObject, not on this component, and yields one
        // frame per media item, so the photo or viewer is filled only after Init has returned.
        CoroutineObject.GetInstance().StartCoroutine(SetPhotoAndVideo());

        DataNode lCurrentNode = pData;
        // The route goes to the simulation module unless the function node holds a simulation flag
        // set to false; a missing flag counts as true.
        if((lCurrentNode.FunctionNode["simulation"] == null) || (lCurrentNode.FunctionNode["simulation"].AsBool)) {
            SimulationModule lModule = null;
            if(BaseApplication.GetModule<SimulationModule>(out lModule)) {
                lModule.SetTrack(lCurrentNode);
            }
        }

        // Each SetData here is matched by UnsetData in OnClose, just as SetTrack is matched by
        // UnsetTrack.
        DownloadModule lDownloadModule = null;
        if (BaseApplication.GetModule<DownloadModule>(out lDownloadModule))
        {
            lDownloadModule.SetData(pData);
        }
                
        // FirstLine is the grid row that holds the balisage, difficulty, bike type and trip type
        // blocs.
        RectTransform lFirstLine = transform.Find("FirstLine").GetComponent<RectTransform>();
        SetBalisage(lFirstLine, pStyle);

        SetTitleAndDescription(lTextColor, pStyle);
        SetDifficulty(lFirstLine, pStyle);

        SetTypeCyclo(lFirstLine, pStyle);

        SetInfoBloc(lBlocColor, pStyle);

        SetTrajet(lFirstLine, pStyle);

        // Each text bloc is filled from the content key given, under a localised title, or hidden
        // when that key is empty; the first three sit under the Infos child.
        SetTitleAndTextBloc("Infos/TitleAndTextBloc_Departure", FicheRandoData.Departure.Value, LanguageManager.GetValue("FicheRando_StartPoint"), pStyle.GetColor(FicheBaseStyle.FicheTextColor));
        SetTitleAndTextBloc("Infos/TitleAndTextBloc_City", FicheRandoData.City.Value, LanguageManager.GetValue("FicheRando_City"), pStyle.GetColor(FicheBaseStyle.FicheTextColor));
        SetTitleAndTextBloc("Infos/TitleAndTextBloc_Topo", FicheRandoData.Topo.Value, LanguageManager.GetValue("FicheRando_Topo"), pStyle.GetColor(FicheBaseStyle.FicheTextColor));
        SetTitleAndTextBloc("TitleAndTextBloc_PrecisionBalisage", FicheRandoData.MarkupPrecision.Value, LanguageManager.GetValue("FicheRando_PrecisionBalisage"), pStyle.GetColor(FicheBaseStyle.FicheTextColor));

        SetLabels(pStyle);

        SetQRCompanion();

        // The node's children are grouped under its name before being shown; OnClose hides them
        // and then removes the group, the reverse order.
        BaseApplication.GetInstance().Disp3D.AddGroup(CurrentData.Name, CurrentData.Children);

        //
        // Dans le but d'ouvrir pois et zone associés aux fiches rando
        // on affichera les tags du parcours. 
        // Du coup les divisions contenues dans ces tags ne devrons pas être explciitement affichés 
        // et on appellera une méthode qui réactivera les divisions contenues dans ce tag lorsque un gameobject 
        // sera désactivé.
        // L'opposé s'appliquera pour la désactivation des divisions contenues dans les tags
        //
        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, CurrentData.Name);
    }

    private void SetQRCompanion()
    {
        // When the Companion module is reported inactive, the QR block is hidden and nothing else
        // is done; an exception from a missing child is swallowed.
        if(ConfigurationManager.GetModuleActivation("Companion", false) == false) {
            try {
                transform.Find("QRCodeCompanion").gameObject.SetActive(false);
            } catch { }


            return;
        }

        // L'arbre est construit à partir du montage d'un point d'interêt. On utilise directement l'id de ce point d'interêt
        if((CurrentData.JSONNode["origin"] != null)
            && (CurrentData.FunctionNode["qrcode"] != null)
            && (CurrentData.FunctionNode["qrcode"].AsBool == true)) {

            // The back and arrow sprites come from currentStyle, and the code is generated from
            // the origin's id with white and black colours at size 512.
            Transform lQrTr = transform.Find("QRCodeCompanion");
            lQrTr.Find("BackQR").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_back);
            lQrTr.Find("Arrow").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_arrow);
            lQrTr.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode((string)CurrentData.JSONNode["origin"]["id"], Color.white, Color.black, 512);
        }
        // L'arbre est généré différemment (résultat de recherche ou édito par ex). On utilise donc l'id de la fiche décrite par l'arbre.
        else if(CurrentData.ContentNode["id"] != null && !string.IsNullOrEmpty(CurrentData.ContentNode["id"])) {
            Transform lQrTr = transform.Find("QRCodeCompanion");
            lQrTr.Find("BackQR").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_back);
            lQrTr.Find("Arrow").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_arrow);
            lQrTr.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode((string)CurrentData.ContentNode["id"], Color.white, Color.black, 512);
        }
        // Sinon (par exemple pour les itinéraires réalisées à partir d'une trace GPX), on désactive le qrcode.
        else {
            try {
                transform.Find("QRCodeCompanion").gameObject.SetActive(false);
            } catch { }
        }

    }

    /// <summary>
    /// Fills the balisage bloc from the content's balisage node, then sets the FirstLine grid to 3
    /// columns when exactly 3 of its children are active and to 2 otherwise.
    /// </summary>
    private void SetBalisage(RectTransform pFirstLine, Style pStyle) 
    {
        BalisageBloc lBalisageBloc = pFirstLine.GetComponentInChildren<BalisageBloc>();
        JSONNode lMarkup = CurrentData.ContentNode[FicheRandoData.Markup.Value];

        // Si le noeud "balisage" existe, on l'affiche
        if((lMarkup != null) && (lMarkup.Count != 0)) {
            // Nom du balisage
            string lBalisageTitle = lMarkup[FicheRandoData.MarkupTitle.Value];

            // couleur du cercle

            Sprite lOtherSprite = null;
            // Defaults are white and currentStyle's Balisage_Type sprite; both are replaced only
            // when the color keyword names a Style that exists.
            Color lBalisageColor = Color.white;
            Sprite lBalisageSprite = currentStyle.GetSprite(MarkupStyle.Balisage_Type);

            if(lMarkup[FicheRandoData.MarkupColor.Value] != null) {
                // The color value is used as a style name, and that style supplies both the
                // Balisage_Color and the Balisage_Type sprite.
                Style lMarkupColorStyle = Style.GetStyle(lMarkup[FicheRandoData.MarkupColor.Value]);
                if(lMarkupColorStyle != null) {
                    lBalisageColor = lMarkupColorStyle.GetColor(MarkupStyle.Balisage_Color);
                    lBalisageSprite = lMarkupColorStyle.GetSprite(MarkupStyle.Balisage_Type);
                }
            }

            // No secondary sprite and an empty trailing string are passed.
            lBalisageBloc.SetInfos(lBalisageTitle
                                  , lBalisageSprite
                                  , pStyle
                                  , lOtherSprite
                                  , lBalisageColor
                                  , "");
        }
        else {
            // A missing or empty balisage node hides the bloc, which also lowers the active-child
            // count below.
            lBalisageBloc.gameObject.SetActive(false);
        }
        int lActiveChild = 0;
        CustomGridLayout lGridLayout = pFirstLine.GetComponent<CustomGridLayout>();

        // activeSelf reads each child's own flag, so the count does not depend on whether the
        // panel itself is active.
        for (int i = 0; i < pFirstLine.childCount; i++)
        {
            if(pFirstLine.GetChild(i).gameObject.activeSelf == true) {
                
                    lActiveChild++;
            }
        }
        // For example, 3 active children give 3 columns, while any other count, such as 2 or 4,
        // gives 2.
        if(lActiveChild == 3) {
            lGridLayout.constraintCount = 3;
        }
        else {
            lGridLayout.constraintCount = 2;
        }
    }
    
    /// <summary>
    /// Sets the title to the node name and passes the description to its bloc even when it is
    /// empty, then hides the bloc if the text is empty or missing.
    /// </summary>
    private void SetTitleAndDescription(Color textColor, Style pStyle)
    {
        Text lTitleText = transform.Find("TitleLine/Title").GetComponent<Text>();
        lTitleText.text = CurrentData.Name;
        lTitleText.color = textColor;

        string lDesc = CurrentData.ContentNode[FicheRandoData.DescriptionTrack.Value].Value;
        DescriptionBloc lDescriptionBloc = GetComponentInChildren<DescriptionBloc>();
        lDescriptionBloc.SetDescription(lDesc, pStyle);
        lDescriptionBloc.gameObject.SetActive(!string.IsNullOrEmpty(lDesc));
    }

    /// <summary>
    /// A missing difficulty node, or any exception while reading it or filling the bloc, hides the
    /// difficulty bloc.
    /// </summary>
    private void SetDifficulty(RectTransform pFirstLine, Style pStyle)
    {
        DifficultyBloc lDiff = pFirstLine.GetComponentInChildren<DifficultyBloc>();

        JSONNode lDifficultyNode = CurrentData.ContentNode[FicheRandoData.Difficulty.Value];
        

        if(lDifficultyNode != null) {
            try {
                Sprite lSprite = pStyle.GetSprite(FicheRandoStyle.Notation);
                Sprite lOffSprite = pStyle.GetSprite(FicheRandoStyle.Notation_off);
                string lDiffTitle = lDifficultyNode[FicheRandoData.DifficultyTitle.Value];
                int lValue = lDifficultyNode[FicheRandoData.DifficultyValue.Value].AsInt;
                // Max value is 4 unless the node has a max_value entry; for example, a node with
                // value 2 and no max_value is shown as 2 of 4.
                int lMaxValue = 4;
                if(lDifficultyNode[FicheRandoData.DifficultyMaxValue.Value] != null) {
                    lMaxValue = lDifficultyNode[FicheRandoData.DifficultyMaxValue.Value].AsInt;
                }

                lDiff.SetInfos(lDiffTitle, lSprite, lOffSprite, lValue, pStyle.GetColor(FicheBaseStyle.FicheTextColor), pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor),lMaxValue);
            } catch {
                lDiff.gameObject.SetActive(false);
            }
        }
        else {
            lDiff.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the icon and localised label for the trip type; the sprites come from the style named
    /// BikeType, not from pStyle.
    /// </summary>
    private void SetTrajet(RectTransform pFirstLine, Style pStyle)
    {
        ImageAndTextBloc lImageAndTextBloc = pFirstLine.Find("TypeTrajet_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
        // This local hides the currentStyle field for the rest of the method.
        Style currentStyle = Style.GetStyle("BikeType");

        if(!string.IsNullOrEmpty(CurrentData.ContentNode[FicheRandoData.TripType.Value])) {
            Sprite lSprite = null;
            // A non-empty value outside the cases below keeps this loop label with a null sprite.
            string lTrajetDesc = LanguageManager.GetValue("TypeTrajet_Boucle");

            // Matching here is case-sensitive, unlike JourneyStyle.GetTripTypeSprite, which is why
            // both capitalisations of Aller-retour are listed.
            switch (CurrentData.ContentNode[FicheRandoData.TripType.Value].Value) {
                case "Aller":
                    lTrajetDesc = LanguageManager.GetValue("TypeTrajet_Simple");
                    lSprite = currentStyle.GetSprite(JourneyStyle.AllerSimple);
                    break;

                case "Aller-retour":
                case "Aller-Retour":
                    lTrajetDesc = LanguageManager.GetValue("TypeTrajet_AR");
                    lSprite = currentStyle.GetSprite(JourneyStyle.AllerRetour);
                    break;

                case "Boucle":
                    lTrajetDesc = LanguageManager.GetValue("TypeTrajet_Boucle");
                    lSprite = currentStyle.GetSprite(JourneyStyle.Boucle);
                    break;

                default:
                    break;
            }

            lImageAndTextBloc.SetInfos(lSprite, lTrajetDesc, Color.white, pStyle.GetColor(FicheBaseStyle.FicheTextColor));
        }
        else {
            lImageAndTextBloc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a text-to-icon map from the label style names in the content; a label whose style is
    /// missing or lacks an icon or a text is skipped, and two labels with the same text keep the
    /// later icon.
    /// </summary>
    private void SetLabels(Style pStyle)
    {
        ImageAndTextGridBloc lVRLabels = GetComponentInChildren<ImageAndTextGridBloc>();
        Dictionary<string, Sprite> lLabels = new Dictionary<string, Sprite>();
        JSONNode lNode = CurrentData.ContentNode[FicheRandoData.Labels.Value];

        for(int i = 0; i < lNode.Count; i++) {
            Style lLabel = Style.GetStyle(lNode[i]);
            if((lLabel != null)
                && (lLabel.InfoExist(LabelStyle.Icon.Value))
                && (lLabel.InfoExist(LabelStyle.Text.Value))) {
                string lText = lLabel.GetString(LabelStyle.Text);
                lLabels[lText] = lLabel.GetSprite(LabelStyle.Icon);
            }
        }

        lVRLabels.SetInfos(lLabels, Color.white, pStyle.GetColor(FicheBaseStyle.FicheTextColor));
    }

    /// <summary>
    /// transformPath is relative to this panel and contentNodeName is the content key; an empty or
    /// missing value hides the bloc.
    /// </summary>
    private void SetTitleAndTextBloc(string transformPath, string contentNodeName, string title, Color pTitleColor)
    {
        TitleAndTextBloc lAccessInfo = transform.Find(transformPath).GetComponent<TitleAndTextBloc>();

        // Des infos sont disponibles
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[contentNodeName])) {
            lAccessInfo.SetInfos(title, CurrentData.ContentNode[contentNodeName].Value, pTitleColor);
        }
        // Sinon on desactive ce bloc d'info pour de pas l'afficher
        else {
            lAccessInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the distance, duration and elevation strings, falling back on the linked Track when
    /// the content gives no distance or elevation.
    /// </summary>
    private void SetInfoBloc(Color TextBlocColor, Style pStyle)
    {
        InfosRandoBloc lInfoBloc = GetComponentInChildren<InfosRandoBloc>();
        // The decimal point becomes a comma, e.g. 12.5 gives 12,5.
        string lDistance = CurrentData.ContentNode[FicheRandoData.Distance.Value].Value.Replace('.', ',');

        // A distance of exactly 0 is treated as unknown so that the track fallback below can
        // apply.
        if(lDistance.Equals("0")) {
            lDistance = "";
        }

        // Si la distance n'a pas été rentrée dans la fiche du CMS !
        if(string.IsNullOrEmpty(lDistance) && CurrentData.MapObject is Track && ((Track)CurrentData.MapObject).Distance != 0f) {
            // The track fallback keeps one decimal, e.g. 7.26 gives 7.3.
            lDistance = ((Track)CurrentData.MapObject).Distance.ToString("0.0");
        }

        string lDistanceUnit = "km";

        string lDuration = CurrentData.ContentNode[FicheRandoData.DurationStr.Value].Value;


        // A stored value of 350 gives 350m, while an empty value gives a bare m that is cleared
        // below.
        string lCumul = CurrentData.ContentNode[FicheRandoData.Elevation.Value].Value + "m";

        // Si l'élévation n'a pas été rentrée dans la fiche ET que cette rando est associé à une trace
        if(string.IsNullOrEmpty(CurrentData.ContentNode[FicheRandoData.Elevation.Value].Value.Trim()) && CurrentData.MapObject != null && CurrentData.MapObject is Track) {
            // On calcule la différence max-min (métrique originale)
            float lCalculatedElevation = (CurrentData.MapObject as Track).maxAltitude - (CurrentData.MapObject as Track).minAltitude;
            // Si l'utilisateur spécifique vouloir utiliser le calcul du cumul positif, on l'affiche
            if(ConfigurationManager.GetUseCumulativeHeight()) {
                lCalculatedElevation = (CurrentData.MapObject as Track).CumulatedHeight_Positive;
            }
            lCumul = Mathf.RoundToInt(lCalculatedElevation).ToString() + "m";
        }

        // Both an empty and a zero elevation display as nothing.
        if(lCumul == "m" || lCumul == "0m") {
            lCumul = "";
        }

        lInfoBloc.SetInfos(lDistance, lDistanceUnit, lDuration, lCumul);

        // FicheBlocColor becomes the bloc background and TextBlocColor its text colour.
        Color lBGColor = pStyle.GetColor(FicheBaseStyle.FicheBlocColor);
        lInfoBloc.SetColor(lBGColor, TextBlocColor);
    }

    /// <summary>
    /// A present bike type of VTT shows the VTT icon and label, and any other present value, even
    /// an empty one, shows the Cyclo pair; a missing key hides the bloc.
    /// </summary>
    private void SetTypeCyclo(RectTransform pFirstLine, Style pStyle)
    {
        ImageAndTextBloc lTypeCycloBloc = pFirstLine.Find("TypeCyclo_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();

        if(CurrentData.ContentNode[FicheRandoData.BikeType.Value] != null) {
            Sprite lSprite = null;
            string lDesc = LanguageManager.GetValue("TypeVelo_Cyclo");

            switch (CurrentData.ContentNode[FicheRandoData.BikeType.Value].Value) {
                case "VTT":
                    lDesc = LanguageManager.GetValue("TypeVelo_VTT");
                    lSprite = pStyle.GetSprite(BikeTypeStyle.VTT);
                    break;

                default:
                    lDesc = LanguageManager.GetValue("TypeVelo_Cyclo");
                    lSprite = pStyle.GetSprite(BikeTypeStyle.Cyclo);
                    break;
            }

            lTypeCycloBloc.SetInfos(lSprite, lDesc, Color.white, pStyle.GetColor(FicheBaseStyle.FicheTextColor));
        }
        else {
            lTypeCycloBloc.gameObject.SetActive(false);
        }       
    }

    /// <summary>
    /// Collects textures and video references from the images list and from the url of each medias
    /// entry, then shows a single photo, the multi-item viewer or nothing.
    /// </summary>
    private IEnumerator SetPhotoAndVideo()
    {
        ImageViewer lViewer = GetComponentInChildren<ImageViewer>();
        RawImage lPhoto = transform.Find("Photo").GetComponent<RawImage>();

        
        List<string> lVideos = new List<string>();
        List<Texture2D> lImages = new List<Texture2D>();

        if(CurrentData.ContentNode[FicheServiceBaseData.Images.Value] != null) {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Images.Value].Count; i++) {
                // Each images entry is itself the media URL.
                JSONNode lMediaURL = CurrentData.ContentNode[FicheServiceBaseData.Images.Value][i];

                // Récupération des images
                if (MediaManager.GetInstance().IsVideo(lMediaURL)) {
                    // Récupération des videos
                    lVideos.Add(MediaManager.GetInstance().GetVideo(lMediaURL));
                }
                else {
                    lImages.Add(MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[FicheServiceBaseData.Images.Value][i].Value, FilterMode.Bilinear, TextureWrapMode.Clamp, false));
                }
                
                // Yields one frame after each item.
                yield return null;
            }
        }

        if (CurrentData.ContentNode[FicheServiceBaseData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Medias.Value].Count; i++)
            {
                // For medias, the URL is read from the url key of each entry.
                JSONNode lMediaURL = CurrentData.ContentNode[FicheServiceBaseData.Medias.Value][i][FicheServiceBaseData.Medias_URL.Value];

                // Récupération des images
                if (MediaManager.GetInstance().IsVideo(lMediaURL)) {
                    // Récupération des videos
                    lVideos.Add(MediaManager.GetInstance().GetVideo(lMediaURL));
                }
                else {
                    lImages.Add(MediaManager.GetInstance().GetTexture(lMediaURL, FilterMode.Bilinear, TextureWrapMode.Clamp, false));
                }

                yield return null;
            }
        }

        // Removing nulls
        lImages = lImages.Where(img => img != null).ToList();
        // Failed loads are dropped before counting, so one valid image plus one failed image still
        // takes the single-photo path.
        lVideos = lVideos.Where(video => !string.IsNullOrEmpty(video)).ToList();

        // Un seul média et cet un image
        if((lImages.Count == 1) && (lVideos.Count == 0)) {
            lViewer.gameObject.SetActive(false);
            lPhoto.texture = lImages[0];
            lPhoto.gameObject.SetActive(true);

            LayoutElement lElement = lPhoto.gameObject.AddComponent<LayoutElement>();
            // Width is fixed at 500 and height keeps the aspect ratio with integer division, e.g.
            // a 1200x800 texture gives 500*800/1200 = 333.
            lElement.preferredHeight = 500 * lPhoto.texture.height / lPhoto.texture.width;
            lElement.preferredWidth = 500;
        }
        // S'il y a une ou plusieurs vidéo, on affiche le viewer
        else if ((lImages.Count != 0) || (lVideos.Count != 0)) {
            lPhoto.gameObject.SetActive(false);

            lViewer.gameObject.SetActive(true);
            // The viewer is set to 281 units high.
            lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);

            lViewer.SetItems(lImages, lVideos, currentStyle);
        }
        // Sinon, rien !
        else {
            lViewer.gameObject.SetActive(false);
            lPhoto.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Selecting a node does nothing for this panel.
    /// </summary>
    public void Select(DataNode pNode)
    {
    }

    /// <summary>
    /// Slides the panel from -500 to 0 over 0.2 seconds; lTime is elapsed time divided by 0.2, so
    /// 0.1 s in gives 0.5 and offsets of -250.
    /// </summary>
    public IEnumerator OnOpen()
    {
        float lStartTime = Time.time;
        float lTime = 0;

        while(lTime < 1f) {
            lTime = (Time.time - lStartTime) / 0.2f;

            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500f, 0f), Vector2.zero, lTime);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500f, 0f), Vector2.zero, lTime);

            yield return null;
        }

        // Snaps to the end position, because the last frame's lTime rarely lands exactly on 1.
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Plays the reverse slide, then undoes the registrations made in Init and destroys the panel.
    /// </summary>
    public virtual IEnumerator OnClose()
    {
        float lStartTime = Time.time;
        float lTime = 0;

        while(lTime < 1f) {
            lTime = (Time.time - lStartTime) / 0.2f;

            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500f, 0f), lTime);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500f, 0f), lTime);

            yield return null;
        }

        RectTr.offsetMin = new Vector2(-500f, 0f);
        RectTr.offsetMax = new Vector2(-500f, 0f);

        // Runs only once the slide has finished.
        SimulationModule lModule = null;
        if(BaseApplication.GetModule<SimulationModule>(out lModule)) {
            lModule.UnsetTrack(CurrentData);
        }
        
        DownloadModule lDownloadModule = null;
        if(BaseApplication.GetModule<DownloadModule>(out lDownloadModule)) {
            lDownloadModule.UnsetData(CurrentData);
        }
        
        /*
         * Dans le but d'ouvrir pois et zone associés aux fiches rando
         * on affichera les tags du parcours. 
         * Du coup les divisions contenues dans ces tags ne devrons pas être explciitement affichés 
         * et on appellera une méthode qui réactivera les divisions contenues dans ce tag lorsque un gameobject 
         * sera désactivé.
         * L'opposé s'appliquera pour la désactivation des divisions contenues dans les tags
         */
        BaseApplication.GetInstance().Disp3D.HideData(CurrentData.Children, CurrentData.Name);
        BaseApplication.GetInstance().Disp3D.RemoveGroup(CurrentData.Name, CurrentData.Children);

        // Unity defers Destroy to the end of the frame.
        Destroy(this.gameObject);

        yield return null;
    }

    /// <summary>
    /// Deselecting a node does nothing for this panel.
    /// </summary>
    public void Deselect(DataNode pNode)
    {
    }
    #endregion
}
