/*
 * Drives a two-season, multi-language side menu: a home screen with a season toggle and a
 * first-level menu, and a tabbed menu panel for deeper pages. Every navigation goes through
 * NavigateTo, which starts the NavigatingTo coroutine. That coroutine updates the home/menu
 * switch, moves the camera, follows redirects, opens popups or updates the tabs, and then
 * refreshes which 3D objects are shown. Awake caches the child objects, and Setup must run after
 * it to wire buttons, apply styles and build one TabControl per season child and language.
 * Show/hide of the menu and of the mobility panel share the menuVisible and mobilityVisible flags,
 * which decide where the compass and weather modules are placed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class JalrobexMenuManager : MenuManager
{
    /// <summary>
    /// Tracks whether the home and menu panels are on screen. It is flipped by ShowHideClicked and
    /// read by UpdateModulesPositions to size the compass.
    /// </summary>
    private bool menuVisible = true;
    /// <summary>
    /// Tracks whether the mobility panel is shown. It is set from the MobilityModule activation on
    /// the first UpdateModulesPositions call, and afterwards by the callback registered in Setup.
    /// </summary>
    private bool mobilityVisible = false;
    /// <summary>
    /// The animation group for the last show/hide toggle. Its isAnimated flag is used to ignore
    /// clicks while a slide is still running.
    /// </summary>
    private UIAnim_Group lGrp = new UIAnim_Group(false);

    /// <summary>
    /// The running compass/weather repositioning coroutine, kept so that a new request can stop it
    /// before starting another.
    /// </summary>
    private Coroutine modulePosAnim;

    private RectTransform LanguageMenu;
    /// <summary>
    /// Maps each language button, including the template and its clones, to the language code it
    /// selects.
    /// </summary>
    private Dictionary<Button, string> LanguageByButton = new Dictionary<Button, string>();
    private Button InvisibleButton;
    /// <summary>
    /// The running expand/collapse animation of the language menu. It is stopped before a new one
    /// starts so the two size animations never fight.
    /// </summary>
    private Coroutine languageCoroutine;

    /// <summary>
    /// Holds one TabControl per season child node that has children, for every configured language.
    /// It is filled once in Setup and filtered by season and language when used.
    /// </summary>
    private List<TabControl> mTabs = new List<TabControl>();

    private GameObject header;
    private GameObject home;
    private GameObject tabs;
    private GameObject navigation;
    private GameObject menu;
    private RectTransform firstMenu;
    private Image startButton;
    private RectTransform partnersMask;
    private Transform partnersButton;
    private Image Logo;

    private UIOnOffToggle SeasonToggl;

    public RectTransform ButtonsZone;
    public RectTransform PanelZone;
    public RectTransform MenuGlobal;
    public RectTransform HomeRT;
    public RectTransform SwitchButton;

    /// <summary>
    /// The toggle's "on" state means winter. The world mode and logo follow the season, and the
    /// user is sent back to the root because pages of the other season no longer apply.
    /// </summary>
    private void SeasonToggl_ValueChanged(object sender, EventArgs e)
    {
        Season.selectedSeason = SeasonToggl.IsOn ? SeasonEnum.WINTER : SeasonEnum.SUMMER;
        BaseApplication.GetInstance().WorldMng.SetMode(SeasonToggl.IsOn ? VeryTopWorldManager.WorldMode3D.WINTER : VeryTopWorldManager.WorldMode3D.SUMMER);
        UpdateLogoWithSeason();
        NavigateTo("/");
    }

    void OnStartClick()
    {
        // First throws when no tab matches the current season and language. The start button
        // therefore needs at least one such tab, which Setup only creates for season children that
        // have children of their own.
        TabControl lFirstTab = mTabs.First(tab => tab.AssociatedSeason == Season.selectedSeason && tab.Language == LanguageManager.CurrentLanguage);
        NavigateTo(lFirstTab.RefData.Url);
    }

    void GoBack()
    {
        // Drops the last path segment, e.g. "/ete/ski/piste" becomes "/ete/ski". For a one-segment
        // url such as "/ete" the index is 0, so the result is "", which NavigatingTo turns into
        // "/".
        NavigateTo(CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/')));
    }

    IEnumerator HandleHome(string url)
    {
        if (url.StartsWith("/webcam"))
            yield break;

        DataNode lNode = DataManager.GetInstance().GetNode(url);

        if (lNode != null && IsPopupMenu(lNode))
            yield break;

        menu.SetActive(true);

        // This holds whether home was visible before this call. It differs from activeHome only
        // when switching between the root and any other page, and only then does the slide
        // animation run.
        bool lHasChangedHome = home.activeSelf;
        bool activeHome = url == "/";

        if (activeHome)
        {
            // Home must be active before the slide-in, otherwise the animation would move an
            // invisible panel.
            home.SetActive(activeHome);

            SimpleListMenu.ClearSavePosition();
        }


        if (lHasChangedHome != activeHome)
        {
            //Animation in / out
            RectTransform lRT = home.GetComponent<RectTransform>();
            // Resetting to zero first makes the panel's width measurable from a known position.
            // The default case slides home out to -width. When entering home, the start and end
            // are swapped so it slides in from -width to 0.
            lRT.anchoredPosition3D = Vector3.zero;
            Vector3 lVec = new Vector3(-lRT.rect.width, 0, 0);

            if (activeHome)
            {
                lRT.anchoredPosition3D = lVec;
                lVec = Vector3.zero;
            }
            UIAnim_GoToPosition lPosAnim = new UIAnim_GoToPosition(0.2f, lRT, lVec, InterpolationType.Lerp, 0);

            yield return StartCoroutine(lPosAnim.DoAnimation());
        }

        if (activeHome)
        {
            // The first-level menu is rebuilt on every return to the root, so it reflects the
            // currently selected season.
            yield return StartCoroutine(SetFirstMenu());
        }

        // The HideMenu module flag overrides both panels. When it is set, neither home nor menu
        // stays visible after the transition.
        bool hideMenu = ConfigurationManager.GetModuleActivation("HideMenu");
        home.SetActive(activeHome && !hideMenu);
        menu.SetActive(!activeHome && !hideMenu);
    }



    IEnumerator SetFirstMenu()
    {
        // Old entries are destroyed first, so repeated visits to the root do not stack duplicate
        // menus.
        ClearFirstMenu();

        // The season root node is chosen from the selected season. If that node is missing, the
        // first menu simply stays empty.
        string mainUrl = Season.selectedSeason == SeasonEnum.WINTER ? "/hiver" : "/ete";
        DataNode lSeasonNode = DataManager.GetInstance().GetNode(mainUrl);
        if (lSeasonNode == null)
            yield break;

        foreach (DataNode node in lSeasonNode.Children)
        {
            string lTemplate = node.Behaviour.MenuItemTemplate;
            // Plain items at this level are drawn with the dedicated first-menu template. Other
            // templates are kept as configured.
            if (lTemplate == "SimpleMenuItem")
                lTemplate = "FirstMenuItem";

            IMenu<InfosEnum, InfosEnum> lCurrentMenu = CreateFirstMenu(node, firstMenu, lTemplate, node.Behaviour.MenuItemStyle);
            if (lCurrentMenu != null)
                yield return StartCoroutine(lCurrentMenu.OnOpen());
        }
    }

    void ClearFirstMenu()
    {
        // The children are captured in an array before any Destroy call, so the destroy loop works
        // on a fixed set regardless of when Unity actually removes the objects.
        GameObject[] lTodestroy = new GameObject[firstMenu.childCount];
        for (int i = 0; i < firstMenu.childCount; i++)
        {
            lTodestroy[i] = firstMenu.GetChild(i).gameObject;
        }
        for (int i = 0; i < lTodestroy.Length; i++)
        {
            Destroy(lTodestroy[i]);
        }
    }


    IEnumerator UpdateTabs(string url)
    {
        // The second OrderByDescending becomes the primary key, and because LINQ ordering is
        // stable, the first becomes the secondary key. The result puts active tabs first and,
        // within each group, tabs of the selected season first. Each tab's UpdateData finishes
        // before the next one starts.
        TabControl[] lTabs = mTabs.OrderByDescending(tab => tab.AssociatedSeason == Season.selectedSeason).OrderByDescending(tab => tab.IsActive).ToArray();
        for (int i = 0; i < lTabs.Length; i++)
            yield return StartCoroutine(lTabs[i].UpdateData(url));
    }

    private TabControl CreateTab(DataNode pNode, string pLanguage)
    {
        TabControl lTabControl = Utils.CreateObjectWithComponent<TabControl>("TabControl");
        lTabControl.Init(pNode, pLanguage, this);
        return lTabControl;
    }

    /// <summary>
    /// Shortens CurrentUrl by one segment without navigating, so no tabs, camera or 3D objects are
    /// refreshed. CurrentUrl needs a '/', because LastIndexOf returns -1 otherwise and Substring
    /// throws.
    /// </summary>
    public void FakeBack()
    {
        CurrentUrl = CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/'));
    }

    /// <summary>
    /// These lookups run before Setup and are used by it. Renaming any of these hierarchy paths
    /// makes Find return null and breaks the later calls.
    /// </summary>
    void Awake()
    {
        home = transform.Find("Home").gameObject;

        tabs = transform.Find("Menu/Tabs").gameObject;

        header = transform.Find("Menu/Header").gameObject;

        navigation = transform.Find("Menu/NavigationButtons").gameObject;

        startButton = transform.Find("Home/Start").GetComponent<Image>();
        menu = transform.Find("Menu").gameObject;

        firstMenu = transform.Find("Home/FirstMenu").GetComponent<RectTransform>();

        partnersMask = transform.Find("Home/PartnersPart/PartnersMask").GetComponent<RectTransform>();

        partnersButton = transform.Find("Home/PartnersPart/PartnersButton");

        Logo = transform.Find("Home/LogoMask/Logo").GetComponent<Image>();

        SeasonToggl = transform.Find("Home/SeasonToggle").GetComponent<UIOnOffToggle>();
    }

    public override void Setup()
    {
        // Clearing CurrentUrl keeps UpdateLanguage, which SetStyles calls, from navigating during
        // setup.
        CurrentUrl = "";
        //Menu Parametering
        MenuGlobal = (RectTransform)transform.Find("Menu");
        HomeRT = (RectTransform)transform.Find("Home");
        SwitchButton = (RectTransform)transform.Find("ShowHideButton");

        startButton.GetComponent<Button>().onClick.AddListener(() => { OnStartClick(); });

        navigation.transform.Find("HomeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            BaseApplication.GetInstance().MenuMgr.NavigateTo("/");
        });

        navigation.transform.Find("BackButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            GoBack();
        });

        SeasonToggl.ValueChanged += SeasonToggl_ValueChanged;

        transform.Find("ShowHideButton").GetComponent<Button>().onClick.AddListener(ShowHideClicked);

        SetStyles();

        // ButtonsZone and PanelZone are only assigned here, after SetStyles. Update and
        // MaxHeightForPannel rely on them being set.
        ButtonsZone = transform.Find("Menu/TabsButtons").GetComponent<RectTransform>();
        PanelZone = transform.Find("Menu/Tabs").GetComponent<RectTransform>();

        DataNode lSummerNode = DataManager.GetInstance().GetNode("ete", LanguageManager.CurrentLanguage);
        DataNode lWinterNode = DataManager.GetInstance().GetNode("hiver", LanguageManager.CurrentLanguage);

        // The season toggle is shown only when both seasons have at least one child in the current
        // language. Otherwise switching would lead to an empty season.
        if (lSummerNode == null || lSummerNode.Children.Count == 0 || lWinterNode == null || lWinterNode.Children.Count == 0)
            SeasonToggl.gameObject.SetActive(false);


        List<string> lLanguages = ConfigurationManager.GetLanguages();
        for (int i = 0; i < lLanguages.Count; i++)
        {
            // Tabs are built for every configured language, not just the current one. TabControl
            // filters by its own Language, so changing language later needs no rebuild.
            lSummerNode = DataManager.GetInstance().GetNode("ete", lLanguages[i]);
            lWinterNode = DataManager.GetInstance().GetNode("hiver", lLanguages[i]);

            List<DataNode> lSeasonNodes = new List<DataNode>();
            if (lSummerNode != null)
                lSeasonNodes.AddRange(lSummerNode.Children);
            if (lWinterNode != null)
                lSeasonNodes.AddRange(lWinterNode.Children);

            for (int j = 0; j < lSeasonNodes.Count; j++)
            {
                if (lSeasonNodes[j].Children.Count != 0)
                    mTabs.Add(CreateTab(lSeasonNodes[j], lLanguages[i]));
            }
        }

        // Lets the mobility module report its panel's visibility, so the compass and weather
        // modules can be moved around it.
        Jalrobex_Mobility.OnHideShowMobility = MobilityShowHide;
    }

    void ShowHideClicked()
    {
        if (lGrp.isAnimated)
            return; //No Need to update, animation still running

        //Launch Animation        
        lGrp = new UIAnim_Group(false);
        // Hiding moves home and menu 500 units left, brings the switch button to x 0 and turns its
        // arrow 180 degrees. Showing reverses each of these.
        if (menuVisible)
        {
            lGrp.AddAnimation(new UIAnim_GoToPosition(0.3f, HomeRT, new Vector3(-500, 0), InterpolationType.Lerp, 0));
            lGrp.AddAnimation(new UIAnim_GoToPosition(0.3f, MenuGlobal, new Vector3(-500, 0), InterpolationType.Lerp, 0));
            lGrp.AddAnimation(new UIAnim_GoToPosition(0.3f, SwitchButton, new Vector3(0, 0), InterpolationType.Lerp, 0));
            lGrp.AddAnimation(new UIAnim_Rotation(0.3f, (RectTransform)SwitchButton.GetChild(0), new Vector3(0, 0, 180), InterpolationType.Lerp, 0));
        }
        else
        {
            lGrp.AddAnimation(new UIAnim_GoToPosition(0.3f, HomeRT, new Vector3(0, 0, 0), InterpolationType.Lerp, 0));
            lGrp.AddAnimation(new UIAnim_GoToPosition(0.3f, MenuGlobal, new Vector3(0, 0, 0), InterpolationType.Lerp, 0));
            lGrp.AddAnimation(new UIAnim_GoToPosition(0.3f, SwitchButton, new Vector3(500, 0), InterpolationType.Lerp, 0));
            lGrp.AddAnimation(new UIAnim_Rotation(0.3f, (RectTransform)SwitchButton.GetChild(0), new Vector3(0, 0, 0), InterpolationType.Lerp, 0));
        }
        // The flag is flipped before UpdateModulesPositions so that the compass target is computed
        // from the new visibility.
        menuVisible = !menuVisible;

        UpdateModulesPositions();
        StartCoroutine(lGrp.DoAnimation());
    }

    private void MobilityShowHide(bool visible)
    {
        mobilityVisible = visible;
        UpdateModulesPositions();
    }

    public void UpdateModulesPositions(bool isFirst = false)
    {
        // On the first call, the mobility state comes from configuration, and the show/hide button
        // exists only when the mobility module is active.
        if (isFirst)
        {
            mobilityVisible = ConfigurationManager.GetModuleActivation("MobilityModule");
            SwitchButton.gameObject.SetActive(mobilityVisible);
        }

        if (modulePosAnim != null)
            StopCoroutine(modulePosAnim);

        UIAnim_Group lShowHideModuleAnimationGroup = new UIAnim_Group(false);

        DynamicCompassModule dc;
        if (BaseApplication.GetModule(out dc))
        {
            Rect target = dc.displayRect;
            // The menu and the mobility panel each take 500 of the 1920-wide strip. With both
            // visible, the compass gets x 500 and width 1920 - 1000 = 920. With only the menu
            // visible, it gets x 500 and width 1420. With only mobility, it gets x 0 and width
            // 1420. With neither, it gets the full 1920.
            if (!menuVisible && !mobilityVisible)
                target = new Rect(0, 0, 1920, 75);
            else if (menuVisible && mobilityVisible)
                target = new Rect(500, 0, 920, 75);
            else if (menuVisible && !mobilityVisible)
                target = new Rect(500, 0, 1420, 75);
            else if (!menuVisible && mobilityVisible)
                target = new Rect(0, 0, 1420, 75);
            //create a coroutine that animate the displayRect of the CompasModule to the target displayRect
            lShowHideModuleAnimationGroup.AddAnimation(new UIAnim_CallCoroutine(SwitchCompass(target, 0.3f), false));
        }

        WeatherModule wm;
        if (BaseApplication.GetModule(out wm))
        {
            // The weather menu shifts 500 left when the mobility panel is shown, and returns to 0
            // when it is hidden.
            if (mobilityVisible)
            {
                lShowHideModuleAnimationGroup.AddAnimation(new UIAnim_GoToPosition(0.3f, wm.Menu, new Vector3(-500, 0), InterpolationType.Lerp, 0));

            }
            else
            {
                lShowHideModuleAnimationGroup.AddAnimation(new UIAnim_GoToPosition(0.3f, wm.Menu, new Vector3(0, 0), InterpolationType.Lerp, 0));
            }
        }

        modulePosAnim = StartCoroutine(lShowHideModuleAnimationGroup.DoAnimation());
    }

    private IEnumerator SwitchCompass(Rect target, float animDuration)
    {
        DynamicCompassModule dc;
        if (!BaseApplication.GetModule<DynamicCompassModule>(out dc))
            yield break;
        Rect start = dc.displayRect;
        float time = 0f;
        float startTime = Time.time;

        // The time is normalised to 0..1 over animDuration. For example, 0.15 s into a 0.3 s
        // animation gives 0.5, so a width going from 1420 to 920 is drawn at 1170.
        while (time <= 1)
        {
            time = (Time.time - startTime) / animDuration;

            Rect r = new Rect();
            r.x = Mathf.Lerp(start.x, target.x, time);
            r.y = Mathf.Lerp(start.y, target.y, time);
            r.width = Mathf.Lerp(start.width, target.width, time);
            r.height = Mathf.Lerp(start.height, target.height, time);
            dc.SetGeometry(r);
            yield return null;
        }

        // The loop exits once time passes 1, so this last call places the compass exactly on the
        // target rectangle.
        dc.SetGeometry(target);
    }


    private void UpdateSizesAndVisibility()
    {
        int tabButtonsCount = 0;

        // Only active tab buttons are counted. A single button gives nothing to choose between, so
        // the bar is hidden unless more than one is active.
        for (int i = 0; i < ButtonsZone.childCount; i++)
            tabButtonsCount += ButtonsZone.GetChild(i).gameObject.activeSelf ? 1 : 0;

        ButtonsZone.gameObject.SetActive(tabButtonsCount > 1);

        if (mTabs != null)
        {
            Transform lActiveTab = null;
            // The last active child wins. The tabs container is then given that child's height, so
            // the panel fits the visible tab.
            for (int i = 0; i < tabs.transform.childCount; i++)
            {
                if (tabs.transform.GetChild(i).gameObject.activeSelf)
                    lActiveTab = tabs.transform.GetChild(i);
            }

            if (lActiveTab != null)
                tabs.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lActiveTab.GetComponent<RectTransform>().rect.height);
        }

        // Forces the layout to recompute in the same frame, so the size changes above take effect
        // before rendering.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Menu").GetComponent<RectTransform>());
    }

    public override void UpdateLanguage()
    {
        transform.Find("Home/SeasonToggle/Summer").GetComponent<Text>().text = LanguageManager.GetValue("Main_Summer").ToUpper();
        transform.Find("Home/SeasonToggle/Winter").GetComponent<Text>().text = LanguageManager.GetValue("Main_Winter").ToUpper();
        transform.Find("Menu/NavigationButtons/HomeButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Main_Home");
        transform.Find("Menu/NavigationButtons/BackButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Main_Back");

        // Re-navigating to the current url reloads the page content in the new language. An empty
        // url means setup is still running, so nothing is navigated.
        if (!string.IsNullOrEmpty(CurrentUrl))
            NavigateTo(CurrentUrl);
    }


    protected void Update()
    {
        base.Update();
        UpdateSizesAndVisibility();
        // Tab sizes are only recomputed while a navigation is running, when tab content can
        // change.
        UpdateTabControlSize();
    }

    void UpdateTabControlSize()
    {
        if (navigating)
        {
            for (int i = 0; i < mTabs.Count; i++)
            {
                mTabs[i].UpdateSizes();
            }
        }
    }

    private void SetLanguageMenu()
    {
        LanguageMenu = transform.Find("LanguageSelector").GetComponent<RectTransform>();
        List<string> pLanguagesList = ConfigurationManager.GetLanguages();

        // With one language or none there is nothing to choose, so the selector is hidden and no
        // buttons are built.
        if (pLanguagesList.Count <= 1)
        {
            LanguageMenu.gameObject.SetActive(false);
            return;
        }

        LanguageMenu.gameObject.SetActive(true);

        Style lStyle = Style.GetStyle("JalrobexMenu");
        LanguageMenu.anchoredPosition3D = (Vector3)lStyle.GetVec2(JalrobexMenuStyle.LanguageBlocPosition);

        // Set the size for the language menu
        LanguageMenu.transform.Find("Languages").GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pLanguagesList.Count * 120);
        // The invisible button covers the collapsed selector, and clicking it expands the language
        // list.
        InvisibleButton = LanguageMenu.transform.Find("InvisibleButton").GetComponent<Button>();
        InvisibleButton.onClick.AddListener(OpenLanguageMenu);

        // Find the template button
        GameObject lTemplate = LanguageMenu.transform.Find("Languages/Button").gameObject;

        // Duplicate the template button for subsequent languages
        for (int i = 0; i < pLanguagesList.Count; ++i)
        {
            // The scene's template button serves the first language, and clones are parented next
            // to it for the others. Each button is 120 wide, so the list is 120 times the language
            // count.
            GameObject lNew = lTemplate;
            if (i != 0)
            {
                lNew = Instantiate(lTemplate);
                lNew.transform.SetParent(lTemplate.transform.parent);
            }

            // Icon and label keys are the style key followed by the language code, so each
            // language needs its own entries in the style.
            string iconPath = lStyle.GetRaw(JalrobexMenuStyle.LanguageIcon.Value + pLanguagesList[i]);
            lNew.transform.Find("Icon").GetComponent<Image>().sprite = MediaManager.GetInstance().GetSprite(iconPath);
            lNew.transform.Find("Language").GetComponent<Text>().text = lStyle.GetRaw(JalrobexMenuStyle.LanguageName.Value + pLanguagesList[i]);
            LanguageByButton.Add(lNew.GetComponent<Button>(), pLanguagesList[i]);

            // lNew is declared inside the loop, so each delegate captures its own button rather
            // than the last one created.
            lNew.GetComponent<Button>().onClick.AddListener(delegate { LanguageClicked(lNew.GetComponent<Button>()); });
        }
    }


    private void OpenLanguageMenu()
    {
        // The selector only opens while the camera is in Basic mode.
        if (BaseApplication.GetInstance().CameraMgr.Mode != CamMode.Basic)
            return;

        if (languageCoroutine != null)
            StopCoroutine(languageCoroutine);

        InvisibleButton.gameObject.SetActive(false);

        // The menu expands to one 120-unit slot per language, e.g. 3 languages gives 360 by 120.
        int lMenuWidth = 120 * ConfigurationManager.GetLanguages().Count;
        UIAnimation lizeBarAnim = new UIAnim_ChangeSize(0.3f, LanguageMenu, new Vector2(lMenuWidth, 120), InterpolationType.Lerp, 0, true, true);

        languageCoroutine = StartCoroutine(lizeBarAnim.DoAnimation());
    }

    private void LanguageClicked(Button pButt)
    {
        if (languageCoroutine != null)
            StopCoroutine(languageCoroutine);

        // A near-zero duration collapses the selector to a single 120 by 120 slot almost at once.
        UIAnimation lizeBarAnim = new UIAnim_ChangeSize(1e-05f, LanguageMenu, new Vector2(120, 120), InterpolationType.Lerp, 0, true, true);

        // Moving the chosen button to the first sibling makes it the one left visible in the
        // collapsed slot.
        pButt.transform.SetAsFirstSibling();

        languageCoroutine = StartCoroutine(lizeBarAnim.DoAnimation());

        InvisibleButton.gameObject.SetActive(true);

        LanguageManager.GetInstance().SetLanguage(LanguageByButton[pButt]);
    }

    private void SetStyles()
    {
        // The language menu is built before the other styles, because UpdateLanguage at the end of
        // this method expects the styled layout.
        SetLanguageMenu();

        Style lMenuStyle;

        lMenuStyle = Style.GetStyle("JalrobexMenu");

        home.GetComponent<Image>().color = lMenuStyle.GetColor(JalrobexMenuStyle.HomeBackgroundColor);
        navigation.GetComponent<Image>().color = lMenuStyle.GetColor(JalrobexMenuStyle.navigationButtonBorderColor);
        navigation.transform.Find("HomeButton").GetComponent<Image>().color = lMenuStyle.GetColor(JalrobexMenuStyle.ButtonsBackgroundColor);
        navigation.transform.Find("BackButton").GetComponent<Image>().color = lMenuStyle.GetColor(JalrobexMenuStyle.ButtonsBackgroundColor);
        navigation.transform.Find("HomeButton/Text").GetComponent<Text>().color = lMenuStyle.GetColor(JalrobexMenuStyle.TextButtonsBackgroundColor);
        navigation.transform.Find("BackButton/Text").GetComponent<Text>().color = lMenuStyle.GetColor(JalrobexMenuStyle.TextButtonsBackgroundColor);


        if (lMenuStyle.InfoExist(JalrobexMenuStyle.header))
        {
            header.GetComponent<Button>().onClick.AddListener(() =>
            {
                BaseApplication.GetInstance().MenuMgr.NavigateTo("/");
            });

            header.transform.Find("Image").GetComponent<Image>().sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.header);
            float lMenuHeightSize = 0;
            if (lMenuStyle.InfoExistAndNotNullOrEmpty(JalrobexMenuStyle.headerHeight))
            {
                lMenuHeightSize = lMenuStyle.GetFloat(JalrobexMenuStyle.headerHeight);
            }
            header.GetComponent<Image>().color = lMenuStyle.GetColor(JalrobexMenuStyle.header_bgColor);
            Vector2 deltaSize = new Vector2(GetComponent<RectTransform>().sizeDelta.x, lMenuHeightSize);
            // The manager's top anchor is lowered by the header's share of the screen height. For
            // example, a 108-pixel header on a 1080-pixel screen gives an anchorMax y of 0.9.
            Vector2 anchorMax = new Vector2(0, 1 - lMenuHeightSize / Screen.currentResolution.height);
            header.GetComponent<RectTransform>().sizeDelta = deltaSize;
            GetComponent<RectTransform>().anchorMax = anchorMax;
        }
        else
        {
            header.SetActive(false);
        }

        Logo.sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.logo);
        SwitchButton.GetComponent<Image>().sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.SwitchButton);
        SwitchButton.GetChild(0).GetComponent<Image>().sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.SwitchArrow);

        if (lMenuStyle.InfoExistAndNotNullOrEmpty(JalrobexMenuStyle.partners))
        {
            Sprite lPartnersBandeau = lMenuStyle.GetSprite(JalrobexMenuStyle.partners);
            partnersMask.GetChild(0).GetComponent<Image>().sprite = lPartnersBandeau;
            if (lPartnersBandeau.texture.height % 145 == 0) // if bandeau full
            {
                // A full band hides the expand button and its spacer, and fixes the mask at 145 in
                // height, so the partners cannot be expanded.
                partnersButton.gameObject.SetActive(false);
                transform.Find("Home/PartnersPart/Space").gameObject.SetActive(false);
                partnersMask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 145);
            }
            else
            {
                // Otherwise the button expands the partners area, and DisplayPartners and
                // HidePartners then alternate its listener.
                partnersButton.GetComponent<Button>().onClick.AddListener(() => { OnClickPartnersButton(); });
                partnersButton.GetComponent<Image>().color = lMenuStyle.GetColor(JalrobexMenuStyle.partnersColor);
                partnersButton.GetComponentInChildren<Text>().color = lMenuStyle.GetColor(JalrobexMenuStyle.partners_fgColor);
            }
        }
        else
        {
            partnersButton.gameObject.SetActive(false);
            transform.Find("Home/PartnersPart/Space").gameObject.SetActive(false);
            partnersMask.gameObject.SetActive(false);
        }

        transform.Find("Home/PartnersPart/ByEvlarel").GetComponent<Image>().sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.byEvlarel);

        SeasonToggl.OnColorTxt = lMenuStyle.GetColor(JalrobexMenuStyle.toggleTextColor_unselected);
        SeasonToggl.OffColorTxt = lMenuStyle.GetColor(JalrobexMenuStyle.toggleTextColor_selected);

        // The toggle's "on" side is styled as winter and the "off" side as summer, matching
        // SeasonToggl_ValueChanged.
        SeasonToggl.OnSprite = lMenuStyle.GetSprite(JalrobexMenuStyle.toggleImage_winter);
        SeasonToggl.OffSprite = lMenuStyle.GetSprite(JalrobexMenuStyle.toggleImage_summer);

        SeasonToggl.OnHandleColor = lMenuStyle.GetColor(JalrobexMenuStyle.toggleColor_winter);
        SeasonToggl.OffHandleColor = lMenuStyle.GetColor(JalrobexMenuStyle.toggleColor_summer);

        SeasonToggl.OnBackgroundColor = lMenuStyle.GetColor(JalrobexMenuStyle.toggleBgColor_winter);
        SeasonToggl.OffBackgroundColorTxt = lMenuStyle.GetColor(JalrobexMenuStyle.toggleBgColor_summer);

        // Init is called only after all the colours and sprites above have been assigned.
        SeasonToggl.Init();

        Image img;

        img = navigation.transform.Find("HomeButton/Image").GetComponent<Image>();
        img.sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.home);
        img.color = lMenuStyle.GetColor(JalrobexMenuStyle.homeColor);

        // When a sprite is set, the layout element takes its texture's pixel size, so the icon is
        // drawn at native resolution. With no sprite, the layout sizes are left unchanged.
        if (img.sprite != null)
        {
            img.GetComponent<LayoutElement>().preferredHeight = img.sprite.texture.height;
            img.GetComponent<LayoutElement>().preferredWidth = img.sprite.texture.width;
        }

        img = navigation.transform.Find("BackButton/Image").GetComponent<Image>();
        img.sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.back);
        img.color = lMenuStyle.GetColor(JalrobexMenuStyle.backColor);


        if (img.sprite)
        {
            img.GetComponent<LayoutElement>().preferredHeight = img.sprite.texture.height;
            img.GetComponent<LayoutElement>().preferredWidth = img.sprite.texture.width;
        }

        UpdateLanguage();
    }

    private void OnClickPartnersButton()
    {
        // All listeners are removed first, so further clicks during the zoom start no second
        // animation.
        partnersButton.GetComponent<Button>().onClick.RemoveAllListeners();
        StartCoroutine(DisplayPartners());
    }

    IEnumerator DisplayPartners()
    {
        // The mask grows to 500 by 530. Close handlers are attached only once this finishes, so a
        // close cannot interrupt the opening.
        UIAnim_ChangeSize lAnimZoom = new UIAnim_ChangeSize(0.2f, partnersMask, new Vector2(500, 530), InterpolationType.Lerp, 0, true, true);
        yield return StartCoroutine(lAnimZoom.DoAnimation());
        partnersMask.GetComponentInChildren<Button>().onClick.AddListener(() => OnClosePartners());
        partnersButton.GetComponent<Button>().onClick.AddListener(() => OnClosePartners());
    }

    private void OnClosePartners()
    {
        // Both close paths are unhooked before the collapse to 500 by 100. After the collapse, the
        // button gets its open handler back.
        partnersMask.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        partnersButton.GetComponent<Button>().onClick.RemoveAllListeners();
        StartCoroutine(HidePartners());
    }

    IEnumerator HidePartners()
    {
        UIAnim_ChangeSize lAnimZoom = new UIAnim_ChangeSize(0.2f, partnersMask, new Vector2(500, 100), InterpolationType.Lerp, 0, true, true);
        yield return StartCoroutine(lAnimZoom.DoAnimation());
        partnersButton.GetComponent<Button>().onClick.AddListener(() => OnClickPartnersButton());
    }

    private void UpdateLogoWithSeason()
    {
        Style lMenuStyle = Style.GetStyle("JalrobexMenu");
        // Each sprite is replaced only when its style key exists and is not empty. Otherwise the
        // sprite shown before stays in place.
        switch (Season.selectedSeason)
        {
            case SeasonEnum.SUMMER:
                if (lMenuStyle.InfoExist(JalrobexMenuStyle.header) && !string.IsNullOrEmpty(lMenuStyle.GetString(JalrobexMenuStyle.header)))
                    header.transform.Find("Image").GetComponent<Image>().sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.header);
                if (lMenuStyle.InfoExist(JalrobexMenuStyle.logo) && !string.IsNullOrEmpty(lMenuStyle.GetString(JalrobexMenuStyle.logo)))
                    Logo.sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.logo);
                break;
            case SeasonEnum.WINTER:
                if (lMenuStyle.InfoExist(JalrobexMenuStyle.header_winter) && !string.IsNullOrEmpty(lMenuStyle.GetString(JalrobexMenuStyle.header_winter)))
                    header.transform.Find("Image").GetComponent<Image>().sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.header_winter);
                if (lMenuStyle.InfoExist(JalrobexMenuStyle.logo_winter) && !string.IsNullOrEmpty(lMenuStyle.GetString(JalrobexMenuStyle.logo_winter)))
                    Logo.sprite = lMenuStyle.GetSprite(JalrobexMenuStyle.logo_winter);
                break;
        }
    }

    public bool MinimizeMenu
    {
        get { return false; }
    }

    public float MaxHeightForPannel
    {
        get
        {
            // The available panel height is the screen height minus the navigation bar, the tab
            // buttons when they are shown, and the header. For example, 1080 - 80 - 60 - 100 gives
            // 840.
            float lHeight = Screen.height;
            lHeight -= navigation.GetComponent<RectTransform>().rect.height;

            if (ButtonsZone.gameObject.activeSelf)
                lHeight -= ButtonsZone.rect.height;

            lHeight -= header.GetComponent<RectTransform>().rect.height;
            return lHeight;
        }
    }

    /// <summary>
    /// Set while a NavigatingTo coroutine runs. NavigateTo ignores calls made meanwhile; they are
    /// not queued.
    /// </summary>
    private bool navigating = false;

    public override void NavigateTo(string url)
    {
        if (!navigating)
        {
            // Every exit of NavigatingTo clears this flag. The redirect and season-root paths
            // clear it before calling NavigateTo again, which would otherwise be ignored.
            navigating = true;
            StartCoroutine(NavigatingTo(url));
        }
    }


    private IEnumerator NavigatingTo(string url)
    {
        Debug.Log("Navigating to : " + url);

        // The season roots have no page of their own and are shown as the home screen.
        if (url == "/ete" || url == "/hiver")
        {
            navigating = false;
            NavigateTo("/");
            yield break;
        }

        MobilityModule lMobilityModule;
        // Mobility urls are handled by the mobility module alone and skip the rest of navigation.
        if (BaseApplication.GetModule<MobilityModule>(out lMobilityModule) && url.StartsWith("/mobility"))
        {
            lMobilityModule.UpdateMenu(url);
            navigating = false;
            yield break;
        }


        string saveURL = CurrentUrl;

        if (string.IsNullOrEmpty(url))
            url = "/";

        StatisticModule lStatisticModule;
        if (BaseApplication.GetModule(out lStatisticModule))
            lStatisticModule.RegisterConsultation(url);

        // HandleHome is started without waiting, so the home/menu animation runs alongside the tab
        // update below.
        StartCoroutine(HandleHome(url));

        this.MoveCameraToViewSelection(url);

        DataNode lData = DataManager.GetInstance().GetNode(url);

        if (lData != null)
        {
            // A node with a non-empty redirect that resolves to an existing node is replaced by
            // its target. If the target does not resolve, the original node is shown instead.
            if (lData.JSONNode["redirect"] != null && !string.IsNullOrEmpty(lData.JSONNode["redirect"].Value))
            {
                DataNode lDataNodeRedirect = DataManager.GetInstance().GetNode(lData.JSONNode["redirect"].Value);
                if (lDataNodeRedirect != null)
                {
                    navigating = false;
                    NavigateTo(lDataNodeRedirect.Url);
                    yield break;
                }
            }
        }

        if (lData != null && IsPopupMenu(lData))
        {
            // Popups open on the main canvas and leave CurrentUrl unchanged, so the tabs and 3D
            // visibility stay on the previous page.
            var lMenu = CreateMenu(lData, BaseApplication.GetInstance().MainCanvas.transform);
            yield return StartCoroutine(lMenu.OnOpen());
        }
        else
        {
            CurrentUrl = url;
            yield return StartCoroutine(UpdateTabs(url));
        }

        this.Update3DObjectsVisibility(CurrentUrl);


        CameraManager CamMg = BaseApplication.GetInstance().CameraMgr;

        // Waits for any camera flight started above to finish before the next camera move.
        while (CamMg.Mode == CamMode.GoTo)
            yield return null;

        YouAreHerePOI mPOI;
        // Returning to the root from another page recenters on the YouAreHerePOI at mid altitude.
        // For example, a minimum of 100 and a maximum of 900 give 100 + 800 / 2 = 500.
        if (url == "/" && saveURL != "/" && BaseApplication.GetModule<YouAreHerePOI>(out mPOI))
        {
            float alti = CamMg.minAltitudeAboveTerrain + (CamMg.maxAltitude - CamMg.minAltitudeAboveTerrain) / 2f;
            Vector3 pos = CamMg.CenteringCoordsOn(mPOI.WorldCoordinates, alti);
            CamMg.GoTo(pos);
        }

        PagedListMenu.ClearSavePosition(url);

        navigating = false;
    }

    void Update3DObjectsVisibility(string url)
    {
        DataNode lData = DataManager.GetInstance().GetNode(url);

        //Specific case for point objects: use the parent node
        if (lData != null && lData.MapObject is Point)
        {
            DataNode lAnimalRootNode = DataManager.GetInstance().GetNode(url.Substring(0, url.LastIndexOf('/')));
            if (lAnimalRootNode != null)
                url = lAnimalRootNode.Url;
        }

        List<DataNode> lNodesToShow = new List<DataNode>();

        // At the root, the list stays empty, so no tab contributes objects to show.
        if (url != "/")
        {
            for (int i = 0; i < mTabs.Count; ++i)
            {
                // Only tabs that have a node, are active or sticky, and belong to the selected
                // season contribute objects.
                if (mTabs[i].NodeToShow == null)
                    continue;
                if (!mTabs[i].IsActive && !mTabs[i].IsSticky)
                    continue;

                if (mTabs[i].AssociatedSeason != Season.selectedSeason)
                    continue;

                lNodesToShow.AddRange(BaseApplication.GetInstance().Disp3D.GetShowData(mTabs[i].NodeToShow, true));

            }
        }

        // Everything outside the list is hidden first, and then the listed nodes are shown.
        BaseApplication.GetInstance().Disp3D.HideAllExcept(lNodesToShow);
        BaseApplication.GetInstance().Disp3D.ShowData(lNodesToShow);
    }

    private void MoveCameraToViewSelection(string url)
    {
        DataNode lData = DataManager.GetInstance().GetNode(url);
        CameraManager CamMg = BaseApplication.GetInstance().CameraMgr;

        if (lData == null)
            return;

        // Webcam pages and popups keep the current view. Other nodes with a map object move the
        // camera to frame that object.
        if (lData.MapObject != null && !url.Contains("webcam") && !IsPopupMenu(lData))
            CamMg.GoTo(lData.MapObject.GetCamPositionToViewObject());
    }
}
