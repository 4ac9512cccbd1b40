/*
 * Builds and drives a detail card for a hiking route. Init parents the card and fills the title,
 * the description tab (media, text, info blocks, difficulty, PDF/GPX buttons) and the go-to tab
 * (address, one duration per transport profile, a distance). It then wires the buttons, prepares
 * the simulation and elevation chart, applies labels and colors, and snaps to the full (1000 wide)
 * or narrow (308 wide) layout. The go-to tab keeps one journey per profile in fields. A transport
 * click reuses a journey that already has a game object, or asks JourneyModule to compute one; a
 * callback then shows that journey, hides the other two, writes its duration and distance and
 * frames the camera on it. selectedJourney remembers the last journey shown, so tab switching can
 * restore it. OnClose waits for camera alignment to end, unhooks the simulation and destroys the
 * journeys and the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ORS;

public partial class DrarimexFicheRando : MonoBehaviour, IResizable, IMenu<DrarimexFicheRandoStyle, DrarimexFicheRandoData>
{
    /// <summary>
    /// Style given to Init; every color and sprite lookup on the card reads it, so it is assigned
    /// before any Set... step runs.
    /// </summary>
    private Style currentStyle;

    /// <summary>
    /// Tab roots found by SetDescriptionTab and SetGoToTab; InitButtons, NavigateToTab, Resize and
    /// SetLanguage all read them, so those two setup calls must run first.
    /// </summary>
    private RectTransform DescriptionTab;
    private RectTransform GotoTab;
    /// <summary>
    /// Grid of info blocks; blocks without data are removed with DestroyImmediate, so childCount is
    /// already the shown count when UpdateGridParameters and Resize read it.
    /// </summary>
    private RectTransform Description_IconGrid;

    /// <summary>
    /// Chain of border pieces, each the first child of the previous one; NavigateToTab resizes them
    /// to draw an outline around the active tab button.
    /// </summary>
    private RectTransform leftBorder;
    private RectTransform verticalLeftBorder;
    private RectTransform topBorder;
    private RectTransform verticalRightBorder;
    private RectTransform rightBorder;

    /// <summary>
    /// Number of visible tab buttons (0, 1 or 2), used by NavigateToTab to divide 960 scaled units
    /// of width between them.
    /// </summary>
    private int tabCount;
    private Button descriptionButton;
    private Button gotoButton;

    /// <summary>
    /// Cell size, spacing and column count for the info grid, rebuilt on each Resize by
    /// UpdateGridParameters.
    /// </summary>
    private GridUtils.GridParameters infosGridParam;
    /// <summary>
    /// True for the 1000-wide layout; set in Init from the parent's width and again on each Resize,
    /// and read by NavigateToTab to pick the height of the vertical borders (44 or 0).
    /// </summary>
    private bool fullSize;

    /// <summary>
    /// Journeys per transport profile, filled from JourneyModule's cache in SetGoToTab or by the
    /// ...Calculated callbacks; a non-null gameObject is what marks one as already computed.
    /// </summary>
    private JourneyModule.Journey walkJourney;
    private JourneyModule.Journey cycleJourney;
    private JourneyModule.Journey carJourney;
    private Button walkButton;
    private Button cycleButton;
    private Button carButton;
    /// <summary>
    /// Last journey shown by a ...Calculated callback; when the go-to tab is shown again,
    /// NavigateToTab reactivates only this journey's object.
    /// </summary>
    private JourneyModule.Journey selectedJourney;

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }

    /// <summary>
    /// Reports that the card is not a popup.
    /// </summary>
    public bool IsPopup
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Must be called once before anything else: it sets RectTr, CurrentData and currentStyle,
    /// which every other method reads.
    /// </summary>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;

        RectTr.SetParent(pParent);
        RectTr.anchoredPosition3D = Vector3.zero;

        currentStyle = pStyle;

        // Width choice: a parent exactly 1000 scaled units wide gives the full layout, any other
        // width the 308-wide narrow one. Example: with ScreenScale 0.5, a 500-wide parent gives
        // fullSize true.
        Vector2 targetSize = new Vector2(1000, 1080);
        fullSize = ((RectTransform)pParent).rect.size.x == 1000 * DepartementalMenuManager.ScreenScale;
        if (!fullSize)
        {
            targetSize = new Vector2(308, 1080);
        }

        SetMainInfos();
        SetDescriptionTab();
        SetGoToTab();
        // Runs after both tab setups because it copies each tab's active state onto its button,
        // counts the buttons and opens the first tab.
        InitButtons();
        // InitSimulation caches the button-zone texts and the graph pointer; SetElevationProfil
        // writes the speed text and SetStyles colors those objects, so it has to come before both.
        InitSimulation();
        SetLanguage();
        SetElevationProfil();
        SetStyles();

        // Duration 0 snaps the layout into place. Only targetSize.x selects the layout inside
        // Resize, and it is scaled so that it matches the same 1000 * ScreenScale test as
        // fullSize; the full vector is passed on to the media viewer.
        StartCoroutine(Resize(targetSize * DepartementalMenuManager.ScreenScale, 0));
    }

    /// <summary>
    /// Finds the tab buttons and the border chain, shows only the buttons whose tab is active,
    /// hooks the tab, transport, QR and simulation buttons, and opens the first available tab.
    /// </summary>
    private void InitButtons()
    {
        leftBorder = RectTr.Find("Tabs/Buttons/Borders/Left").GetComponent<RectTransform>();
        verticalLeftBorder = leftBorder.GetChild(0).GetComponent<RectTransform>();
        topBorder = verticalLeftBorder.GetChild(0).GetComponent<RectTransform>();
        verticalRightBorder = topBorder.GetChild(0).GetComponent<RectTransform>();
        rightBorder = verticalRightBorder.GetChild(0).GetComponent<RectTransform>();

        descriptionButton = RectTr.Find("Tabs/Buttons/DescriptionButton").GetComponent<Button>();
        gotoButton = RectTr.Find("Tabs/Buttons/GotoButton").GetComponent<Button>();

        // A tab hidden during setup (GotoTab when a module is missing) also hides its button, so
        // tabCount counts only usable tabs.
        descriptionButton.gameObject.SetActive(DescriptionTab.gameObject.activeSelf);
        gotoButton.gameObject.SetActive(GotoTab.gameObject.activeSelf);
        tabCount = 0;
        tabCount += descriptionButton.gameObject.activeSelf ? 1 : 0;
        tabCount += gotoButton.gameObject.activeSelf ? 1 : 0;
        // Index 0 and 1 are the button slots: NavigateToTab places the border outline at tabWidth
        // * index.
        descriptionButton.onClick.AddListener(() =>
        {
            StartCoroutine(NavigateToTab(DescriptionTab, 0));
        });
        gotoButton.onClick.AddListener(() =>
        {
            StartCoroutine(NavigateToTab(GotoTab, 1));
        });
        // The first tab opens with time 0, so the borders snap without animation; the description
        // tab wins when both tabs exist.
        if (descriptionButton.gameObject.activeSelf)
        {
            StartCoroutine(NavigateToTab(DescriptionTab, 0, 0));
        }
        else
        {
            StartCoroutine(NavigateToTab(GotoTab, 1, 0));
        }

        // Each transport button passes its own profile and matching callback, so an asynchronous
        // result always lands in the field for that profile.
        GotoTab.Find("Viewport/GotoTabContent/ViewButton").GetComponent<Button>().onClick.AddListener(LaunchDestinationPopup);
        walkButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Walk").GetComponent<Button>();
        walkButton.onClick.AddListener(() =>
        {
            GotoButtonClicked(TransportProfile.FootWalking, WalkCalculated);
        });
        cycleButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle").GetComponent<Button>();
        cycleButton.onClick.AddListener(() =>
        {
            GotoButtonClicked(TransportProfile.CyclingRegular, CycleCalculated);
        });
        carButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Car").GetComponent<Button>();
        carButton.onClick.AddListener(() =>
        {
            GotoButtonClicked(TransportProfile.DrivingCar, CarCalculated);
        });

        // Simulation controls on the elevation profile; Play also doubles the speed while a
        // simulation is playing (see PlayClick).
        Transform buttonZone = RectTr.Find("ElevationProfil/ButtonZone");
        buttonZone.Find("Play").GetComponent<Button>().onClick.AddListener(PlayClick);
        buttonZone.Find("Deco/Pause").GetComponent<Button>().onClick.AddListener(PauseClick);
        buttonZone.Find("Deco/Stop").GetComponent<Button>().onClick.AddListener(StopClick);
    }

    /// <summary>
    /// Resets the three transport icons to the normal go-to color and highlights the chosen one. It
    /// then either replays the stored journey through its callback or has JourneyModule compute
    /// one, which calls action with the result. Nothing happens when no JourneyModule is
    /// registered.
    /// </summary>
    private void GotoButtonClicked(TransportProfile type, UnityEngine.Events.UnityAction<JourneyModule.Journey> action)
    {
        if (BaseApplication.GetModule<JourneyModule>(out JourneyModule lMod))
        {
            // Stays true only when the chosen profile has no journey object yet, so the module is
            // asked to compute only on a first click.
            bool calculate = true;
            walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);
            cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);
            carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);
            switch (type)
            {
                case TransportProfile.FootWalking:
                    {
                        walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor_selected);

                        // A journey with a game object was already computed here or found in the
                        // cache by SetGoToTab, so it is shown again through the same callback
                        // instead of being recomputed.
                        if (walkJourney.gameObject != null)
                        {
                            WalkCalculated(walkJourney);
                            calculate = false;
                        }
                        break;
                    }
                case TransportProfile.CyclingRegular:
                    {
                        cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor_selected);

                        if (cycleJourney.gameObject != null)
                        {
                            CycleCalculated(cycleJourney);
                            calculate = false;
                        }
                        break;
                    }
                case TransportProfile.DrivingCar:
                    {
                        carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor_selected);

                        if (carJourney.gameObject != null)
                        {
                            CarCalculated(carJourney);
                            calculate = false;
                        }
                        break;
                    }
            }
            if (calculate)
            {
                // Started on this component, so destroying the card, or the StopAllCoroutines in
                // SimMod_simulationEnded, also ends a pending computation before its callback
                // runs.
                StartCoroutine(lMod.GetTrackFromDefaultCenter(CurrentData, type, action));
            }
        }
    }

    /// <summary>
    /// Callback for walking results, fresh or cached. It makes this journey the selected one, shows
    /// only its object, writes its duration, frames the camera on its points and writes its
    /// distance.
    /// </summary>
    private void WalkCalculated(JourneyModule.Journey lJourney)
    {
        selectedJourney = lJourney;

        Transform gotoTabContent = GotoTab.Find("Viewport/GotoTabContent");

        gotoTabContent.Find("Distances/Walk/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);
        walkJourney = lJourney;
        walkJourney.gameObject.SetActive(true);
        // The other profiles may have no journey object yet, hence the null-conditional calls.
        cycleJourney.gameObject?.SetActive(false);
        carJourney.gameObject?.SetActive(false);

        CameraManager lCamMan = BaseApplication.GetInstance().CameraMgr;
        Vector3 lCenteringCoords = lCamMan.CenteringCoordsOn(walkJourney.Points);
        lCamMan.GoTo(lCenteringCoords, true, CamMode.Basic);
        // Distance comes in metres: 12345 becomes "12.3km"; the invariant culture keeps a dot as
        // the decimal separator.
        gotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000f).ToString("0.0km", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same steps as WalkCalculated for the cycling journey, which becomes the only visible
    /// journey.
    /// </summary>
    private void CycleCalculated(JourneyModule.Journey lJourney)
    {
        selectedJourney = lJourney;
        Transform gotoTabContent = GotoTab.Find("Viewport/GotoTabContent");
        gotoTabContent.Find("Distances/Cycle/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        cycleJourney = lJourney;
        cycleJourney.gameObject.SetActive(true);


        walkJourney.gameObject?.SetActive(false);
        carJourney.gameObject?.SetActive(false);

        CameraManager lCamMan = BaseApplication.GetInstance().CameraMgr;
        Vector3 lCenteringCoords = lCamMan.CenteringCoordsOn(cycleJourney.Points);
        lCamMan.GoTo(lCenteringCoords, true, CamMode.Basic);
        gotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000f).ToString("0.0km", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same steps as WalkCalculated for the driving journey.
    /// </summary>
    private void CarCalculated(JourneyModule.Journey lJourney)
    {
        selectedJourney = lJourney;
        Transform gotoTabContent = GotoTab.Find("Viewport/GotoTabContent");
        gotoTabContent.Find("Distances/Car/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        carJourney = lJourney;
        carJourney.gameObject?.SetActive(true);

        cycleJourney.gameObject?.SetActive(false);
        walkJourney.gameObject?.SetActive(false);


        CameraManager lCamMan = BaseApplication.GetInstance().CameraMgr;
        Vector3 lCenteringCoords = lCamMan.CenteringCoordsOn(carJourney.Points);
        lCamMan.GoTo(lCenteringCoords, true, CamMode.Basic);
        gotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000f).ToString("0.0km", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Opens a destination QR popup titled with the item's name, with a payload built by
    /// Conversion.GetGeoQRCode from the current data.
    /// </summary>
    private void LaunchDestinationPopup()
    {
        DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.destination, CurrentData.Name, Conversion.GetGeoQRCode(CurrentData), null);
    }


    #region SetContent

    private void SetMainInfos()
    {
        RectTr.Find("Title").GetComponent<Text>().text = CurrentData.Name;
    }

    /// <summary>
    /// Fills the description tab. Media is split into images and videos, and the viewer shows only
    /// when an image exists. Info blocks without data are removed. Difficulty is set, and the
    /// PDF/GPX buttons are kept only when a link exists.
    /// </summary>
    private void SetDescriptionTab()
    {
        DescriptionTab = RectTr.Find("Tabs/DescriptionTab").GetComponent<RectTransform>();

        RectTransform content = DescriptionTab.Find("Viewport/DescriptionTabContent").GetComponent<RectTransform>();

        List<string> videoPaths = new List<string>();
        List<string> imgPaths = new List<string>();

        //On charge les images
        if (CurrentData.ContentNode[DrarimexFicheRandoData.Images.Value] != null)
        {
            // Each Images entry is sorted by MediaManager: videos are stored through GetVideo,
            // images as the raw entry value.
            for (int imgCount = 0; imgCount < CurrentData.ContentNode[DrarimexFicheRandoData.Images.Value].Count; imgCount++)
            {
                var img = CurrentData.ContentNode[DrarimexFicheRandoData.Images.Value][imgCount];
                if (MediaManager.GetInstance().IsVideo(img))
                {
                    videoPaths.Add(MediaManager.GetInstance().GetVideo(img));
                }
                else
                {
                    imgPaths.Add(CurrentData.ContentNode[DrarimexFicheRandoData.Images.Value][imgCount].Value);
                }
            }
        }
        // Medias entries keep their URL under a sub-key and are sorted the same way, then appended
        // after the images, so Images entries come first.
        if (CurrentData.ContentNode[DrarimexFicheRandoData.Medias.Value] != null)
        {
            for (int media_count = 0; media_count < CurrentData.ContentNode[DrarimexFicheRandoData.Medias.Value].Count; media_count++)
            {
                var media = CurrentData.ContentNode[DrarimexFicheRandoData.Medias.Value][media_count][DrarimexFicheRandoData.Medias_URL.Value];
                if (MediaManager.GetInstance().IsVideo(media))
                {
                    videoPaths.Add(MediaManager.GetInstance().GetVideo(media));
                }
                else
                {
                    imgPaths.Add(media);
                }
            }
        }

        // Null or empty paths, such as Medias entries without a URL, are dropped before deciding
        // whether to show the viewer.
        imgPaths = imgPaths.Where(img => !String.IsNullOrEmpty(img)).ToList();
        videoPaths = videoPaths.Where(video => !String.IsNullOrEmpty(video)).ToList();
        GameObject mediaViewer = content.Find("MediaViewer").gameObject;
        // The viewer needs at least one image; an item with only videos leaves it hidden.
        if (imgPaths.Count != 0)
        {
            mediaViewer.SetActive(true);
            // Resize has not run yet when Init reaches this, so the flag reflects the card's size
            // at this moment, not the targetSize chosen in Init.
            mediaViewer.GetComponent<DrarimexMediaViewer>().Init(imgPaths, videoPaths, RectTr.rect.size.x == 1000 * DepartementalMenuManager.ScreenScale);
        }
        else
        {
            mediaViewer.SetActive(false);
        }

        content.Find("Description").GetComponent<Text>().text = (string)CurrentData.ContentNode[DrarimexFicheRandoData.DescriptionCard.Value];

        Description_IconGrid = (RectTransform)content.Find("InfosLine/IconesGrid");

        // A missing Difficulty node removes the block from the grid; a failure while reading it
        // only hides the block (see SetDifficulty).
        SetDifficulty(content.Find("InfosLine/IconesGrid/DifficultyBloc").GetComponent<DifficultyBloc>(), currentStyle);
        Color iconColor = currentStyle.GetColor(DrarimexFicheRandoStyle.iconColor);

        // Each block below is filled only when IsAvailable finds text for its key; iconColor is
        // used for both icon and text.
        RectTransform lInfosBlock = (RectTransform)content.Find("InfosLine/IconesGrid/Duration_ImageAndTextBloc");
        if (IsAvailable(DrarimexFicheRandoData.DurationStr, lInfosBlock, out var value))
        {
            Sprite lSprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.Duration);
            lInfosBlock.GetComponent<ImageAndTextBloc>().SetInfos(lSprite, value, iconColor, iconColor);
        }
        lInfosBlock = (RectTransform)content.Find("InfosLine/IconesGrid/Distance_ImageAndTextBloc");
        if (IsAvailable(DrarimexFicheRandoData.Distance, lInfosBlock, out value))
        {
            Sprite lSprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.Distance);
            // Adds "km"; a value of "0" is replaced by the track's own distance when the map
            // object is a Track.
            value = FormatDistance(value);
            lInfosBlock.GetComponent<ImageAndTextBloc>().SetInfos(lSprite, value, iconColor, iconColor);
        }
        lInfosBlock = (RectTransform)content.Find("InfosLine/IconesGrid/TrackType_ImageAndTextBloc");
        if (IsAvailable(DrarimexFicheRandoData.TripType, lInfosBlock, out value))
        {
            // The sprite is chosen from the trip-type text itself rather than from a fixed style
            // key.
            Sprite lSprite = JourneyStyle.GetTripTypeSprite(value, currentStyle);
            lInfosBlock.GetComponent<ImageAndTextBloc>().SetInfos(lSprite, value, iconColor, iconColor);
        }
        lInfosBlock = (RectTransform)content.Find("InfosLine/IconesGrid/Denivelation_ImageAndTextBloc");
        if (IsAvailable(DrarimexFicheRandoData.Elevation, lInfosBlock, out value))
        {
            Sprite lSprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.Denivelation);
            // Adds "m"; a whitespace-only value can be replaced by a height computed from the
            // track.
            value = FormatDenivelation(value);
            lInfosBlock.GetComponent<ImageAndTextBloc>().SetInfos(lSprite, value, iconColor, iconColor);
        }

        // The download buttons are kept only when the PDF or GPX key has text. A deferred Destroy
        // is enough because nothing in this setup reads DownloadButtons' child count.
        Transform lDownloadButton = content.Find("InfosLine/DownloadButtons/PDFButton");
        if (!string.IsNullOrEmpty((string)CurrentData.ContentNode[DrarimexFicheRandoData.PDF.Value]))
        {
            lDownloadButton.GetComponent<Button>().onClick.AddListener(LaunchPDFPopup);
        }
        else
        {
            Destroy(lDownloadButton.gameObject);
        }

        lDownloadButton = content.Find("InfosLine/DownloadButtons/GPXButton");
        if (!string.IsNullOrEmpty((string)CurrentData.ContentNode[DrarimexFicheRandoData.GPX.Value]))
        {
            lDownloadButton.GetComponent<Button>().onClick.AddListener(LaunchGPXPopup);
        }
        else
        {
            Destroy(lDownloadButton.gameObject);
        }
    }

    /// <summary>
    /// Opens a PDF QR popup whose payload is the raw PDF value of the data.
    /// </summary>
    private void LaunchPDFPopup()
    {
        DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.pdf, CurrentData.Name, (string)CurrentData.ContentNode[DrarimexFicheRandoData.PDF.Value], null);
    }

    /// <summary>
    /// Opens a GPX QR popup whose payload is the raw GPX value of the data.
    /// </summary>
    private void LaunchGPXPopup()
    {
        DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.gpx, CurrentData.Name, (string)CurrentData.ContentNode[DrarimexFicheRandoData.GPX.Value], null);
    }

    /// <summary>
    /// Adds "km" to a distance text. Null, empty or exactly "0" falls back to the Track's own
    /// Distance, formatted with one decimal in the current culture, when that distance is not 0;
    /// otherwise the result is just "km". Example: "0" with a track distance of 8.34 gives "8.3km".
    /// </summary>
    private string FormatDistance(string lDistance)
    {
        if (String.IsNullOrEmpty(lDistance))
        {
            lDistance = "";
        }

        if (lDistance.Equals("0"))
        {
            lDistance = "";
        }

        if (String.IsNullOrEmpty(lDistance) && CurrentData.MapObject is Track && ((Track)CurrentData.MapObject).Distance != 0)
        {
            lDistance = ((Track)CurrentData.MapObject).Distance.ToString("0.0");
        }

        string lUnit = "km";

        return lDistance + lUnit;
    }

    /// <summary>
    /// Adds "m" to an elevation text. When the stored Elevation text is blank after trimming and
    /// the map object is a Track, the height is computed from the track and rounded to whole
    /// metres. The caller passes only non-empty text, so this applies to whitespace-only values.
    /// </summary>
    private string FormatDenivelation(string lDenivelation)
    {
        lDenivelation += "m";

        if (String.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheRandoData.Elevation.Value].Value.Trim()) && CurrentData.MapObject != null && CurrentData.MapObject is Track)
        {
            float lMaxAlt = (CurrentData.MapObject as Track).maxAltitude;
            float lMinAlt = (CurrentData.MapObject as Track).minAltitude;

            // Default is the altitude range. Example: max 812.4 and min 305.7 give 506.7, rounded
            // to "507m". When configuration asks for cumulative height, the track's positive
            // cumulated height replaces it.
            float lDenivelationValue = lMaxAlt - lMinAlt;

            if (ConfigurationManager.GetUseCumulativeHeight())
            {
                lDenivelationValue = (CurrentData.MapObject as Track).CumulatedHeight_Positive;
            }

            lDenivelation = Mathf.RoundToInt(lDenivelationValue) + "m";
        }

        // "m" and "0m" become empty text; the block stays active and shows only its icon.
        if (lDenivelation == "m" || lDenivelation == "0m")
        {
            lDenivelation = "";
        }

        return lDenivelation;
    }

    /// <summary>
    /// For a non-empty key, activates the block and returns its text. Otherwise it returns false
    /// with an empty value and removes the block at once, so the grid's childCount drops before the
    /// grid layout is computed.
    /// </summary>
    private bool IsAvailable(DrarimexFicheRandoData data, RectTransform lTR, out string value)
    {
        if (!String.IsNullOrEmpty((string)CurrentData.ContentNode[data.Value]))
        {
            lTR.gameObject.SetActive(true);
            value = (string)CurrentData.ContentNode[data.Value];

            return true;
        }

        value = "";
        DestroyImmediate(lTR.gameObject);

        return false;
    }

    /// <summary>
    /// Read by Resize to decide which tab buttons to fade; gotoAvailable becomes false when
    /// SetGoToTab hides the go-to tab.
    /// </summary>
    private bool descriptionAvailable = true;
    private bool gotoAvailable = true;

    /// <summary>
    /// Fills the difficulty block with the title, on/off notation sprites, the value, the text and
    /// background colors, and a maximum. An exception while reading or filling only hides the
    /// block, so it still counts as a grid child; a missing node removes it immediately.
    /// </summary>
    private void SetDifficulty(DifficultyBloc lDiffBloc, Style pStyle)
    {
        SimpleJSON.JSONNode lDifficultyJSON = CurrentData.ContentNode[DrarimexFicheRandoData.Difficulty.Value];
        if (lDifficultyJSON != null)
        {
            try
            {
                Sprite lBasicNotationSprite = pStyle.GetSprite(DrarimexFicheRandoStyle.Notation);
                Sprite lNotationOffSprite = pStyle.GetSprite(DrarimexFicheRandoStyle.Notation_off);

                string lTypeValueAsString = lDifficultyJSON[DrarimexFicheRandoData.DifficultyTitle.Value];
                int lDifficultyValue = lDifficultyJSON[DrarimexFicheRandoData.DifficultyValue.Value].AsInt;
                // Default maximum when the data gives none: a value of 3 is passed as 3 out of 4.
                int maxValue = 4;
                if (lDifficultyJSON[DrarimexFicheRandoData.DifficultyMaxValue.Value] != null)
                {
                    maxValue = lDifficultyJSON[DrarimexFicheRandoData.DifficultyMaxValue.Value].AsInt;
                }
                lDiffBloc.SetInfos(lTypeValueAsString,
                    lBasicNotationSprite,
                    lNotationOffSprite,
                    lDifficultyValue,
                    pStyle.GetColor(FicheBaseStyle.FicheTextColor),
                    pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor),
                    maxValue);
            }
            catch
            {
                lDiffBloc.gameObject.SetActive(false);
            }
        }
        else
        {
            DestroyImmediate(lDiffBloc.gameObject);
        }
    }

    /// <summary>
    /// Needs both IsochroneModule and JourneyModule; without either, the tab is hidden,
    /// gotoAvailable is cleared and the journey fields stay unset. Otherwise it fills the address,
    /// one duration per transport profile and a distance.
    /// </summary>
    private void SetGoToTab()
    {
        GotoTab = RectTr.Find("Tabs/GotoTab").GetComponent<RectTransform>();

        if (!BaseApplication.GetModule<IsochroneModule>(out IsochroneModule lIsoMod) || !BaseApplication.GetModule<JourneyModule>(out JourneyModule lJouMod))
        {
            GotoTab.gameObject.SetActive(false);
            gotoAvailable = false;
            return;
        }

        RectTransform content = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
        Text txt = content.Find("Adresse/AddressText").GetComponent<Text>();
        // All three parts give two lines (address, then postal code and city); an address alone is
        // shown as is; with no address the whole address row is hidden, even when postal code and
        // city exist.
        if (!String.IsNullOrEmpty((string)CurrentData.ContentNode[DrarimexFicheRandoData.city.Value]) && !String.IsNullOrEmpty((string)CurrentData.ContentNode[DrarimexFicheRandoData.postal.Value]) && !String.IsNullOrEmpty((string)CurrentData.ContentNode[DrarimexFicheRandoData.address.Value]))
        {
            txt.text = (string)CurrentData.ContentNode[DrarimexFicheRandoData.address.Value] + "\n" + (string)CurrentData.ContentNode[DrarimexFicheRandoData.postal.Value] + " " + (string)CurrentData.ContentNode[DrarimexFicheRandoData.city.Value];
        }
        else if (!String.IsNullOrEmpty((string)CurrentData.ContentNode[DrarimexFicheRandoData.address.Value]))
        {
            txt.text = (string)CurrentData.ContentNode[DrarimexFicheRandoData.address.Value];
        }
        else
        {
            txt.transform.parent.gameObject.SetActive(false);
        }

        string duration;
        // A journey already cached by JourneyModule supplies the duration and is kept in the
        // profile's field for GotoButtonClicked. Otherwise the smallest isochrone time zone for
        // that profile is shown.
        if (lJouMod.JourneyAlreadyCalculated(CurrentData, TransportProfile.FootWalking, out walkJourney))
        {
            duration = Utils.SecondDurationToString(walkJourney.Duration);
        }
        else
        {
            duration = lIsoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.FootWalking, true);
        }
        content.Find("Distances/Walk/Value").GetComponent<Text>().text = duration;

        if (lJouMod.JourneyAlreadyCalculated(CurrentData, TransportProfile.CyclingRegular, out cycleJourney))
        {
            duration = Utils.SecondDurationToString(cycleJourney.Duration);
        }
        else
        {
            duration = lIsoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.CyclingRegular, true);
        }
        content.Find("Distances/Cycle/Value").GetComponent<Text>().text = duration;

        if (lJouMod.JourneyAlreadyCalculated(CurrentData, TransportProfile.DrivingCar, out carJourney))
        {
            duration = Utils.SecondDurationToString(carJourney.Duration);
        }
        else
        {
            duration = lIsoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.DrivingCar, true);
        }
        content.Find("Distances/Car/Value").GetComponent<Text>().text = duration;


        // Distance prefers a cached journey in the order car, cycle, walk, and falls back to the
        // smallest driving isochrone distance zone. Metres become km with any comma turned into a
        // dot, e.g. 4560 gives "4.6 km".
        if (carJourney.gameObject != null)
        {
            duration = (carJourney.Distance / 1000f).ToString("0.0 km").Replace(',', '.');
        }
        else if (cycleJourney.gameObject != null)
        {
            duration = (cycleJourney.Distance / 1000f).ToString("0.0 km").Replace(',', '.');
        }
        else if (walkJourney.gameObject != null)
        {
            duration = (walkJourney.Distance / 1000f).ToString("0.0 km").Replace(',', '.');
        }
        else
        {
            duration = lIsoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Distance, TransportProfile.DrivingCar, true);
        }
        content.Find("Distances/Distance/Value").GetComponent<Text>().text = duration;
    }

    #endregion

    /// <summary>
    /// Fades the card to alpha 1 over 0.3 seconds.
    /// </summary>
    public IEnumerator OnOpen()
    {
        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 1, false, 0);
        yield return lAnim.DoAnimation();
    }   

    /// <summary>
    /// With a simulation module, it waits frame by frame until the camera has left AlignWithTrack
    /// mode, then removes the simulationEnded handler and unsets this track. Afterwards it destroys
    /// the three journey objects and the card; any exception there is caught and ignored.
    /// </summary>
    public IEnumerator OnClose()
    {
        if (BaseApplication.GetModule<SimulationModuleV2>(out SimulationModuleV2 lMod))
        {
            while (BaseApplication.GetInstance().CameraMgr.Mode == CamMode.AlignWithTrack)
            {
                yield return null;
            }

            lMod.simulationEnded -= SimMod_simulationEnded;
            lMod.UnsetTrack(CurrentData);
        }

        try
        {
            Destroy(walkJourney.gameObject);
            Destroy(carJourney.gameObject);
            Destroy(cycleJourney.gameObject);
            Destroy(gameObject);

        }
        catch
        {
            
        }

    }

    /// <summary>
    /// Selection changes have no effect on this card.
    /// </summary>
    public void Select(DataNode pNode)
    {
        
    }

    public void Deselect(DataNode pNode)
    {
        
    }

    #region Style

    /// <summary>
    /// Applies the main, second, icon and go-to colors, plus sprites, to fixed child paths under
    /// the card, then styles the simulation controls. Every path must exist under RectTr, or
    /// GetComponent fails on the null Find result.
    /// </summary>
    void SetStyles()
    {
        Color lMainColor;
        Color lSecondColor;
        Color lIconColor;
        Color lGotoColor;
        lMainColor = currentStyle.GetColor(DrarimexFicheRandoStyle.mainColor);
        lSecondColor = currentStyle.GetColor(DrarimexFicheRandoStyle.secondColor);
        lIconColor = currentStyle.GetColor(DrarimexFicheRandoStyle.iconColor);
        lGotoColor = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);

        string lDescriptionTabPath = "Tabs/DescriptionTab/Viewport/DescriptionTabContent/";
        string lGotoTabPath = "Tabs/GotoTab/Viewport/GotoTabContent/";

        //Separator
        SetImageColorAndSprite("Separator", lSecondColor);

        //AnimatedBorders
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left", lMainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft", lMainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top", lMainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight", lMainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight/Right", lMainColor);

        //Goto Tab
        SetImageColorAndSprite(lGotoTabPath + "Distances/SeparatorLeft", lMainColor);
        SetImageColorAndSprite(lGotoTabPath + "Distances/SeparatorRight", lMainColor);
        SetImageColorAndSprite(lGotoTabPath + "Distances/Separator2", lMainColor);
        SetImageColorAndSprite(lGotoTabPath + "Distances/Separator3", lMainColor);
        SetImageColorAndSprite(lGotoTabPath + "Distances/Separator4", lMainColor);


        SetImageColorAndSprite(lDescriptionTabPath + "InfosLine/Separator", lMainColor);
        // The address icon uses the general icon color; the transport icons use the go-to color,
        // which GotoButtonClicked later switches between normal and selected.
        SetImageColorAndSprite(lGotoTabPath + "Adresse/IconAddress", lIconColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_addressIcon));
        SetImageColorAndSprite(lGotoTabPath + "Distances/Distance/Icon", lGotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_distanceIcon));
        SetImageColorAndSprite(lGotoTabPath + "Distances/Walk/Icon", lGotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_walkIcon));
        SetImageColorAndSprite(lGotoTabPath + "Distances/Cycle/Icon", lGotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_cycleIcon));
        SetImageColorAndSprite(lGotoTabPath + "Distances/Car/Icon", lGotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_carIcon));
        SetImageColorAndSprite(lGotoTabPath + "ViewButton/Icon", Color.white, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_QRIcon));
        SetImageColorAndSprite(lGotoTabPath + "ViewButton/Image", lMainColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_QRbg));

        //Description Tab
        SetImageColorAndSprite(lDescriptionTabPath + "InfosLine/DownloadButtons/PDFButton/Image", lMainColor, currentStyle.GetSprite(DrarimexFicheRandoStyle.pdfBgButton));
        SetImageColorAndSprite(lDescriptionTabPath + "InfosLine/DownloadButtons/GPXButton/Image", lMainColor, currentStyle.GetSprite(DrarimexFicheRandoStyle.pdfBgButton));
        SetImageColorAndSprite(lDescriptionTabPath + "InfosLine/DownloadButtons/PDFButton/Icon", Color.white, currentStyle.GetSprite(DrarimexFicheRandoStyle.pdfIcon));
        SetImageColorAndSprite(lDescriptionTabPath + "InfosLine/DownloadButtons/GPXButton/Icon", Color.white, currentStyle.GetSprite(DrarimexFicheRandoStyle.gpxIcon));

        //Simulation
        SetSimulationStyles();
    }

    /// <summary>
    /// Fills localized labels, including on the go-to tab when it is hidden. The three duration
    /// labels share one key, and the tab button labels are uppercased.
    /// </summary>
    void SetLanguage()
    {
        //Goto Tab
        GotoTab.Find("Viewport/GotoTabContent/ViewButton/Image/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Itinerary");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Distance/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Distance");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Walk/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Car/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_GotoDesc");
        RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Description").ToUpper();
        RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Goto").ToUpper();
    }

    /// <summary>
    /// Colors the Image at a path under the card; the sprite is replaced only when one is given, so
    /// calls without a sprite keep the existing sprite.
    /// </summary>
    void SetImageColorAndSprite(string path, Color pColor, Sprite pSprite = null)
    {
        Image pImage = RectTr.Find(path).GetComponent<Image>();
        pImage.color = pColor;
        if (pSprite != null)
        {
            pImage.sprite = pSprite;
        }
    }
    /// <summary>
    /// Base grid is 195×150 cells with 45×10 spacing and 3 columns. Exactly 4 blocks switch to 2
    /// columns (a 2×2 grid), and the narrow layout forces 1 column. Example: 5 blocks at full width
    /// give 3 columns, 4 give 2, and any count when narrow gives 1.
    /// </summary>
    private void UpdateGridParameters(bool isFull)
    {
        infosGridParam.cellSize = new Vector2(195, 150);
        infosGridParam.spacing = new Vector2(45, 10);
        infosGridParam.columnCount = 3;
        if (Description_IconGrid.childCount == 4)
        {
            infosGridParam.columnCount = 2;
        }
        if (!isFull)
        {
            infosGridParam.columnCount = 1;
        }
    }
    #endregion Style
}
