/*
 * Drives the mobility side panel as a small URL-driven state machine. Buttons and outside
 * navigation end in UpdateMenu, which starts the UpdatingMenus coroutine. That coroutine maps the
 * URL prefix to a MenuState, closes the previous IState, creates the new one and plays the
 * home-to-menu or menu-to-home button animation. It then lets the new state build itself inside
 * MenuZone. The animated flag blocks new navigation until the whole sequence has finished, and
 * CurrentUrl and lastSearchType feed the Back button's choice of target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Jalrobex_Mobility : MonoBehaviour, IMobilityMenu
{
    public RectTransform RectTr { get; private set; }

    private UIAnim_Group HomeToMenu;
    private UIAnim_Group MenuToHome;

    /// <summary>
    /// URL prefixes that UpdatingMenus tests with StartsWith to choose a state. None of them is a
    /// prefix of another, so the order of those checks does not change the result.
    /// </summary>
    public const string cNetworkStartUrl = "/mobility/mobility_lines";
    public const string cSelectUrl = "/mobility/select_search";
    public const string cMapSearchUrl = "/mobility/itinerary_map";
    public const string cItinerarySearchUrl = "/mobility/search_itinerary";
    public const string cResultItinerary = "/mobility/result_itinerary";
    /// <summary>
    /// Starts at None, the home state. The explicit value matters because the enum's zero value is
    /// NetworkView.
    /// </summary>
    private MenuState currentState = MenuState.None;

    /// <summary>Current UI state</summary>
    private IState currentMenu;

    private RectTransform MenuZone;

    /// <summary>
    /// Starts true because Init leaves the panel at anchored position zero, the shown position in
    /// ShowHideClicked.
    /// </summary>
    public bool mobIsVisible { get; private set; } = true;

    /// <summary>Allow to active or desactive ui during animation</summary>
    public static System.Action<bool> OnHideShowMobility;

    /// <summary>Animation for hide or show the navigation menu</summary>
    private UIAnim_Group mShowHideAnim = new UIAnim_Group(false);

    /// <summary>
    /// Set by UpdateMenu before the transition runs. It starts empty, so the first UpdateMenu call
    /// with any non-empty URL is accepted.
    /// </summary>
    private string CurrentUrl = "";

    /// <summary>True if we are in the transition of the animation</summary>
    private bool animated;

    /// <summary>True if we are in home page</summary>
    private bool isHome = true;

    /// <summary>Last search type menu</summary>
    private MenuState lastSearchType = MenuState.None;

    /// <summary>On init, we save menu's position and initialize animation</summary>
    public void Init()
    {
        // Fills the whole screen and resets the position. Later slide animations move the panel
        // relative to this zero position.
        RectTr = (this.transform as RectTransform);
        RectTr.anchoredPosition = Vector3.zero;

        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height);

        MenuZone = transform.Find("Background/MenuZone") as RectTransform;

        InitializeAnimation();
        InitializeClickEvents();

        SetStyles();

        // Plays the menu-to-home group once so the buttons and decorations start in the home
        // layout, matching isHome = true.
        StartCoroutine(MenuToHome.DoAnimation());

        BaseApplication.GetInstance().Disp3D.HideGroup("mobility");
    }

    /// <summary>Initialize main buttons click event</summary>
    private void InitializeClickEvents()
    {
        transform.Find("Background/BackAndHomeButton/HomeButton").GetComponent<Button>().onClick.AddListener(HomeClick);
        transform.Find("Background/BackAndHomeButton/BackButton").GetComponent<Button>().onClick.AddListener(BackClick);

        transform.Find("Background/MainButtons/ItineraryButton").GetComponent<Button>().onClick.AddListener(ItineraryClick);
        transform.Find("Background/MainButtons/NetworkButton").GetComponent<Button>().onClick.AddListener(NetworkClick);

        transform.Find("ShowHideButton").GetComponent<Button>().onClick.AddListener(ShowHideClicked);
    }

    /// <summary>Show and hide mobility menus</summary>
    private void ShowHideClicked()
    {
        // A second click during the slide is ignored. This keeps mobIsVisible in step with the
        // position the panel is heading to.
        if (mShowHideAnim.isAnimated) return;

        // A fresh group is built on every click because the targets depend on the current
        // visibility.
        mShowHideAnim = new UIAnim_Group(false, 0.0f);

        if (mobIsVisible)
        {
            // Hiding slides the panel 500 units along x and turns the arrow back to 0 degrees.
            // Showing returns to x = 0 with the arrow at 180 degrees.
            mShowHideAnim.AddAnimation(new UIAnim_GoToPosition(0.3f, RectTr, new Vector3(500.0f, 0, 0.0f), InterpolationType.Lerp, 0.0f));
            mShowHideAnim.AddAnimation(new UIAnim_Rotation(0.3f, transform.Find("ShowHideButton/Arrow") as RectTransform, new Vector3(0, 0, 0), InterpolationType.Lerp, 0.0f));
        }
        else
        {
            mShowHideAnim.AddAnimation(new UIAnim_GoToPosition(0.3f, RectTr, new Vector3(0.0f, 0, 0.0f), InterpolationType.Lerp, 0.0f));
            mShowHideAnim.AddAnimation(new UIAnim_Rotation(0.3f, transform.Find("ShowHideButton/Arrow") as RectTransform, new Vector3(0, 0, 180), InterpolationType.Lerp, 0.0f));
        }

        mobIsVisible = !mobIsVisible;
        // Listeners are told the new visibility when the slide starts, not when it finishes.
        OnHideShowMobility?.Invoke(mobIsVisible);

        StartCoroutine(mShowHideAnim.DoAnimation());
    }

    private void BackClick()
    {
        // Drops the last path segment, so "/mobility/select_search" becomes "/mobility".
        string url = CurrentUrl.Remove(CurrentUrl.LastIndexOf('/'));

        // A network URL left with four slashes loses one more segment, so that level is skipped.
        // For example, with five extra levels, ".../mobility_lines/a/b/c" goes to ".../a/b" and
        // then to ".../a".
        if (url.StartsWith(cNetworkStartUrl) && url.Count(i => i == '/') == 4)
        {
            url = url.Remove(url.LastIndexOf('/'));
        }

        // From a result page, Back ignores the trimmed path and returns to the search screen
        // recorded in lastSearchType. The map search is the fallback when the last search was not
        // the text search.
        if (CurrentUrl.StartsWith(cResultItinerary))
        {
            if (lastSearchType == MenuState.SearchItinerary)
            {
                url = cItinerarySearchUrl;
            }
            else
            {
                url = cMapSearchUrl;
            }
        }
        else
        {
            // Leaving any other page discards the saved departure and destination of the itinerary
            // search.
            ItinerarySearch.DepartureSave = null;
            ItinerarySearch.DestinationSave = null;
        }

        BaseApplication.GetInstance().MenuMgr.NavigateTo(url);
    }

    private void HomeClick()
    {
        UpdateMenu("/");
    }
    private void ItineraryClick()
    {
        UpdateMenu(cSelectUrl);
    }
    private void NetworkClick()
    {
        UpdateMenu(cNetworkStartUrl);
    }

    private void InitializeAnimation()
    {
        RectTransform ItineraryHome = transform.Find("Background/MainButtons/ItineraryButton_HomePos") as RectTransform;
        RectTransform ItineraryPos = transform.Find("Background/MainButtons/ItineraryButton_Pos") as RectTransform;
        RectTransform ItineraryButton = transform.Find("Background/MainButtons/ItineraryButton") as RectTransform;

        RectTransform NetworkHome = transform.Find("Background/MainButtons/NetworkButton_HomePos") as RectTransform;
        RectTransform NetworkPos = transform.Find("Background/MainButtons/NetworkButton_Pos") as RectTransform;
        RectTransform NetworkButton = transform.Find("Background/MainButtons/NetworkButton") as RectTransform;

        RectTransform BackAndHomeButton = transform.Find("Background/BackAndHomeButton") as RectTransform;
        RectTransform DecorationImage = transform.Find("Background/HomeDeco") as RectTransform;
        RectTransform Logo = transform.Find("Background/Logo") as RectTransform;
        RectTransform Header = transform.Find("Background/Header") as RectTransform;

        HomeToMenu = new UIAnim_Group(false, 0.0f);
        float animDuration = 0.5f;
        HomeToMenu.AddAnimation(new UIAnim_GoToPosition(animDuration, ItineraryButton, ItineraryPos.anchoredPosition3D, InterpolationType.Lerp, 0.0f));
        HomeToMenu.AddAnimation(new UIAnim_GoToPosition(animDuration, NetworkButton, NetworkPos.anchoredPosition3D, InterpolationType.Lerp, 0.0f));
        HomeToMenu.AddAnimation(new UIAnim_ChangeAlphaGroup(BackAndHomeButton, animDuration, 1.0f, false, 0.0f));
        HomeToMenu.AddAnimation(new UIAnim_ChangeAlphaGroup(DecorationImage, animDuration, 0.0f, false, 0.0f));
        HomeToMenu.AddAnimation(new UIAnim_ChangeAlphaGroup(Logo, animDuration, 0.0f, false, 0.0f));
        HomeToMenu.AddAnimation(new UIAnim_ChangeAlphaGroup(Header, animDuration, 1.0f, false, 0.0f));

        MenuToHome = new UIAnim_Group(false, 0.0f);
        animDuration = 0.5f;
        MenuToHome.AddAnimation(new UIAnim_GoToPosition(animDuration, ItineraryButton, ItineraryHome.anchoredPosition3D, InterpolationType.Lerp, 0.0f));
        MenuToHome.AddAnimation(new UIAnim_GoToPosition(animDuration, NetworkButton, NetworkHome.anchoredPosition3D, InterpolationType.Lerp, 0.0f));
        MenuToHome.AddAnimation(new UIAnim_ChangeAlphaGroup(BackAndHomeButton, animDuration, 0.0f, false, 0.0f));
        MenuToHome.AddAnimation(new UIAnim_ChangeAlphaGroup(DecorationImage, animDuration, 1.0f, false, 0.0f));
        MenuToHome.AddAnimation(new UIAnim_ChangeAlphaGroup(Logo, animDuration, 1.0f, false, 0.0f));
        MenuToHome.AddAnimation(new UIAnim_ChangeAlphaGroup(Header, animDuration, 0.0f, false, 0.0f));
    }

    private void SetStyles()
    {
        Style gameStyle = Style.GetStyle("Jalrobex_Mobility");

        transform.Find("Background/Logo").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.logoHome);
        transform.Find("Background/Header").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.logoHeader);
        transform.Find("Background/HomeDeco/Partners").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.partners);
        transform.Find("Background/HomeDeco/ImageDeco").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.imageDeco);
        transform.Find("Background/HomeDeco/ByEvlarel").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.byEvlarel);


        transform.Find("Background/BackAndHomeButton/BackButton").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.backButton);
        transform.Find("Background/BackAndHomeButton/HomeButton").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.homeButton);

        transform.Find("Background/MainButtons/ItineraryButton").GetComponent<Image>().color = gameStyle.GetColor(Jalrobex_MobilityStyle.mainColor);
        transform.Find("Background/MainButtons/NetworkButton").GetComponent<Image>().color = gameStyle.GetColor(Jalrobex_MobilityStyle.secondColor);
        transform.Find("Background/HomeDeco/DecoTop").GetComponent<Image>().color = gameStyle.GetColor(Jalrobex_MobilityStyle.mainColor);
        transform.Find("Background/HomeDeco/DecoBottom").GetComponent<Image>().color = gameStyle.GetColor(Jalrobex_MobilityStyle.mainColor);
        transform.Find("Background/BackAndHomeButton/BackButton").GetComponent<Image>().color = gameStyle.GetColor(Jalrobex_MobilityStyle.mainColor);
        transform.Find("Background/BackAndHomeButton/HomeButton").GetComponent<Image>().color = gameStyle.GetColor(Jalrobex_MobilityStyle.mainColor);

        transform.Find("ShowHideButton").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.SwitchButton);
        transform.Find("ShowHideButton/Arrow").GetComponent<Image>().sprite = gameStyle.GetSprite(Jalrobex_MobilityStyle.SwitchArrow);
    }

    /// <summary>Url call when clicking on a menu button</summary>
    public void UpdateMenu(string url)
    {
        if(animated || url == CurrentUrl)
        {
            return;
        }

        CurrentUrl = url;

        animated = true;
        StartCoroutine(UpdatingMenus(url));
    }

    /// <summary>
    /// Runs one navigation step, and its order matters. Within the same state, the open menu only
    /// gets UpdateState(url). Otherwise the old menu must finish Closing before the mobility 3D
    /// group is hidden and the new state is created. The layout animation comes next, and Init runs
    /// last so the new menu fills MenuZone after the buttons have moved. A URL matching no prefix,
    /// such as "/", yields None, which means no menu and the home layout.
    /// </summary>
    private IEnumerator UpdatingMenus(string url)
    {
        MenuState nextState = MenuState.None;
        if (url.StartsWith(cNetworkStartUrl))
        {
            nextState = MenuState.NetworkView;
        }
        else if(url.StartsWith(cSelectUrl))
        {
            nextState = MenuState.SelectSearchMode;
        }
        else if(url.StartsWith(cMapSearchUrl))
        {
            nextState = MenuState.SearchItineraryByMap;
        }
        else if (url.StartsWith(cItinerarySearchUrl))
        {
            nextState = MenuState.SearchItinerary;
        }
        else if (url.StartsWith(cResultItinerary))
        {
            nextState = MenuState.ItineraryResult;
        }
        else
        {
            nextState = MenuState.None;
        }

        // Staying in the same state keeps the existing IState instance and only passes it the new
        // URL.
        if(nextState == currentState)
        {
            if (currentMenu != null)
            {
                yield return currentMenu.UpdateState(url);
            }
        }
        else
        {
            if(currentMenu != null)
            {
                yield return currentMenu.Closing();
            }

            BaseApplication.GetInstance().Disp3D.HideGroup("mobility");

            switch (nextState)
            {
                case MenuState.ItineraryResult: currentMenu = new ItineraryResultState(); break;
                case MenuState.NetworkView: currentMenu = new ViewNetworkState(); break;
                case MenuState.SelectSearchMode: currentMenu = new SelectSearchState(); break;
                case MenuState.SearchItinerary: currentMenu = new SearchItineraryState(); break;
                case MenuState.SearchItineraryByMap: currentMenu = new SearchItineraryByMapState(); break;
                default: currentMenu = null; break;
            }

            // Saved search endpoints survive only when moving into the text search or the result
            // screen. Every other state change clears them.
            if (nextState != MenuState.ItineraryResult && nextState != MenuState.SearchItinerary)
            {
                ItinerarySearch.DepartureSave = null;
                ItinerarySearch.DestinationSave = null;
            }

            if (nextState == MenuState.SearchItinerary || nextState == MenuState.SearchItineraryByMap)
            {
                lastSearchType = nextState;
            }

            if (nextState == MenuState.None)
            {
                // isHome is set before the animation so the flag is already correct while it runs.
                if (!isHome)
                {
                    isHome = true;
                    yield return MenuToHome.DoAnimation();
                }
            }
            else
            {
                if (isHome)
                {
                    // isHome becomes false only after the home-to-menu animation completes.
                    yield return HomeToMenu.DoAnimation();
                    isHome = false;
                }
            }

            if (currentMenu != null)
            {
                yield return currentMenu.Init(MenuZone, url);
            }
        }
        // Reached on every path, so animated is always released even when no menu exists.
        currentState = nextState;
        animated = false;
    }

    /// <summary>
    /// A menu state provides Init to build itself in the given space from a URL, UpdateState for a
    /// new URL within the same state, and Closing to tear itself down. UpdatingMenus waits on each
    /// as a coroutine.
    /// </summary>
    public interface IState
    {
        IEnumerator Init(RectTransform menuSpace, string url);
        IEnumerator UpdateState(string url);
        IEnumerator Closing();
    }

    private enum MenuState
    {
        NetworkView,
        SelectSearchMode,
        SearchItinerary,
        SearchItineraryByMap,
        ItineraryResult,
        None,
    }
}
