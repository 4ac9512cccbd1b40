/*
 * Builds and drives a slide-in detail panel for one data node, shown as a hiking track sheet. Init
 * places the panel one screen width to the right of the main dynamic menu, fills the title, info
 * rows, description block and QR codes from the node's JSON content, and frames the map camera.
 * When the node's map object is a Track, Init also feeds its points to the elevation chart and
 * registers the track with the simulation module. OnOpen slides the panel into place, and OnClose
 * slides it out, hides the map object, unregisters the track and destroys the panel. While it is
 * open, Update shows the play, pause and stop buttons according to the simulation state and camera
 * alignment, moves the chart pointer, and dismisses the one-time tutorial. Init must run before
 * OnOpen and Update, since they rely on RectTr, the buttons and CurrentData.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EvlalinRandoFiche : MonoBehaviour , IMenu<EvlalinRandoFicheStyle, EvlalinRandoFicheData>
{
    /// <summary>
    /// Style passed to Init; every sprite and color on the panel is read from it.
    /// </summary>
    private Style mCurrentStyle;
    
    /// <summary>
    /// Play, stop and pause buttons; Update overrides their visibility every frame.
    /// </summary>
    private RectTransform playButton;
    private RectTransform stopButton;
    private RectTransform pauseButton;

    private Chart mChart;

    /// <summary>
    /// Pointer over the elevation chart; reparented under the chart's GraphZone, so its anchored
    /// position is in chart coordinates.
    /// </summary>
    private RectTransform mGraphPointer;

    private Text mGraphPointer_Elevation;
    private Text mGraphPointer_Distance;

    /// <summary>
    /// Mask offsets used while the panel is open and no simulation runs; PlayClick uses the same y
    /// and w values with x set to 0.
    /// </summary>
    private readonly Vector4 OffsetViewCamBase = new Vector4(1f / 3f, 0.276041668f, 0.0f, 0.244791672f);

    public DataNode CurrentData { get; set; }

    public RectTransform RectTr { get; set; }

    public bool IsSelected { get; set; }
    /// <summary>
    /// The panel always reports itself as a popup.
    /// </summary>
    public bool IsPopup { get { return true; } }

    /// <param name="pDesc">Noeud liée à la fiche</param>
    /// <param name="pStyle">Style comprenant les paramètres d'affchage de la fiche</param>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        mCurrentStyle = pStyle;
        CurrentData = pDesc;

        RectTr = GetComponent<RectTransform>();

        // The panel takes the anchors and pivot of MainMenu/DynamicMenu under the main canvas, so
        // it covers the same area; that path must exist or GetComponent is called on null.
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTransform lParentRect = RectTr.parent.Find("MainMenu/DynamicMenu").GetComponent<RectTransform>();
        RectTr.anchorMin = lParentRect.anchorMin;
        RectTr.anchorMax = lParentRect.anchorMax;
        RectTr.pivot = lParentRect.pivot;
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
        // Starts one screen width to the right, off screen; OnOpen animates it back to the menu's
        // own position.
        RectTr.anchoredPosition3D = lParentRect.anchoredPosition3D + new Vector3(Screen.width, 0);

        // Sizes are set after the anchors are copied, so width and height match the menu rect
        // under those anchors.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lParentRect.rect.width);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lParentRect.rect.height);

        Color lLeftForegroundColor = mCurrentStyle.GetColor(EvlalinRandoFicheStyle.LeftForegroundColor);
        transform.Find("BgLeft").GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinRandoFicheStyle.LeftBackgroundColor);
        GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinRandoFicheStyle.BackgroundColor);

        // left part and title
        Text lTitle = transform.Find("BgLeft/Title").GetComponent<Text>();
        lTitle.text = CurrentData.Name;
        Utils.DisableMaskEffect(lTitle.rectTransform);

        // right part : description
        SetBloc(LanguageManager.GetValue("Fiche_Description"), "RightPart/Description", EvlalinRandoFicheData.DescriptionTrack, true);

        SetInfos("BgLeft/VerticalLayout/Duration", EvlalinRandoFicheStyle.TimeIcon, CurrentData.ContentNode[EvlalinRandoFicheData.Duration.Value].Value);
        // The unit is added only to a non-empty value, so a missing distance still leaves the row
        // empty and SetInfos hides it; for example "12.5" becomes "12.5 km".
        string lDistance = CurrentData.ContentNode[EvlalinRandoFicheData.Distance.Value].Value;
        if (!string.IsNullOrEmpty(lDistance))
        {
            lDistance = lDistance + " km";
        }
        SetInfos("BgLeft/VerticalLayout/Distance", EvlalinRandoFicheStyle.DistanceIcon, lDistance);
        // Difficulty and markup are objects, and their title child is shown; SimpleJSON's implicit
        // string conversion turns the nodes passed here and for trip type and elevation into text.
        SetInfos("BgLeft/VerticalLayout/Difficulty", EvlalinRandoFicheStyle.DifficultyIcon, CurrentData.ContentNode[EvlalinRandoFicheData.Difficulty.Value][EvlalinRandoFicheData.DifficultyTitle.Value]);
        SetInfos("BgLeft/VerticalLayout/Markup", EvlalinRandoFicheStyle.MarkupIcon, CurrentData.ContentNode[EvlalinRandoFicheData.Markup.Value][EvlalinRandoFicheData.MarkupTitle.Value].Value);
        SetInfos("BgLeft/VerticalLayout/TripType", EvlalinRandoFicheStyle.TripTypeIcon, CurrentData.ContentNode[EvlalinRandoFicheData.TripType.Value]);
        SetInfos("BgLeft/VerticalLayout/Elevation", EvlalinRandoFicheStyle.ElevationIcon, CurrentData.ContentNode[EvlalinRandoFicheData.Elevation.Value]);

        // PDF and GPX rows each show a QR code built from the string in that field, or stay hidden
        // when it is empty.
        SetQrCode("BgLeft/VerticalLayout/PDF", EvlalinRandoFicheStyle.PDFIcon, EvlalinRandoFicheData.PDF);
        SetQrCode("BgLeft/VerticalLayout/GPX", EvlalinRandoFicheStyle.GPXIcon, EvlalinRandoFicheData.GPX);

        // Camera view rects are set first; then the map object, if any, is shown and the camera
        // moved to its viewing position.
        BaseApplication.GetInstance().CameraMgr.SetRectView(new Rect(0.425f, 0.43f, 0.5f, 0.25f), new Rect(0, 0.43f, 1, 0.2f));
        if (pDesc.MapObject != null)
        {
            pDesc.MapObject.Show();
            BaseApplication.GetInstance().CameraMgr.SetPos(pDesc.MapObject.GetCamPositionToViewObject());
        }

        mChart = transform.Find("RightPart/Chart").GetComponent<Chart>();
        // Only a Track gets an elevation profile and is handed to the simulation module.
        if (CurrentData.MapObject != null && CurrentData.MapObject as Track != null)
        {
            TrackUtils lTrackUtils = new TrackUtils((CurrentData.MapObject as Track).Points);
            mChart.SetProfile(mCurrentStyle, lTrackUtils.track);
            SimulationModuleV2 lSimMod;
            if (BaseApplication.GetModule(out lSimMod))
            {
                lSimMod.SetTrack(CurrentData);
                // When the simulation ends, the handler returns the map mask to the base offsets.
                lSimMod.simulationEnded += SimMod_simulationEnded;               
            }
        }

        // The pointer stays hidden until SetGraphPointer shows it during playback.
        mGraphPointer = transform.Find("GraphPointer").GetComponent<RectTransform>();
        mGraphPointer.SetParent(mChart.GraphZone);
        mGraphPointer.gameObject.SetActive(false);
        Utils.DisableMaskEffect(mChart.GetComponent<RectTransform>());

        mGraphPointer_Elevation = mGraphPointer.Find("BgElevationText/ElevationText").GetComponent<Text>();
        mGraphPointer_Distance = mGraphPointer.Find("BgDistanceText/DistanceText").GetComponent<Text>();

        playButton = transform.Find("RightPart/StartSimulation").GetComponent<RectTransform>();
        playButton.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.PlayIcon);
        Utils.DisableMaskEffect(playButton);
        playButton.GetComponent<Button>().onClick.AddListener(PlayClick);
        playButton.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Simulation_start");
        // The play button starts visible only for tracks; from then on Update decides.
        playButton.gameObject.SetActive(pDesc.MapObject != null && pDesc.MapObject as Track != null);

        pauseButton = transform.Find("RightPart/PauseSimulation").GetComponent<RectTransform>();
        pauseButton.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.PauseIcon);
        Utils.DisableMaskEffect(pauseButton);
        pauseButton.GetComponent<Button>().onClick.AddListener(PauseClick);
        // The pause button starts in its "pause" state; PauseClick and StopClick switch its icon
        // and label.
        pauseButton.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Simulation_pause");

        stopButton = transform.Find("RightPart/StopSimulation").GetComponent<RectTransform>();
        stopButton.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.StopIcon);
        Utils.DisableMaskEffect(stopButton);
        stopButton.GetComponent<Button>().onClick.AddListener(StopClick);
        stopButton.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Simulation_stop");

        // Tutorial image, hidden until the first pause.
        Tuto = transform.Find("TutoTurnAround");
        Tuto.GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.TutoIcon);
        Tuto.gameObject.SetActive(false);
        Utils.DisableMaskEffect(Tuto.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Restores the base mask when the simulation module reports the end of a run.
    /// </summary>
    private void SimMod_simulationEnded(object sender, System.EventArgs e)
    {
        (BaseApplication.GetInstance().MenuMgr as EvlalinMenuManager).SetMaskToViewMap(OffsetViewCamBase, false, 0.5f);

    }

    /// <summary>
    /// Narrows the camera view before playing: x = 0, y = w = 0.244791672, width = 1 - 0 - 0 = 1,
    /// height = 1 - 0.276041668 - 0.244791672 - 0.15 ≈ 0.3292.
    /// </summary>
    private void PlayClick()
    {
        SimulationModuleV2 lSimMode;
        if (BaseApplication.GetModule(out lSimMode))
        {
            Vector4 lOffsetCam = new Vector4(0, 0.276041668f, 0, 0.244791672f);
            Rect lViewRect = new Rect(lOffsetCam.x, lOffsetCam.w, 1 - lOffsetCam.z - lOffsetCam.x, 1 - lOffsetCam.y - lOffsetCam.w - (15f / 100));
            BaseApplication.GetInstance().CameraMgr.SetRectView(lViewRect);
            lSimMode.Play();
            (BaseApplication.GetInstance().MenuMgr as EvlalinMenuManager).SetMaskToViewMap(lOffsetCam, true, 0.5f);
        }
    }

    /// <summary>
    /// After stopping, the pause button is set back to its "pause" icon and label, so a later run
    /// does not start showing "resume".
    /// </summary>
    private void StopClick()
    {
        SimulationModuleV2 lSimMode;
        if (BaseApplication.GetModule(out lSimMode))
        {
            lSimMode.Stop();
            (BaseApplication.GetInstance().MenuMgr as EvlalinMenuManager).SetMaskToViewMap(OffsetViewCamBase, false, 0.5f);
            pauseButton.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.PauseIcon);
            pauseButton.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Simulation_pause");
        }
    }

    /// <summary>
    /// Toggles on the module's Paused flag; pausing swaps the button to play icon and "resume"
    /// text, resuming swaps it back.
    /// </summary>
    private void PauseClick()
    {
        SimulationModuleV2 lSimMode;

        if (BaseApplication.GetModule(out lSimMode))
        {
            if (lSimMode.Paused)
            {
                lSimMode.Play();
                pauseButton.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.PauseIcon);
                pauseButton.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Simulation_pause");
            }
            else
            {
                lSimMode.Pause();
                pauseButton.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.PlayIcon);
                pauseButton.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Simulation_resume");
                // The tutorial appears on the first pause only, and its display time is recorded
                // for the dismissal delay in Update.
                if (!tutoHasBeenDisplayed)
                {
                    Tuto.gameObject.SetActive(true);
                    lStartTime = Time.time;
                    tutoHasBeenDisplayed = true;
                }
            }
        }
    }

    private Transform Tuto;

    /// <summary>
    /// Set once and never reset, so each panel instance shows the tutorial at most once.
    /// </summary>
    bool tutoHasBeenDisplayed = false;

    /// <summary>
    /// Time.time when the tutorial was shown.
    /// </summary>
    float lStartTime;

    private void Update()
    {
        if (tutoHasBeenDisplayed)
        {
            if (Tuto.gameObject.activeSelf)
            {
                // Touches and clicks in the first half second after the tutorial appears are
                // ignored; any touch or left click after that hides it.
                if (Time.time - lStartTime > .5f)
                {
                    if (BaseApplication.GetInstance().TouchMng.touchCount != 0 || Input.GetMouseButtonDown(0))
                    {
                        Tuto.gameObject.SetActive(false);
                    }
                }
            }
        }
        SimulationModuleV2 lSimulationMod;

        // Buttons are driven by the simulation only when the module exists and the node's map
        // object is a Track.
        if (BaseApplication.GetModule(out lSimulationMod)
            && playButton != null && stopButton != null
            && CurrentData.MapObject != null
            && CurrentData.MapObject as Track != null
            )
        {
            bool lIsCamMovemnetOver = BaseApplication.GetInstance().CameraMgr.alignmentCompleted;
            // Buttons stay hidden while the camera is still aligning; once it is done, play shows
            // when idle, and stop and pause show during playback.
            playButton.gameObject.SetActive(!lSimulationMod.isPlaying & lIsCamMovemnetOver);
            stopButton.gameObject.SetActive(lSimulationMod.isPlaying & lIsCamMovemnetOver);
            pauseButton.gameObject.SetActive(lSimulationMod.isPlaying & lIsCamMovemnetOver);
            if (lSimulationMod.isPlaying & lIsCamMovemnetOver)
            {
                SetGraphPointer(lSimulationMod);
            }
            else
            {
                mGraphPointer.gameObject.SetActive(false);
            }

            // When idle, the viewer position follows the camera's center on the map; during
            // playback it is set to zero with the flag true.
            if (!lSimulationMod.isPlaying)
            {
                Vector3 lCamCenterOnMap = BaseApplication.GetInstance().CameraMgr.CamCenterOnMap();
                BaseApplication.GetInstance().SetViewerPosition(lCamCenterOnMap, false);
            }
            else
            {
                BaseApplication.GetInstance().SetViewerPosition(Vector2.zero, true);
            }
        }
        else
        {
            // Without a simulation module or a track, all three buttons are hidden.
            playButton.gameObject.SetActive(false);
            stopButton.gameObject.SetActive(false);
            pauseButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the simulation's animation fraction to a point on the chart curve; a zero vector is
    /// treated as no point and hides the pointer.
    /// </summary>
    private void SetGraphPointer(SimulationModuleV2 simMod)
    {
        Vector2 posOnCurve = mChart.GetPointPositionOnCurve(simMod.animationFrac);
        mGraphPointer.gameObject.SetActive(posOnCurve != Vector2.zero);
        mGraphPointer.anchoredPosition3D = posOnCurve;
        // Custom formats keep the unit letters literal: 1234.6 gives "1235 m" and 3.46 gives "3.5
        // km".
        mGraphPointer_Elevation.text = simMod.CurrentElevation.ToString("0 m");
        mGraphPointer_Distance.text = simMod.CoveredDistanceInKilometers.ToString("0.0 km");
    }

    /// <summary>
    /// Permet d'afficher une info dans la fiche.
    /// </summary>
    /// <param name="pTrGrpPath">Chemin d'accés au transform pour la catégorie</param>
    /// <param name="pIcon">Icône liée à la catégorie</param>
    /// <param name="text">texte lié à la catégorie</param>
    private void SetInfos(string pTrGrpPath, EvlalinRandoFicheStyle pIcon, string text)
    {
        // The row must exist at this path; an empty or null text hides it instead of filling it.
        Transform lTrGroupeInfo = transform.Find(pTrGrpPath);

        if (!string.IsNullOrEmpty(text))
        {
            lTrGroupeInfo.gameObject.SetActive(true);
            lTrGroupeInfo.GetComponent<Image>().sprite = mCurrentStyle.GetSprite(pIcon);
            lTrGroupeInfo.GetComponentInChildren<Text>().text = text;
        }
        else
        {
            lTrGroupeInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Permet de remplir un bloc bloc de description
    /// </summary>
    /// <param name="pTitle">Le nom/titre du bloc (affiché en gras).</param>
    /// <param name="lGoPath">Path vers le bloc dans la fiche.</param>
    /// <param name="data">champs de donnée correspondant dans le noeud</param>
    /// <param name="pIsSimpleText">Est ce que la donnée est un texte simple ou un tableau de données?</param>
    private void SetBloc(string pTitle, string lGoPath, EvlalinRandoFicheData data, bool pIsSimpleText = false)
    {
        // As simple text, the block holds one entry, the node's value; otherwise it holds one
        // entry per child of the node, in order.
        EvlalinBloc lBloc = transform.Find(lGoPath).GetComponent<EvlalinBloc>();
        SimpleJSON.JSONNode lNode = CurrentData.ContentNode[data.Value];
        if (lNode != null)
         {
             string[] lDatas = new string[] { lNode.Value };
             if (!pIsSimpleText)
             {
                 lDatas = new string[lNode.Count];
                 for (int i = 0; i < lNode.Count; i++)
                 {
                     lDatas[i] = lNode[i].Value;
                 }
             }
             lBloc.SetValues(pTitle, lDatas, null, mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.DotColor), mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.TitleColor));
             // The block is hidden when there are no entries or only one empty entry, for example
             // an empty description string.
             if (lDatas.Length == 0 || (lDatas.Length == 1 && string.IsNullOrEmpty(lDatas[0])))
             {
                 lBloc.gameObject.SetActive(false);
             }
             // Forces the layout to rebuild at once so the block's size is right in the same
             // frame.
             LayoutRebuilder.ForceRebuildLayoutImmediate(lBloc.transform as RectTransform);
         }
         else
         {
             lBloc.gameObject.SetActive(false);
         }
        
    }

    /// <summary>
    /// Permet de déclarer une icone/qrcode dans la fiche
    /// </summary>
    /// <param name="refPath">chemin d'accés de la racine de la zone contenant les infos à afficher</param>
    /// <param name="icon">style utilisé pour l'icône</param>
    /// <param name="data">données liées au QRCode à afficher</param>
    private void SetQrCode(string refPath, EvlalinRandoFicheStyle icon, EvlalinRandoFicheData data)
    {
        // Icon and QR background are styled first; the QR code is generated at 512 from the
        // field's string with the style's QR colors, or the whole row is hidden when the field is
        // empty.
        Transform lQrFolder = transform.Find(refPath);
        lQrFolder.Find("Icon").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(icon);
        Image lQrImage = lQrFolder.Find("QRCode").GetComponent<Image>();

        Image background = lQrFolder.Find("QRCode_Bg").GetComponent<Image>();
        background.sprite = mCurrentStyle.GetSprite(EvlalinRandoFicheStyle.QrBackgroundIcon);
        background.color = mCurrentStyle.GetColor(EvlalinRandoFicheStyle.QrBackground);
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[data.Value]))
        {
            string lFilePath = CurrentData.ContentNode[data.Value];
            lQrImage.sprite = Utils.StringToQRCode(lFilePath, mCurrentStyle.GetColor(EvlalinRandoFicheStyle.QrBackground), mCurrentStyle.GetColor(EvlalinRandoFicheStyle.QrForeground), 512);
            lQrFolder.gameObject.SetActive(true);
        }
        else
        {
            lQrFolder.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The first mask call uses 0 as its last argument, setting (1, 1, 1, 0) at once before moving
    /// to the base offsets; the panel then slides from its off-screen start to the dynamic menu's
    /// position in 0.2.
    /// </summary>
    public IEnumerator OnOpen()
    {
        (BaseApplication.GetInstance().MenuMgr as EvlalinMenuManager).SetMaskToViewMap(new Vector4(1, 1, 1, 0), false, 0);
        (BaseApplication.GetInstance().MenuMgr as EvlalinMenuManager).SetMaskToViewMap(OffsetViewCamBase, false, 0.5f);

        Vector3 pos = RectTr.parent.Find("MainMenu/DynamicMenu").GetComponent<RectTransform>().anchoredPosition3D;
        UIAnim_GoToPosition lAnim = new UIAnim_GoToPosition(0.2f, RectTr, pos, InterpolationType.Lerp, 0);
        yield return lAnim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        // Stops any coroutine still running on this panel before the closing animation starts.
        this.StopAllCoroutines();


        (BaseApplication.GetInstance().MenuMgr as EvlalinMenuManager).SetMaskToViewMap(Vector4.one, false, 0.5f);

        // Slides one screen width to the right of where the panel is now.
        UIAnim_GoToPosition lAnim = new UIAnim_GoToPosition(0.2f, RectTr, RectTr.anchoredPosition3D + new Vector3(Screen.width, 0), InterpolationType.Lerp, 0);
        yield return lAnim.DoAnimation();

        // Cleanup runs after the slide-out, so the map object stays visible while the panel
        // leaves.
        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.Hide();
            SimulationModuleV2 lSimulationMod;
            if(BaseApplication.GetModule(out lSimulationMod))
            {
                lSimulationMod.UnsetTrack(CurrentData);
            }
        }

        BaseApplication.GetInstance().SetViewerPosition(Vector3.zero, true);        

        // The panel destroys its own GameObject; it is not reused.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Selection is not used by this panel; both methods are empty.
    /// </summary>
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
