/*
 * Drives a hierarchical, URL-addressed side menu. It also keeps the 3D view, the camera viewport,
 * a compass strip and the world mode in step with the current page. NavigateTo rewrites a few
 * special URLs and then runs the NavigatingTo coroutine, which does five things in order: rebuilds
 * the breadcrumb trail, closes every open menu, waits for the camera's Basic mode, updates 3D
 * visibility, and either animates to the home layout or opens the page's menu. Most sub-animations
 * run through LaunchCoroutineAndWait, so the static coroutineCount tells waiting loops when they
 * are done. The navigating flag blocks new navigation and resizing until a run ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using ZXing;
using ZXing.QrCode;
using System.Linq;
using System;

public class DepartementalMenuManager : MenuManager
{
    /// <summary>
    /// Duration in seconds of every layout animation, and of the compass and viewport lerps.
    /// </summary>
    public const float cAnimDuration = .3f;
    /// <summary>
    /// True while the home layout is shown. SwitchingToHome sets it and SwitchToNavigation clears
    /// it.
    /// </summary>
    private bool mIsHome;
    /// <summary>
    /// Set for the whole NavigatingTo run. NavigateTo and OnSwitchSizeClick return early while it
    /// is set.
    /// </summary>
    private bool navigating;
    private Coroutine switchCoroutine;
    private RectTransform MainMenu;
    private RectTransform ArrowSwitch;
    private RectTransform ZoneMenu;
    private RectTransform BreadcrumbZone;

    /// <summary>
    /// Normalized camera viewport used with the wide menu: x from 0.6 to 0.9, y from 0.1 to 0.9.
    /// </summary>
    private Rect mFullRect = new Rect(0.6f, 0.1f, 0.3f, 0.8f);
    /// <summary>
    /// Normalized camera viewport used with the narrow menu: x from 0.2 to 0.85.
    /// </summary>
    private Rect mLittleRect = new Rect(0.2f, 0.1f, 0.65f, 0.8f);

    public bool IsDepartement { get; private set; }

    /// <summary>
    /// Tracks the state requested by the last resize click. The layout itself follows menuFullSize.
    /// </summary>
    public bool IsFullSize { get; private set; } = true;

    private List<IMenu<InfosEnum, InfosEnum>> mMenus = new List<IMenu<InfosEnum, InfosEnum>>();
    private List<IResizable> resizableMenus = new List<IResizable>();

    /// <summary>
    /// Breadcrumb menus keyed by the cumulative URL of each level, for example "/a" and "/a/b".
    /// </summary>
    private Dictionary<string, IMenu<InfosEnum, InfosEnum>> mBreadcrumbs = new Dictionary<string, IMenu<InfosEnum, InfosEnum>>();

    private DataNode selectedNode;
    private bool menuFullSize = true;
    /// <summary>
    /// Multiplies every pixel size and position in the animations below, except the compass
    /// rectangles.
    /// </summary>
    public static float ScreenScale = 1f;
    /// <summary>
    /// Static, so it counts coroutines launched through LaunchCoroutineAndWait by every instance
    /// together. Waiting loops spin until it is back to zero.
    /// </summary>
    private static int coroutineCount = 0;

    /// <summary>
    /// Node ids whose page switches the world to the Snows mode. Every other page uses Todays.
    /// </summary>
    private string[] snowsId;

    /// <summary>
    /// True while UpdateBreadcrumb runs. It is part of the wait condition at the end of
    /// NavigatingTo.
    /// </summary>
    private bool mUpdatingBreadcrumbs;

    public Vector3 RefCoordWorld { get; private set; }

    /// <summary>
    /// Resolves the child RectTransforms by hierarchy path. Every later method dereferences them,
    /// so Setup must run first.
    /// </summary>
    public override void Setup()
    {

        snowsId = ConfigurationManager.GetSnowMenuIds();

        MainMenu = transform.Find("MainMenu").GetComponent<RectTransform>();
        ZoneMenu = MainMenu.Find("ZoneMenu").GetComponent<RectTransform>();
        BreadcrumbZone = MainMenu.Find("BreadcrumbZone").GetComponent<RectTransform>();
        ArrowSwitch = MainMenu.Find("ResizeMenuButton/Arrow").GetComponent<RectTransform>();

        // No node is selected yet, so this applies the default "DepartementalMenu" style.
        SetStyles();
        SetHandleClicks();
        mIsHome = false;

    }

    /// <summary>
    /// Stores the node, updates RefCoordWorld, then restyles the menu with that node's style.
    /// </summary>
    private void SetSelectedNode(DataNode pNode)
    {
        selectedNode = pNode;

        // A URL containing "departement" uses the configured GPS coordinates. A Point map object
        // uses its own world position. Any other node leaves RefCoordWorld unchanged.
        if (pNode.Url.Contains("departement"))
            RefCoordWorld = BaseApplication.GetInstance().CoordSystem.GPSToWorld(ConfigurationManager.TabCoord);
        else if (pNode.MapObject is Point)
            RefCoordWorld = (pNode.MapObject as Point).WorldCoordinates;

        SetStyles();
    }

    /// <summary>
    /// Reapplies colours and sprites to the logo, the navigation buttons and the resize button. It
    /// uses the selected node's MainStyle when a node is set.
    /// </summary>
    private void SetStyles()
    {

        Style lStyle = Style.GetStyle("DepartementalMenu");
        if (selectedNode != null)
            lStyle = selectedNode.Behaviour.MainStyle;

        // Logo et fond
        MainMenu.GetComponent<Image>().color = lStyle.GetColor(DrarimexMenuStyle.mainMenuBgColor);
        MainMenu.transform.Find("Logo").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexMenuStyle.Logo);
        MainMenu.transform.Find("Logo/Header").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexMenuStyle.Header);
        MainMenu.transform.Find("Logo/Lines/TopLine").GetComponent<Image>().color = lStyle.GetColor(DrarimexMenuStyle.mainColor);
        MainMenu.transform.Find("Logo/Lines/BottomLine").GetComponent<Image>().color = lStyle.GetColor(DrarimexMenuStyle.secondaryColor);

        //Bouton "Home"
        transform.Find("NavigationButtons/HomeButton/Background").GetComponent<Image>().color = lStyle.GetColor(DrarimexMenuStyle.homeColorBg);
        transform.Find("NavigationButtons/HomeButton/Background/Icon").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexMenuStyle.home);

        //Bouton "Previous"
        transform.Find("NavigationButtons/BackButton/Background").GetComponent<Image>().color = lStyle.GetColor(DrarimexMenuStyle.backColorBg);
        transform.Find("NavigationButtons/BackButton/Background/Icon").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexMenuStyle.back);

        //Bouton "Resize"
        ArrowSwitch.parent.GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexMenuStyle.SwitchButton);
        ArrowSwitch.GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexMenuStyle.SwitchArrow);
    }

    private void SetHandleClicks()
    {
        // Back goes one URL level up and Home goes to "/". Both pass through NavigateTo and its
        // guards.
        transform.Find("NavigationButtons/BackButton").GetComponent<Button>().onClick.AddListener(OnBackClick);
        transform.Find("NavigationButtons/HomeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            NavigateTo("/");
        });
    }


    private void OnBackClick()
    {
        // Drops the last segment: "/a/b" becomes "/a". "/a" becomes an empty string, which the
        // next check turns into "/".
        string newUrl = CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/'));

        if (string.IsNullOrEmpty(newUrl))
            newUrl = "/";

        NavigateTo(newUrl);
    }

    /// <summary>
    /// Toggles between a 1000- and a 308-pixel-wide menu, both 1080 pixels high. It is ignored
    /// while a navigation runs.
    /// </summary>
    public void OnSwitchSizeClick()
    {
        if (navigating) return;
        if (switchCoroutine != null) StopCoroutine(switchCoroutine);

        // Based on menuFullSize rather than IsFullSize, so the toggle always starts from the
        // applied state.
        IsFullSize = !menuFullSize;

        if (IsFullSize)
            StartCoroutine(SwitchSizeMenu(new Vector2(1000, 1080) * ScreenScale));
        else
            StartCoroutine(SwitchSizeMenu(new Vector2(308, 1080) * ScreenScale));
    }

    public override void NavigateTo(string url)
    {
        if (navigating) return;
        // The comparison happens before the rewrites below. Asking for "/drarimex_offices" while
        // already at "/" still starts a navigation.
        if (url == CurrentUrl) return;

        navigating = true;
        // Both URLs mean home: the "/departement" node becomes the style and reference node, and
        // the page URL becomes "/".
        if (url == "/drarimex_offices" || url == "/")
        {
            SetSelectedNode(DataManager.GetInstance().GetNode("/departement"));
            url = "/";
        }

        // Only direct children such as "/drarimex_offices/x" (two slashes) get selected. A child
        // with no children of its own redirects to "/departement".
        if (url.StartsWith("/drarimex_offices"))
            if (url.Count(c => c == '/') == 2)
            {
                SetSelectedNode(DataManager.GetInstance().GetNode(url));

                if (selectedNode.Children.Count == 0)
                    url = "/departement";
            }

        StartCoroutine(NavigatingTo(url));
    }

    /// <summary>
    /// Wraps a coroutine so coroutineCount is raised while it runs. Callers start it with
    /// StartCoroutine and later poll the counter instead of yielding on each coroutine.
    /// </summary>
    private IEnumerator LaunchCoroutineAndWait(IEnumerator coroutine)
    {
        coroutineCount++;
        yield return coroutine;
        coroutineCount--;
    }

    #region Garbage Coroutines

    /// <summary>
    /// Waits two seconds, then asks Unity to unload assets no longer referenced. NavigatingTo
    /// starts it after reaching home.
    /// </summary>
    private IEnumerator FreeResources()
    {
        yield return new WaitForSeconds(2);
        Resources.UnloadUnusedAssets();
    }

    #endregion


    private IEnumerator NavigatingTo(string url)
    {
        StopCoroutine(FreeResources());

        Debug.Log("Navigating to : " + url);
        // The breadcrumb trail is fully rebuilt before any menu is closed.
        yield return StartCoroutine(UpdateBreadcrumb(url));

        // Old menus start closing in parallel. They leave mMenus and resizableMenus at once, while
        // their close coroutines are tracked only by coroutineCount.
        List<IMenu<InfosEnum, InfosEnum>> toDelete = new List<IMenu<InfosEnum, InfosEnum>>();

        for (int i = 0; i < mMenus.Count; i++)
        {
            toDelete.Add(mMenus[i]);
            StartCoroutine(LaunchCoroutineAndWait(mMenus[i].OnClose()));

            if (mMenus[i] is IResizable)
                resizableMenus.Remove(mMenus[i] as IResizable);
        }
        mMenus.RemoveAll(m => toDelete.Contains(m));

        // on attend d'etre fixé dans une caméra basique pour sortir les scenes 3D
        while (BaseApplication.GetInstance().CameraMgr.Mode != CamMode.Basic)
        {
            yield return null; 
        }
        // CurrentUrl still holds the previous URL here, which the home camera logic relies on.
        Update3DObjectsVisibilityAndCam(url);

        // on bloque l'accès au menu pendant l'animation de transition
        if (!mIsHome && string.Equals(url, "/"))
        {
            if (!menuFullSize)
                yield return StartCoroutine(SwitchSizeMenu(new Vector2(1000, 1080) * ScreenScale));

            StartCoroutine(LaunchCoroutineAndWait(SwitchingToHome()));
            CurrentUrl = url;
            // Loops while coroutines are still counted and no breadcrumb update is flagged. It
            // stops as soon as either condition fails.
            while (coroutineCount != 0 && !mUpdatingBreadcrumbs) //attendre que les menus soient up-to-date
            {
                yield return null;
            }

            navigating = false;
            StartCoroutine(FreeResources());
            yield break;
        }
        // Leaving home: hide all 3D data and animate back to the navigation layout. A page's new
        // menu is opened in parallel.
        if (mIsHome) // fin de la navigation sur le home
        {
            BaseApplication.GetInstance().Disp3D.HideAll();
            StartCoroutine(LaunchCoroutineAndWait(SwitchToNavigation()));
        }

        // on ne passe dans cette ligne que si c'est un vrai changement de page
        DataNode NodeToShow = DataManager.GetInstance().GetNode(url);

        // The new menu goes into mMenus before OnOpen finishes. It becomes resizable only after
        // its opening completes.
        IMenu<InfosEnum, InfosEnum> lNewMenu = CreateMenu(NodeToShow, ZoneMenu, "");
        if (lNewMenu != null)
        {
            mMenus.Add(lNewMenu);
            yield return lNewMenu.OnOpen();
            if (lNewMenu is IResizable)
                resizableMenus.Add(lNewMenu as IResizable);
        }

        CurrentUrl = url;

        // Each page change reapplies the world mode, so leaving a snow page returns to Todays.
        if (NodeToShow != null && snowsId.Contains(NodeToShow.Id))        
        {            
            BaseApplication.GetInstance().WorldMng.SetMode(EWorldSceneType.Snows);
        }
        else
        {
            BaseApplication.GetInstance().WorldMng.SetMode(EWorldSceneType.Todays);
        }

        while (coroutineCount != 0 && !mUpdatingBreadcrumbs) //attendre que les menus soient up-to-date
        {
            yield return null;
        }

        navigating = false;
    }

    /// <summary>
    /// Moves the camera to frame the target node's map object. For home it also centres on the "you
    /// are here" point. It then hides every 3D object except the relevant node and its descendants.
    /// </summary>
    private void Update3DObjectsVisibilityAndCam(string url)
    {
        DataNode NodeToShow = DataManager.GetInstance().GetNode(url);
        CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
        if (NodeToShow != null && NodeToShow.MapObject != null)
        {
            Vector3 lCamPosition = NodeToShow.MapObject.GetCamPositionToViewObject();
            lCam.GoTo(lCamPosition, true, CamMode.Basic);
        }
        YouAreHerePOI lPOI;
        // Only when returning home from another page. The recentring is skipped if the
        // YouAreHerePOI module is absent.
        if (url == "/" && CurrentUrl != "/" && BaseApplication.GetModule(out lPOI))
        {
            // Halfway between the camera's minimum and maximum altitude. For example, a minimum of
            // 100 and a maximum of 500 give 300.
            float height = lCam.minAltitudeAboveTerrain + (lCam.maxAltitude - lCam.minAltitudeAboveTerrain) / 2f;
            Vector3 position;

            // The centre is computed against the wide-menu viewport, as it will be at home. The
            // current viewport is then restored before the camera moves.
            Rect normalRect = lCam.RectView;
            lCam.SetRectView(mFullRect);
            position = lCam.CenteringCoordsOn(lPOI.WorldCoordinates, height);
            lCam.SetRectView(normalRect);

            lCam.GoTo(position, true, CamMode.Basic);

        }

        // For a point page the parent node is displayed instead, so the point's siblings stay
        // visible.
        if (NodeToShow != null && NodeToShow.MapObject is Point)
        {
            DataNode ParentNode = DataManager.GetInstance().GetNode(url.Substring(0, url.LastIndexOf('/')));
            if (ParentNode != null)
                NodeToShow = DataManager.GetInstance().GetNode(ParentNode.Url);
        }
        if (NodeToShow != null)
        {
            BaseApplication.GetInstance().Disp3D.HideAllExcept(DataManager.GetInstance().GetNodeAndChildren(NodeToShow.Url));
            BaseApplication.GetInstance().Disp3D.ShowData(NodeToShow);
        }
        // At home, only the "drarimex_offices" node stays visible, shown with false as the second
        // argument.
        if (url == "/")  // Affichage de l'UI Sphere
        {
            DataNode vDrarimexOffices = DataManager.GetInstance().GetNode("drarimex_offices");
            List<DataNode> dataToKeep = new List<DataNode>();

            if (vDrarimexOffices != null)
                dataToKeep.Add(vDrarimexOffices);
            BaseApplication.GetInstance().Disp3D.HideAllExcept(dataToKeep);

            if (vDrarimexOffices != null)
                BaseApplication.GetInstance().Disp3D.ShowData(vDrarimexOffices, false);
        }
    }

    /// <summary>
    /// Builds the home menu from the "drarimex_offices" node using the "DrarimexFirstMenuSelection"
    /// template. It is added to mMenus only after its opening completes.
    /// </summary>
    private IEnumerator HandleHome()
    {
        DataNode lNode = DataManager.GetInstance().GetNode("drarimex_offices");
        IMenu<InfosEnum, InfosEnum> lMenu = CreateMenu(lNode, ZoneMenu, "DrarimexFirstMenuSelection");
        if (lMenu != null)
        {
            yield return lMenu.OnOpen();
            mMenus.Add(lMenu);
        }
    }

    /// <summary>
    /// Keeps one breadcrumb per URL prefix. Stale entries are removed first, the survivors are
    /// resized, then the missing prefixes are created. Each phase is waited out by polling
    /// coroutineCount.
    /// </summary>
    private IEnumerator UpdateBreadcrumb(string pUrl)
    {
        mUpdatingBreadcrumbs = true;

        // "/a/b" splits into "", "a", "b" and yields the prefixes "/a" and "/a/b". "/" yields
        // none, so every breadcrumb is removed.
        string[] subUrls = pUrl.Split('/');
        string tmpUrl = "";
        List<string> newUrls = new List<string>();
        for (int i = 0; i < subUrls.Length; i++)
        {
            if (!string.IsNullOrEmpty(subUrls[i]))
            {
                tmpUrl += "/" + subUrls[i];
                newUrls.Add(tmpUrl);
            }
        }
        List<string> keysToRemove = new List<string>();

        foreach (string key in mBreadcrumbs.Keys)
            if (!newUrls.Contains(key))
                keysToRemove.Add(key);

        for (int i = 0; i < keysToRemove.Count; i++)
        {
            IMenu<InfosEnum, InfosEnum> lMenuToDestroy = mBreadcrumbs[keysToRemove[i]];
            mBreadcrumbs.Remove(keysToRemove[i]);
            StartCoroutine(LaunchCoroutineAndWait(lMenuToDestroy.OnClose()));
        }
        UpdateBreacrumbsSize(pUrl);


        // The layout is rebuilt every frame so the breadcrumb row reflows while the closing and
        // resizing animations run.
        while (coroutineCount != 0)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(BreadcrumbZone);
            yield return null;
        }

        for (int i = 0; i < newUrls.Count; i++)
        {
            if (!mBreadcrumbs.ContainsKey(newUrls[i]))
            {
                DataNode lNode = DataManager.GetInstance().GetNode(newUrls[i]);
                if (lNode != null)
                {
                    IMenu<InfosEnum, InfosEnum> lBreadcrumb = CreateBreadcrumb(lNode, BreadcrumbZone);
                    if (lBreadcrumb != null)
                    {
                        mBreadcrumbs.Add(newUrls[i], lBreadcrumb);
                        // A prefix without a node, or whose template produces no menu, simply has
                        // no breadcrumb.
                        StartCoroutine(LaunchCoroutineAndWait(lBreadcrumb.OnOpen()));
                        if (lBreadcrumb.RectTr.GetComponent<Button>() != null)
                            lBreadcrumb.RectTr.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                NavigateTo(lNode.Url);
                            });
                    }
                }
            }
        }

        while (coroutineCount != 0)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(BreadcrumbZone);
            yield return null;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(BreadcrumbZone);
      mUpdatingBreadcrumbs = false;
    }

    /// <summary>
    /// Sets target widths for the breadcrumbs: 57 normally, 0 when the menu is narrow, 100 for the
    /// active one. The active one's height is 90, or -90 when narrow. Sizes are multiplied by
    /// ScreenScale and animated over 0.15 s.
    /// </summary>
    private void UpdateBreacrumbsSize(string pUrl)
    {

        DataNode lCurNode = DataManager.GetInstance().GetNode(pUrl);

        foreach (string lUrl in mBreadcrumbs.Keys)
            if (mBreadcrumbs[lUrl] is IResizable)
            {
                Vector2 siz = new Vector2(57, 90);
                if (!menuFullSize)
                    siz = new Vector2(0, 90);
                // A current node using the "NoBreadcrumb" template has no breadcrumb of its own,
                // so its parent prefix is treated as active. For example, "/a" is active when the
                // page is "/a/b".
                if (lUrl == pUrl || (lCurNode.Behaviour.BreadcrumbTemplate == "NoBreadcrumb" && lUrl == pUrl.Substring(0, pUrl.LastIndexOf('/'))))
                    siz = new Vector2(100, menuFullSize ? 90 : -90);

                StartCoroutine(LaunchCoroutineAndWait((mBreadcrumbs[lUrl] as IResizable).Resize(siz * ScreenScale, .15f)));
            }
    }

    /// <summary>
    /// Instantiates the node's breadcrumb template as an IMenu and initializes it with the node's
    /// breadcrumb style. It returns null when the template gives no such object.
    /// </summary>
    private IMenu<InfosEnum, InfosEnum> CreateBreadcrumb(DataNode lNode, Transform pParent)
    {
        IMenu<InfosEnum, InfosEnum> lNewMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.BreadcrumbTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out GameObject vGameObject);
        if (lNewMenu == null) return null;

        lNewMenu.Init(lNode, pParent, lNode.Behaviour.BreadcrumbStyle);
        return lNewMenu;
    }


    /// <summary>
    /// Lerps the compass rectangle to its target over animDuration. It exits at once if the compass
    /// module is missing.
    /// </summary>
    private IEnumerator SwitchCompass(bool fullSize, float animDuration)
    {
        if (!BaseApplication.GetModule(out DynamicCompassModule compass)) yield break;

        Rect start = compass.displayRect;
        float time = 0;
        float startTime = Time.time;

        // The targets are unscaled pixel values. The compass starts at the menu's right edge and
        // ends at 1920: 1000 + 920 and 308 + 1612.
        Rect target = new Rect(1000, 0, 920, 75);
        if (!fullSize) target = new Rect(308, 0, 1612, 75);

        while (time <= 1)
        {
            // Normalized progress. Mathf.Lerp clamps it, so a last frame past 1 cannot overshoot
            // the target.
            time = (Time.time - startTime) / animDuration;

            Rect newRect = new Rect();
            newRect.x = Mathf.Lerp(start.x, target.x, time);
            newRect.y = Mathf.Lerp(start.y, target.y, time);
            newRect.width = Mathf.Lerp(start.width, target.width, time);
            newRect.height = Mathf.Lerp(start.height, target.height, time);

            compass.SetGeometry(newRect);
            yield return null;
        }

        // Snaps to the exact target after the final frame.
        compass.SetGeometry(target);
    }

    /// <summary>
    /// Animates to the home layout and then opens the home menu. mIsHome is set at the start, so
    /// SwitchSizeMenu is a no-op from here on.
    /// </summary>
    private IEnumerator SwitchingToHome()
    {
        mIsHome = true;
        UIAnim_Group animGroup = new UIAnim_Group(false);

        animGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform, new Vector3(784, 130, 0) * ScreenScale, InterpolationType.Lerp));

        animGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu.Find("Logo") as RectTransform, new Vector2(1000, 492) * ScreenScale, InterpolationType.Lerp, 0, true));

        animGroup.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo") as RectTransform, cAnimDuration, new Color(1, 1, 1, 1)));
        animGroup.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo/Header") as RectTransform, cAnimDuration, new Color(1, 1, 1, 0)));

        animGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(MainMenu.Find("ResizeMenuButton")as RectTransform, cAnimDuration, 0));

        // The home column stacks a 492-pixel logo, a 0-pixel breadcrumb zone and a 568-pixel menu
        // zone, 1060 in total. The navigation layout also totals 1060: 130 + 90 + 840.
        animGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, ZoneMenu, new Vector2(1000, 568) * ScreenScale, InterpolationType.Lerp, 0, true));
        animGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, ZoneMenu, new Vector3(0f, -512, 0f) * ScreenScale, InterpolationType.Lerp));

        animGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone, new Vector2(1000, 0) * ScreenScale, InterpolationType.Lerp, 0, true));
        animGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, BreadcrumbZone, new Vector3(0f, -28, 0f) * ScreenScale, InterpolationType.Lerp));

        yield return animGroup.DoAnimation();

        yield return HandleHome();

    }

    /// <summary>
    /// Reverses SwitchingToHome: the large logo shrinks into the header, the resize button fades
    /// back in, and the menu and breadcrumb zones return to page positions.
    /// </summary>
    private IEnumerator SwitchToNavigation()
    {
        mIsHome = false;
        UIAnim_Group animGroup = new UIAnim_Group(false);

        animGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform, new Vector3(784, 0, 0) * ScreenScale, InterpolationType.Lerp));

        animGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu.Find("Logo") as RectTransform, new Vector2(1000, 130) * ScreenScale, InterpolationType.Lerp, 0, true));
        animGroup.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo") as RectTransform, cAnimDuration, new Color(1, 1, 1, 0)));
        animGroup.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo/Header") as RectTransform, cAnimDuration, new Color(1, 1, 1, 1)));

        animGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(MainMenu.Find("ResizeMenuButton") as RectTransform, cAnimDuration, 1));

        animGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, ZoneMenu, new Vector2(1000, 840) * ScreenScale, InterpolationType.Lerp, 0, true));
        animGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, ZoneMenu, new Vector3(0f, -240, 0f) * ScreenScale, InterpolationType.Lerp));

        animGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone, new Vector2(1000, 90) * ScreenScale, InterpolationType.Lerp, 0, true));
        animGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, BreadcrumbZone, new Vector3(0f, 345, 0f) * ScreenScale, InterpolationType.Lerp));

        yield return animGroup.DoAnimation();
    }

    /// <summary>
    /// Animates the menu width together with the compass, the navigation buttons, the header
    /// offsets, the arrow rotation, the breadcrumb zone and the camera viewport. It also resizes
    /// every resizable menu, then waits until all counted coroutines finish.
    /// </summary>
    private IEnumerator SwitchSizeMenu(Vector2 target)
    {
        if (mIsHome) yield break;
        UIAnim_Group switchSizeGroup = new UIAnim_Group(false);

        switchSizeGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu as RectTransform, target, InterpolationType.Lerp, 0, true));

        // The width is compared with the same 1000 * ScreenScale expression the callers use, so
        // full and narrow are told apart exactly.
        bool fullSize = target.x == 1000 * ScreenScale;
        switchSizeGroup.AddAnimation(new UIAnim_CallCoroutine(SwitchCompass(fullSize, cAnimDuration)));

        if (fullSize)
        {
            switchSizeGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform, new Vector3(784, 0, 0) * ScreenScale, InterpolationType.Lerp));
            switchSizeGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/HomeButton") as RectTransform, new Vector3(0, -30, 0) * ScreenScale, InterpolationType.Lerp, 0));
            switchSizeGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/BackButton") as RectTransform, new Vector3(0, 30, 0) * ScreenScale, InterpolationType.Lerp));

            switchSizeGroup.AddAnimation(new UIAnim_ChangeOffsets(cAnimDuration, MainMenu.Find("Logo/Header") as RectTransform, new Vector2(0, 0), new Vector2(-216, 0), InterpolationType.Lerp, 0));

            switchSizeGroup.AddAnimation(new UIAnim_Rotation(cAnimDuration, ArrowSwitch, new Vector3(0, 0, 0), InterpolationType.Lerp));

            switchSizeGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone, new Vector2(1000, 90) * ScreenScale, InterpolationType.Lerp, 0, true));

            switchSizeGroup.AddAnimation(new UIAnim_CallCoroutine(SwitchRectView(mFullRect, cAnimDuration)));
        }
        else
        {
            switchSizeGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform, new Vector3(5, -65, 0) * ScreenScale, InterpolationType.Lerp));
            switchSizeGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/HomeButton") as RectTransform, new Vector3(0, 30, 0) * ScreenScale, InterpolationType.Lerp, 0));
            switchSizeGroup.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/BackButton") as RectTransform, new Vector3(150, 30, 0) * ScreenScale, InterpolationType.Lerp));

            switchSizeGroup.AddAnimation(new UIAnim_ChangeOffsets(cAnimDuration, MainMenu.Find("Logo/Header") as RectTransform, new Vector2(0, 60), new Vector2(0, 0), InterpolationType.Lerp, 0));

            switchSizeGroup.AddAnimation(new UIAnim_Rotation(cAnimDuration, ArrowSwitch, new Vector3(0, 0, 180), InterpolationType.Lerp));

            switchSizeGroup.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone, new Vector2(308, 90) * ScreenScale, InterpolationType.Lerp, 0, true));
            switchSizeGroup.AddAnimation(new UIAnim_CallCoroutine(SwitchRectView(mLittleRect, cAnimDuration)));
        }

        StartCoroutine(LaunchCoroutineAndWait(switchSizeGroup.DoAnimation()));

        for (int i = 0; i < resizableMenus.Count; i++)
            StartCoroutine(LaunchCoroutineAndWait(resizableMenus[i].Resize(target, cAnimDuration)));

        // Updated before UpdateBreacrumbsSize so breadcrumb widths follow the new state.
        menuFullSize = target.x == 1000 * ScreenScale;
        UpdateBreacrumbsSize(CurrentUrl);

        while (coroutineCount != 0)
        {
            yield return null;
        }

    }

    /// <summary>
    /// Lerps the camera's normalized viewport from its current value to the target over
    /// animDuration, then sets the target exactly.
    /// </summary>
    private IEnumerator SwitchRectView(Rect target, float animDuration)
    {
        CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
        float startTime = Time.time;
        float time = 0;
        Rect origin = lCam.RectView;
        Rect newRect = origin;

        while (time <= 1)
        {
            time = (Time.time - startTime) / animDuration;

            newRect.x = Mathf.Lerp(origin.x, target.x, time);
            newRect.y = Mathf.Lerp(origin.y, target.y, time);
            newRect.height = Mathf.Lerp(origin.height, target.height, time);
            newRect.width = Mathf.Lerp(origin.width, target.width, time);
            lCam.SetRectView(newRect);

            yield return null;
        }

        lCam.SetRectView(target);
    }

    public override void UpdateLanguage()
    {
    }
}
