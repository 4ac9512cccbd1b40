/*
 * Builds and animates an information panel for one data node. Init fills a title, an address and
 * three tabs from the node's JSON content: a description with media, phone, web, opening hours,
 * prices and languages; grids of services and equipment; and a go-to tab with walk, cycle and car
 * durations. It hides tabs that have no data, wires the tab and transport buttons, and starts
 * Resize with zero duration to snap the layout. Resize and NavigateToTab are coroutines that build
 * UIAnim groups and sequences, run them, then call ForceRebuild. The fullSize field chooses
 * between a wide layout (1000 times ScreenScale) and a narrow one (308), and every layout helper
 * reads it. Route callbacks keep one journey per transport profile, show only the selected one and
 * move the camera to it; OnClose destroys those journeys along with the panel.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UObject = UnityEngine.Object;

/// <summary>
/// Implements both the resize contract and the menu contract. Init must run before any other
/// member, because every tab, border and button field is looked up there from fixed child paths
/// under RectTr.
/// </summary>
public class DrarimexFicheService : MonoBehaviour, IResizable, IMenu<DrarimexFicheServiceStyle, DrarimexFicheServiceData> {

    #region FICHE

    /// <summary>
    /// Root RectTransform of the panel. Init sets it from this object's own component, and all
    /// child lookups by path start from it.
    /// </summary>
    public RectTransform RectTr { get; set; }

    /// <summary>
    /// Node shown by the panel. Its ContentNode supplies every displayed field, and its MapObject
    /// is switched to mode 1 by OnOpen and back to mode 0 by OnClose.
    /// </summary>
    public DataNode CurrentData {
        get;
        set;
    }

    public bool IsSelected {
        get;
        set;
    }

    /// <summary>
    /// Always false for this panel.
    /// </summary>
    public bool IsPopup {
        get {
            return false;
        }
    }

    /// <summary>
    /// Tab currently faded in. NavigateToTab sets it before animating, and Resize reads it so that
    /// the narrow layout keeps the active tab's button visible.
    /// </summary>
    private RectTransform currentTab;
    /// <summary>
    /// Availability flags read by Resize to decide which tab buttons to fade. SetServicesTab clears
    /// servicesAvailable and SetGoToTab clears gotoAvailable when their tab is hidden.
    /// </summary>
    private bool descriptionAvailable = true;
    private bool servicesAvailable = true;
    private bool gotoAvailable = true;

    /// <summary>
    /// True for the wide 1000-unit layout and false for the narrow 308-unit one. Init sets it from
    /// the parent width, Resize and GetAnimChangeSize_TabDescription recompute it from the target
    /// size, and the phone, web, opening, second-infos, grid and border code reads it.
    /// </summary>
    private bool fullSize = true;

    /// <summary>
    /// Set while a tab-change animation runs. NavigateToTab ignores new requests until it is
    /// cleared, so clicks made during a transition are dropped rather than queued.
    /// </summary>
    private bool tabSwitching = false;
    private Style currentStyle;

    /// <summary>
    /// The three tab content panels. They are found by the Set...Tab methods and faded between by
    /// NavigateToTab.
    /// </summary>
    private RectTransform DescriptionTab;
    private RectTransform ServicesTab;
    private RectTransform GotoTab;
    /// <summary>
    /// Five border pieces that outline the selected tab button. InitButtons finds them as a chain
    /// in which each piece is the first child of the previous one: Left, VerticalLeft, Top,
    /// VerticalRight, Right.
    /// </summary>
    private RectTransform leftBorder;
    private RectTransform verticalLeftBorder;
    private RectTransform topBorder;
    private RectTransform verticalRightBorder;
    private RectTransform rightBorder;
    /// <summary>
    /// Number of visible tab buttons, from 0 to 3, counted in InitButtons. NavigateToTab divides
    /// the 960-unit button row by it to get the width of one tab slot.
    /// </summary>
    private int tabCount;
    private Button descriptionButton;
    private Button servicesButton;
    private Button gotoButton;
    /// <summary>
    /// Grid settings shared by SetGrid and GetAnimChangeSize_TabServices. UpdateGridParams rewrites
    /// them whenever the width mode may have changed.
    /// </summary>
    private GridUtils.GridParameters servicesParams;
    private Button walkButton;
    private Button cycleButton;
    private Button carButton;

    /// <summary>
    /// Fades the requested tab to full alpha and the other two to zero, and moves the border
    /// outline under the tab's button. The index is the button's slot: 0 description, 1 services, 2
    /// go-to. A time left at the float.MinValue default means 0.3 seconds, and Init passes 0 to
    /// switch instantly.
    /// </summary>
    private IEnumerator NavigateToTab(RectTransform tab, int index, float time = float.MinValue) {
        Debug.Log("navigate tab");
        // Nothing happens if a switch is already running or the tab is already current, so
        // tabSwitching is never set twice.
        if(tabSwitching || tab == currentTab) {
            yield break;
        }

        // Route objects are visible only on the go-to tab. Leaving it hides all three journeys,
        // and returning to it shows only the one whose gameObject matches selectedJourney.
        if(GotoTab != null) {
            if(GotoTab != tab) {
                carJourney.gameObject?.SetActive(false);
                cycleJourney.gameObject?.SetActive(false);
                walkJourney.gameObject?.SetActive(false);
            } else {
                // remettre les journey 
                carJourney.gameObject?.SetActive(selectedJourney.gameObject == carJourney.gameObject);
                cycleJourney.gameObject?.SetActive(selectedJourney.gameObject == cycleJourney.gameObject);
                walkJourney.gameObject?.SetActive(selectedJourney.gameObject == walkJourney.gameObject);
            }
        }


        // Claimed before anything is awaited and released only after the rebuild at the end.
        tabSwitching = true;
        currentTab = tab;
        UIAnim_Group anim_group = new UIAnim_Group();

        // change the tab to fade in
        float tabFadeduration = time == float.MinValue ? .3f : time;
        // The three fades run in parallel inside anim_group. Only the tab equal to currentTab gets
        // alpha 1.
        anim_group.AddAnimation(new UIAnim_ChangeAlphaGroup(DescriptionTab, tabFadeduration, DescriptionTab == currentTab ? 1 : 0));
        anim_group.AddAnimation(new UIAnim_ChangeAlphaGroup(ServicesTab, tabFadeduration, ServicesTab == currentTab ? 1 : 0));
        anim_group.AddAnimation(new UIAnim_ChangeAlphaGroup(GotoTab, tabFadeduration, GotoTab == currentTab ? 1 : 0));

        // change the lines selection
        RectTransform buttonsParent = RectTr.Find("Tabs/Buttons").GetComponent<RectTransform>();
        // Width of one tab slot. For example, with ScreenScale 1 and three visible tabs it is 960
        // / 3 = 320; with two tabs it is 480.
        int selectedRectSize = Mathf.RoundToInt(960 * DepartementalMenuManager.ScreenScale / tabCount);

        // hack for autre types
        if(tabCount == 2) {
            // services is missing
            if(servicesButton.gameObject.activeSelf && gotoButton.gameObject.activeSelf) {
                // With two tabs the fixed indices no longer match the slots. If the services and
                // go-to buttons are the ones shown, services moves from 1 to 0 and go-to from 2 to
                // 1. If description and go-to are shown, go-to moves from 2 to 1. If description
                // and services are shown, 0 and 1 are already right.
                index--;
            }
            // description is missing
            else if(descriptionButton.gameObject.activeSelf && gotoButton.gameObject.activeSelf && index == 2) {
                // Go-to takes the second slot when only description and go-to are visible.
                index = 1;
            }
        }


        // Three steps run in order. The vertical borders collapse to height 0 over a third of the
        // fade time, the horizontal pieces resize, and then the vertical borders grow back over
        // another third.
        UIAnim_Sequence border_anim = new UIAnim_Sequence();
        //Hide vertical border
        UIAnim_Group pVBorderGroup = new UIAnim_Group();
        pVBorderGroup.AddAnimation(new UIAnim_ChangeSize(tabFadeduration / 3, verticalLeftBorder, new Vector2(1, 0), InterpolationType.Lerp));
        pVBorderGroup.AddAnimation(new UIAnim_ChangeSize(tabFadeduration / 3, verticalRightBorder, new Vector2(1, 0), InterpolationType.Lerp));
        border_anim.AddAnimation(pVBorderGroup);

        //Change borders size
        UIAnim_Group pTab = new UIAnim_Group();
        // A zero duration makes the horizontal pieces jump while the vertical borders are
        // collapsed, so the jump is not visible. Left spans the slots before the selected one, Top
        // spans the selected slot, and Right takes what is left of the row.
        pTab.AddAnimation(new UIAnim_ChangeSize(0, topBorder, new Vector2(selectedRectSize, 1), InterpolationType.Lerp));
        pTab.AddAnimation(new UIAnim_ChangeSize(0, leftBorder, new Vector2(selectedRectSize * index, 1), InterpolationType.Lerp));
        // Example: row width 960, slot 320 and index 1 give Left 320, Top 320 and Right 960 - 640
        // = 320. Index 0 gives Left 0 and Right 640.
        pTab.AddAnimation(new UIAnim_ChangeSize(0, rightBorder, new Vector2(buttonsParent.rect.size.x - selectedRectSize * (index + 1), 1), InterpolationType.Lerp));
        border_anim.AddAnimation(pTab);

        //Show vertical border
        UIAnim_Group pVBorderGroupR = new UIAnim_Group();
        // In the narrow layout the vertical borders stay at height 0, so only the horizontal
        // pieces outline the selection.
        pVBorderGroupR.AddAnimation(new UIAnim_ChangeSize(tabFadeduration / 3, verticalLeftBorder, new Vector2(1, fullSize ? 44 : 0), InterpolationType.Lerp));
        pVBorderGroupR.AddAnimation(new UIAnim_ChangeSize(tabFadeduration / 3, verticalRightBorder, new Vector2(1, fullSize ? 44 : 0), InterpolationType.Lerp));
        border_anim.AddAnimation(pVBorderGroupR);

        anim_group.AddAnimation(border_anim);

        // The border sequence runs in parallel with the tab fades. The layout rebuild waits until
        // both have finished.
        yield return anim_group.DoAnimation();
        yield return ForceRebuild();

        // Released only after the rebuild, so a new switch cannot start in the middle of the
        // layout pass.
        tabSwitching = false;
    }

    #region RESIZABLE
    /// <summary>
    /// method to move / resize the fiche, the fiche is resized when the biggest picture is used to respect the picture ratio
    /// </summary>
    /// <param name="targetSize">target size expected</param>
    public IEnumerator Resize(Vector2 targetSize, float animDuration) {
        // Collects every size and position change for the target layout into one parallel group:
        // the root, the title, the tab area, each tab, the tab buttons, the borders, and each
        // tab's inner layout. It runs them for animDuration and then rebuilds the layout. Init
        // calls it with duration 0 to apply the starting layout at once.
        UIAnim_Group anim_Group = new UIAnim_Group();
        // MEDIA VIEWER
        GameObject mediaViewer = DescriptionTab.Find("Viewport/DescriptionTabContent/MediaViewer").gameObject;
        // The media viewer resizes itself through its own coroutine. It is added only when
        // SetDescriptionTab has activated it.
        if(mediaViewer.activeSelf) {
            DrarimexMediaViewer viewer = mediaViewer.GetComponent<DrarimexMediaViewer>();
            anim_Group.AddAnimation(new UIAnim_CallCoroutine(viewer.Resize(targetSize, animDuration)));
        }

        /// ANIMATE MAIN RECTTRANSFORM
        float screenScale = DepartementalMenuManager.ScreenScale;
        // Exact float comparison: only a target width of exactly 1000 times ScreenScale selects
        // the wide layout, and any other width selects the narrow one.
        fullSize = targetSize.x == 1000 * DepartementalMenuManager.ScreenScale;
        if(fullSize) {
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(1000, 840) * screenScale, InterpolationType.Lerp));

            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr.Find("Title") as RectTransform, new Vector2(940, 48) * screenScale, InterpolationType.Lerp));

            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr.Find("Tabs") as RectTransform, new Vector2(1000, 675) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(980, 630) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, ServicesTab, new Vector2(980, 630) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(980, 630) * screenScale, InterpolationType.Lerp));

            // In the wide layout every available tab's button fades back to alpha 1 over half the
            // duration.
            if(descriptionAvailable) {
                anim_Group.AddAnimation(new UIAnim_ChangeAlphaGroup(descriptionButton.GetComponent<RectTransform>(), animDuration / 2, 1));
            }
            if(servicesAvailable) {
                anim_Group.AddAnimation(new UIAnim_ChangeAlphaGroup(servicesButton.GetComponent<RectTransform>(), animDuration / 2, 1));
            }
            if(gotoAvailable) {
                anim_Group.AddAnimation(new UIAnim_ChangeAlphaGroup(gotoButton.GetComponent<RectTransform>(), animDuration / 2, 1));
            }

            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 44) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 44) * screenScale, InterpolationType.Lerp));

        }
        // reduced
        else {
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(308, 840) * screenScale, InterpolationType.Lerp));

            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr.Find("Title") as RectTransform, new Vector2(298, 48) * screenScale, InterpolationType.Lerp));

            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr.Find("Tabs") as RectTransform, new Vector2(308, 675) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(300, 630) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, ServicesTab, new Vector2(300, 630) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(300, 630) * screenScale, InterpolationType.Lerp));

            // In the narrow layout the buttons of every tab except the current one fade to 0, so
            // only the active tab's button stays visible.
            if(descriptionAvailable && currentTab != DescriptionTab) {
                anim_Group.AddAnimation(new UIAnim_ChangeAlphaGroup(descriptionButton.GetComponent<RectTransform>(), animDuration / 2, 0));
            }
            if(servicesAvailable && currentTab != ServicesTab) {
                anim_Group.AddAnimation(new UIAnim_ChangeAlphaGroup(servicesButton.GetComponent<RectTransform>(), animDuration / 2, 0));
            }
            if(gotoAvailable && currentTab != GotoTab) {
                anim_Group.AddAnimation(new UIAnim_ChangeAlphaGroup(gotoButton.GetComponent<RectTransform>(), animDuration / 2, 0));
            }
            // In the narrow layout the vertical borders collapse to height 0, matching the 0
            // height NavigateToTab uses when fullSize is false.
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 0) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 0) * screenScale, InterpolationType.Lerp));
        }

        // DESCRIPTION TAB
        anim_Group.AddAnimation(GetAnimChangeSize_TabDescription(targetSize, animDuration));
        anim_Group.AddAnimation(GetAnimChangeSize_TabGoto(targetSize, animDuration));
        // Keep this order. GetAnimChangeSize_TabDescription recomputes fullSize and calls
        // UpdateGridParams, and GetAnimChangeSize_TabServices reads servicesParams as it builds
        // its animations. If the services call ran first, it would use the column count of the
        // previous layout.
        anim_Group.AddAnimation(GetAnimChangeSize_TabServices(targetSize, animDuration));

        // Waits one frame before the animations start.
        yield return null;
        yield return anim_Group.DoAnimation();

        // After the animated sizes settle, layout groups are rebuilt so that content sized by
        // layout components follows them.
        yield return ForceRebuild();
    }

    /// <summary>
    /// Waits for a fixed update, forces an immediate layout rebuild of the description content, the
    /// services tab, the go-to tab and the root, then waits one more fixed update so callers resume
    /// after the rebuilt layout is in place.
    /// </summary>
    private IEnumerator ForceRebuild() {
        yield return new WaitForFixedUpdate();
        // The description content is rebuilt through its Viewport child, while the other tabs are
        // rebuilt from their own roots.
        LayoutRebuilder.ForceRebuildLayoutImmediate(DescriptionTab.Find("Viewport/DescriptionTabContent") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(ServicesTab);
        LayoutRebuilder.ForceRebuildLayoutImmediate(GotoTab);
        LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        yield return new WaitForFixedUpdate();

    }

    /// <summary>
    /// Animation group for the description tab's inner layout: the description text width, the
    /// FirstInfos and SecondInfos blocks with heights measured from their text, and the
    /// repositioning of the phone, web, opening, prices and language items between side-by-side and
    /// stacked arrangements.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabDescription(Vector2 targetSize, float animDuration) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        RectTransform contentParent = DescriptionTab.Find("Viewport/DescriptionTabContent").GetComponent<RectTransform>();
        float screenScale = DepartementalMenuManager.ScreenScale;

        RectTransform descriptionText = contentParent.Find("Description") as RectTransform;
        fullSize = targetSize.x == 1000 * screenScale;
        // Refreshes the services grid settings for the new mode. Resize relies on this call
        // happening here.
        UpdateGridParams();
        if(fullSize) {
            // Only the width is animated (960 or 280 times scale). With forceY false the text
            // keeps the height its own layout gives it.
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, descriptionText, new Vector2(960, 0) * screenScale, InterpolationType.Lerp, forceY: false));
        } else {
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, descriptionText, new Vector2(280, 0) * screenScale, InterpolationType.Lerp, forceY: false));
        }

        RectTransform firstInfo = DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos") as RectTransform;
        // Both info blocks share this width: 960 in the wide layout and 300 in the narrow one,
        // before scaling.
        int firstInfoWidth = !fullSize ? 300 : 960;
        // The height comes from GetFirstInfoHeight, which already multiplies by ScreenScale, so it
        // is not scaled again here.
        anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, firstInfo, new Vector2(firstInfoWidth * screenScale, GetFirstInfoHeight(fullSize)), InterpolationType.Lerp));

        anim_Group.AddAnimation(GetPhoneAnimation(firstInfo, animDuration, screenScale));
        anim_Group.AddAnimation(GetWebSiteAnimation(firstInfo, animDuration, screenScale));
        anim_Group.AddAnimation(GetOpeningAnimation(firstInfo, animDuration, screenScale));

        RectTransform secondInfo = DescriptionTab.Find("Viewport/DescriptionTabContent/SecondInfos") as RectTransform;
        anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, secondInfo, new Vector2(firstInfoWidth * screenScale, GetSecondInfoHeight(fullSize)), InterpolationType.Lerp));

        anim_Group.AddAnimation(GetSecondInfosAnimation(secondInfo, animDuration, screenScale));

        return anim_Group;
    }

    /// <summary>
    /// Wide layout: the phone value sits to the right of its title at (165, -13). Narrow layout:
    /// the title moves up to y 15 and the value drops below it to (60, -25), both at x 60.
    /// Positions are multiplied by screenScale.
    /// </summary>
    private UIAnimation GetPhoneAnimation(RectTransform firstInfo, float animDuration, float screenScale) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        RectTransform phoneTitleTr = firstInfo.Find("Column1/Phone/Title") as RectTransform;
        RectTransform phoneValueTr = firstInfo.Find("Column1/Phone/PhoneValue") as RectTransform;

        if(fullSize) {
            // phone title
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, phoneTitleTr, new Vector3(60, 0, 0) * screenScale, InterpolationType.Lerp));
            // phone value
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, phoneValueTr, new Vector3(165, -13, 0) * screenScale, InterpolationType.Lerp));

        } else {
            // phone title
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, phoneTitleTr, new Vector3(60, 15, 0) * screenScale, InterpolationType.Lerp));
            // phone value
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, phoneValueTr, new Vector3(60, -25, 0) * screenScale, InterpolationType.Lerp));
        }



        return anim_Group;
    }
    /// <summary>
    /// Moves the web block and its button. Wide layout: block at y -80, button at x 205. Narrow
    /// layout: block at y -115, under the stacked phone lines, with the button at x 130 to fit the
    /// 300-unit width.
    /// </summary>
    private UIAnimation GetWebSiteAnimation(RectTransform firstInfo, float animDuration, float screenScale) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        RectTransform webTr = firstInfo.Find("Column1/Web") as RectTransform;
        RectTransform webButtonTr = firstInfo.Find("Column1/Web/WebButton") as RectTransform;

        if(fullSize) {
            // web parent button
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, webTr, new Vector3(0, -80, 0) * screenScale, InterpolationType.Lerp));

            // web button
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, webButtonTr, new Vector3(205, -20, 0) * screenScale, InterpolationType.Lerp));
        } else {
            // web parent button
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, webTr, new Vector3(0, -115, 0) * screenScale, InterpolationType.Lerp));

            // web button
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, webButtonTr, new Vector3(130, -20, 0) * screenScale, InterpolationType.Lerp));
        }

        return anim_Group;
    }

    /// <summary>
    /// Column2 holds the opening hours. In the wide layout it sits in the right half at x 480 with
    /// 480-wide text. In the narrow layout it moves under Column1 at y -180 and its text narrows to
    /// 280. Only text widths are forced; heights follow the text.
    /// </summary>
    private UIAnimation GetOpeningAnimation(RectTransform firstInfo, float animDuration, float screenScale) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        RectTransform openingTr = firstInfo.Find("Column2") as RectTransform;
        RectTransform openingTextTr = firstInfo.Find("Column2/OpeningText") as RectTransform;

        // opening parent
        if(fullSize) {
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, openingTr, new Vector3(480, 0, 0) * screenScale, InterpolationType.Lerp));
            // opening text
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, openingTextTr, new Vector2(480, 0) * screenScale, InterpolationType.Lerp, forceY: false));
        } else {
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, openingTr, new Vector3(0, -180, 0) * screenScale, InterpolationType.Lerp));

            // opening text
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, openingTextTr, new Vector2(280, 0) * screenScale, InterpolationType.Lerp, forceY: false));
        }

        return anim_Group;
    }

    /// <summary>
    /// Prices sit in Column1 and languages in Column2. The wide layout keeps them side by side,
    /// with prices at x 0 and languages at x 480. The narrow layout puts languages on top at the
    /// origin and prices below at y -120, with both texts 230 wide.
    /// </summary>
    private UIAnimation GetSecondInfosAnimation(RectTransform secondInfo, float animDuration, float screenScale) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        RectTransform leftColumn = secondInfo.Find("Column1") as RectTransform;
        RectTransform pricesTextTr = secondInfo.Find("Column1/PricesText") as RectTransform;
        RectTransform rightColumn = secondInfo.Find("Column2") as RectTransform;
        RectTransform langValueTr = secondInfo.Find("Column2/LanguageValue") as RectTransform;

        if(fullSize) {
            // prices parent
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, leftColumn, new Vector3(0, 0, 0) * screenScale, InterpolationType.Lerp));
            // prices text
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, pricesTextTr, new Vector2(400, 0) * screenScale, InterpolationType.Lerp, forceY: false));

            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, rightColumn, new Vector3(480, 0, 0) * screenScale, InterpolationType.Lerp));
            // language text
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, langValueTr, new Vector2(420, 0) * screenScale, InterpolationType.Lerp, forceY: false));

        } else {
            // prices parent
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, leftColumn, new Vector3(0, -120, 0) * screenScale, InterpolationType.Lerp));
            // prices text
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, pricesTextTr, new Vector2(230, 0) * screenScale, InterpolationType.Lerp, forceY: false));

            // In the narrow layout the language column takes the origin, so languages are shown
            // above prices.
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, rightColumn, new Vector3(0, 0, 0) * screenScale, InterpolationType.Lerp));
            // language text
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, langValueTr, new Vector2(230, 0) * screenScale, InterpolationType.Lerp, forceY: false));

        }

        return anim_Group;
    }

    /// <summary>
    /// Go-to tab layout. The wide layout places distance, walk, cycle and car in one row (x 180,
    /// 480, 680, 880) with two vertical separators 172 high and collapses separators 2 to 4 to
    /// zero. The narrow layout stacks them in a column at x 150, y 0, -210, -420 and -630, with
    /// every separator turned into a 230-wide horizontal line.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabGoto(Vector2 targetSize, float animDuration) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        float screenScale = DepartementalMenuManager.ScreenScale;

        var goToContent = GotoTab.Find("Viewport/GotoTabContent");
        RectTransform textTr = goToContent.Find("Text") as RectTransform;
        RectTransform addressIconTr = goToContent.Find("Adresse/IconAddress") as RectTransform;
        RectTransform addressTextTr = goToContent.Find("Adresse/AddressText") as RectTransform;
        RectTransform distancesTr = goToContent.Find("Distances") as RectTransform;
        RectTransform separatorLeftTr = distancesTr.Find("SeparatorLeft") as RectTransform;
        RectTransform separatorRightTr = distancesTr.Find("SeparatorRight") as RectTransform;
        RectTransform separator2Tr = distancesTr.Find("Separator2") as RectTransform;
        RectTransform separator3Tr = distancesTr.Find("Separator3") as RectTransform;
        RectTransform separator4Tr = distancesTr.Find("Separator4") as RectTransform;
        RectTransform distanceTr = distancesTr.Find("Distance") as RectTransform;
        RectTransform walkTr = distancesTr.Find("Walk") as RectTransform;
        RectTransform cycleTr = distancesTr.Find("Cycle") as RectTransform;
        RectTransform carTr = distancesTr.Find("Car") as RectTransform;

        /// FULL SIZE
        if(targetSize.x == 1000 * screenScale) {
            // text 
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, textTr, new Vector2(960, 170) * screenScale, InterpolationType.Lerp, forceY: false));

            // address icon
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, addressIconTr, new Vector2(334, -20) * screenScale, InterpolationType.Lerp));

            // address text
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, addressTextTr, new Vector2(460, 0) * screenScale, InterpolationType.Lerp));
            // The address text is moved and resized separately: 460 by 250 beside the icon when
            // wide, 231 by 250 when narrow.
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, addressTextTr, new Vector2(460, 250) * screenScale, InterpolationType.Lerp));

            // distances tr
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, distancesTr, new Vector2(960, 170) * screenScale, InterpolationType.Lerp));

            // separator left
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration / 2, separatorLeftTr, new Vector2(35, -85) * screenScale, InterpolationType.Lerp));
            // The left separator first shrinks to a 1×1 dot over half the time and then grows to a
            // 1×172 vertical line over the other half. It changes orientation through a point
            // instead of stretching diagonally. Its move runs in parallel for half the duration.
            UIAnim_Sequence pSeparatorLeft = new UIAnim_Sequence();
            pSeparatorLeft.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorLeftTr, new Vector2(1, 1) * screenScale, InterpolationType.Lerp));
            pSeparatorLeft.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorLeftTr, new Vector2(1, 172) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(pSeparatorLeft);

            // separator right
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separatorRightTr, new Vector2(330, -85) * screenScale, InterpolationType.Lerp));
            UIAnim_Sequence pSeparatorRight = new UIAnim_Sequence();
            pSeparatorRight.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorRightTr, new Vector2(1, 1) * screenScale, InterpolationType.Lerp));
            pSeparatorRight.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorRightTr, new Vector2(1, 172) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(pSeparatorRight);

            // separator2
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, separator2Tr, new Vector2(0, 0) * screenScale, InterpolationType.Lerp));
            // In the wide layout separators 2 to 4 shrink to zero size at the origin, which hides
            // them without deactivating them.
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separator2Tr, new Vector2(0, 0) * screenScale, InterpolationType.Lerp));

            // separator3
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, separator3Tr, new Vector2(0, 0) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separator3Tr, new Vector2(0, 0) * screenScale, InterpolationType.Lerp));

            // separator4
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, separator4Tr, new Vector2(0, 0) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separator4Tr, new Vector2(0, 0) * screenScale, InterpolationType.Lerp));

            // distance
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, distanceTr, new Vector2(180, 0) * screenScale, InterpolationType.Lerp));

            // walk 
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, walkTr, new Vector2(480, 0) * screenScale, InterpolationType.Lerp));

            // cycle 
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, cycleTr, new Vector2(680, 0) * screenScale, InterpolationType.Lerp));

            // car
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, carTr, new Vector2(880, 0) * screenScale, InterpolationType.Lerp));
        }
        /// SMALL SIZE
        else {
            // text 
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, textTr, new Vector2(260, 170) * screenScale, InterpolationType.Lerp, forceY: false));

            // address icon
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, addressIconTr, new Vector2(360, -20) * screenScale, InterpolationType.Lerp));

            // address text
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, addressTextTr, new Vector2(390, -30) * screenScale, InterpolationType.Lerp));
            // Narrow address text is 231 wide so it fits beside the icon at x 360 within the
            // 300-unit panel.
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, addressTextTr, new Vector2(231, 250) * screenScale, InterpolationType.Lerp));

            // distances tr
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, distancesTr, new Vector2(300, 820) * screenScale, InterpolationType.Lerp));

            // separator left
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separatorLeftTr, new Vector2(150, 20) * screenScale, InterpolationType.Lerp));
            // The same shrink-then-grow sequence as the wide branch, ending as a 230×1 horizontal
            // line between stacked items.
            UIAnim_Sequence pSeparatorLeft = new UIAnim_Sequence();
            pSeparatorLeft.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorLeftTr, new Vector2(1, 1) * screenScale, InterpolationType.Lerp));
            pSeparatorLeft.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorLeftTr, new Vector2(230, 1) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(pSeparatorLeft);

            // separator right
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separatorRightTr, new Vector2(150, -190) * screenScale, InterpolationType.Lerp));
            UIAnim_Sequence pSeparatorRight = new UIAnim_Sequence();
            pSeparatorRight.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorRightTr, new Vector2(1, 1) * screenScale, InterpolationType.Lerp));
            pSeparatorRight.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, separatorRightTr, new Vector2(230, 1) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(pSeparatorRight);

            // separator2
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, separator2Tr, new Vector2(230, 1) * screenScale, InterpolationType.Lerp));
            // Separators 2 to 4 become horizontal lines at y 430, 220 and 0, alongside the stacked
            // distance and duration items.
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separator2Tr, new Vector2(35, 430) * screenScale, InterpolationType.Lerp));

            // separator3
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, separator3Tr, new Vector2(230, 1) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separator3Tr, new Vector2(35, 220) * screenScale, InterpolationType.Lerp));

            // separator4
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, separator4Tr, new Vector2(230, 1) * screenScale, InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, separator4Tr, new Vector2(35, 0) * screenScale, InterpolationType.Lerp));

            // distance
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, distanceTr, new Vector2(150, 0) * screenScale, InterpolationType.Lerp));

            // walk 
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, walkTr, new Vector2(150, -210) * screenScale, InterpolationType.Lerp));

            // cycle 
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, cycleTr, new Vector2(150, -420) * screenScale, InterpolationType.Lerp));

            // car
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, carTr, new Vector2(150, -630) * screenScale, InterpolationType.Lerp));
        }

        return anim_Group;
    }

    /// <summary>
    /// Re-lays out the services and equipment grids with the current servicesParams: four columns
    /// when wide and one when narrow. Each child is animated to its grid cell and cell size, and
    /// each container's height is set to fit its rows.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabServices(Vector2 targetSize, float animDuration) {
        UIAnim_Group anim_Group = new UIAnim_Group();

        float screenScale = DepartementalMenuManager.ScreenScale;
        RectTransform adaptGrid = ServicesTab.Find("Viewport/VerticalLayout/SeparatorWrapper") as RectTransform;
        // Picks the separator line width (960 or 300 before scaling) from the raw target width.
        if(targetSize.x == 1000) {
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, adaptGrid, new Vector2(960, 1) * screenScale, InterpolationType.Lerp));
        } else {
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, adaptGrid, new Vector2(300, 1) * screenScale, InterpolationType.Lerp));
        }

        RectTransform serviceTr = ServicesTab.Find("Viewport/VerticalLayout/Services") as RectTransform;
        // One grid position is requested per existing child, in child order, so the loop below
        // pairs positions and children by index.
        var lPositions = GridUtils.GetPositionForItems(serviceTr.childCount, servicesParams);
        // Height equals rows × cell height plus (rows − 1) × vertical spacing, rounded up. At
        // ScreenScale 1, six items in four columns give 2 rows: 2×30 + 1×20 = 80. In one column
        // they give 6×30 + 5×20 = 280. With no children the formula gives −20.
        float sHeight = servicesParams.cellSize.y * Mathf.Ceil(serviceTr.childCount / (float)servicesParams.columnCount);
        sHeight += servicesParams.spacing.y * (Mathf.Ceil(serviceTr.childCount / (float)servicesParams.columnCount) - 1);
        sHeight = Mathf.Ceil(sHeight);

        // Only the height is forced. forceX false leaves the container's width to its layout.
        anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, serviceTr, new Vector2(0f, sHeight), forceX: false));
        // Children are moved and resized in parallel with the container.
        for(int i = 0; i < lPositions.Count; i++) {
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, serviceTr.GetChild(i) as RectTransform, lPositions[i], InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, serviceTr.GetChild(i) as RectTransform, servicesParams.cellSize, InterpolationType.Lerp));
        }

        // Equipment uses the same parameters and height formula as services, so both grids keep
        // the same column count.
        RectTransform equipmentsTr = ServicesTab.Find("Viewport/VerticalLayout/Equipments") as RectTransform;
        lPositions = GridUtils.GetPositionForItems(equipmentsTr.childCount, servicesParams);
        float eHeight = servicesParams.cellSize.y * Mathf.Ceil(equipmentsTr.childCount / (float)servicesParams.columnCount);
        eHeight += servicesParams.spacing.y * (Mathf.Ceil(equipmentsTr.childCount / (float)servicesParams.columnCount) - 1);
        eHeight = Mathf.Ceil(eHeight);

        anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, equipmentsTr, new Vector2(0, eHeight), forceX: false));
        for(int i = 0; i < lPositions.Count; i++) {
            anim_Group.AddAnimation(new UIAnim_GoToPosition(animDuration, equipmentsTr.GetChild(i) as RectTransform, lPositions[i], InterpolationType.Lerp));
            anim_Group.AddAnimation(new UIAnim_ChangeSize(animDuration, equipmentsTr.GetChild(i) as RectTransform, servicesParams.cellSize, InterpolationType.Lerp));
        }
        return anim_Group;
    }

    /// <summary>
    /// Measures the height the Text would need if it were the given width. It uses the text's own
    /// generation settings with its current height and rounds the preferred height up to a whole
    /// number. The info-block heights are built from this value.
    /// </summary>
    private int GetTextHeight(Text txt, float width) {
        TextGenerator textGen = new TextGenerator();
        Vector2 size = txt.rectTransform.rect.size;
        size.x = width;
        TextGenerationSettings settings = txt.GetGenerationSettings(size);
        // An empty string gives the height of no lines, so the blocks fall back to their fixed
        // padding.
        return Mathf.CeilToInt(textGen.GetPreferredHeight(txt.text, settings));
    }

    /// <summary>
    /// Height for the FirstInfos block. In the wide layout the phone column and the opening column
    /// sit side by side, so the taller of the two is used. In the narrow layout opening, phone and
    /// web are stacked, so their heights are added.
    /// </summary>
    private float GetFirstInfoHeight(bool fullWidth) {

        float height;
        float screenScale = DepartementalMenuManager.ScreenScale;
        RectTransform firstInfoTr = DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos") as RectTransform;
        if(fullWidth) {
            // Example at scale 1: phone needs 110 and opening needs 50 plus its text at 480 wide.
            // For 60 units of text, max(110, 110) = 110.
            float phoneHeight = (50 + 60) * screenScale;
            float openingHeight = (30 + 20) * screenScale + GetTextHeight(firstInfoTr.Find("Column2/OpeningText").GetComponent<Text>(), 480 * screenScale);
            height = Mathf.Max(phoneHeight, openingHeight);
        } else {
            // Example at scale 1 with opening text 90 high at 280 wide: (50 + 90) + 110 + 70 =
            // 320.
            float openingHeight = (30 + 20) * screenScale + GetTextHeight(firstInfoTr.Find("Column2/OpeningText").GetComponent<Text>(), 280 * screenScale);
            float phoneHeight = (50 + 60) * screenScale;
            float websiteHeight = (20 + 50) * screenScale;
            height = openingHeight + phoneHeight + websiteHeight;
        }


        return height;
    }

    /// <summary>
    /// Height for the SecondInfos block, measured the same way: the larger column when wide, or the
    /// sum of both columns plus 60 for titles when stacked.
    /// </summary>
    private float GetSecondInfoHeight(bool fullWidth) {
        float height;
        float screenScale = DepartementalMenuManager.ScreenScale;
        RectTransform secondInfoTr = DescriptionTab.Find("Viewport/DescriptionTabContent/SecondInfos") as RectTransform;
        if(fullWidth) {
            // Each column needs 120 plus its text measured at that column's wide width (400 for
            // prices, 420 for languages). Example: 40 and 80 of text give max(160, 200) = 200.
            float infoHeight = 120 * screenScale + GetTextHeight(secondInfoTr.Find("Column1/PricesText").GetComponent<Text>(), 400 * screenScale);
            float langHeight = 120 * screenScale + GetTextHeight(secondInfoTr.Find("Column2/LanguageValue").GetComponent<Text>(), 420 * screenScale);
            height = Mathf.Max(infoHeight, langHeight);
        } else {
            // Both texts are measured at 230. Example: 40 and 80 of text give 160 + 200 + 60 =
            // 420.
            float infoHeight = 120 * screenScale + GetTextHeight(secondInfoTr.Find("Column1/PricesText").GetComponent<Text>(), 230 * screenScale);
            float langHeight = 120 * screenScale + GetTextHeight(secondInfoTr.Find("Column2/LanguageValue").GetComponent<Text>(), 230 * screenScale);
            float titlesHeight = 60 * screenScale;
            height = infoHeight + langHeight + titlesHeight;
        }
        return height;
    }


    #endregion
    #region INIT
    /// <summary>
    /// method called to init the whole fiche
    /// </summary>
    /// <param name="pDesc">node describing a local, and all data linked to this local</param>
    /// <param name="pParent">parent created  to handle overlay</param>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle) {
        // Attaches the panel to pParent, fills every section from pDesc, wires the buttons,
        // applies style and language, and starts a zero-duration Resize.
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        // Reparented first and centred at the origin of the parent. The parent's width then
        // decides the starting layout.
        RectTr.SetParent(pParent);
        RectTr.anchoredPosition3D = Vector3.zero;
        currentStyle = pStyle;

        // This local shadows the fullSize field. It holds the starting target size, 1000×1080 or
        // 308×1080 before scaling, while this.fullSize holds the flag.
        Vector2 fullSize = new Vector2(1000, 1080);
        // Exact comparison: only a parent exactly 1000 × ScreenScale wide starts in the wide
        // layout.
        this.fullSize = (pParent as RectTransform).rect.size.x == 1000 * DepartementalMenuManager.ScreenScale;
        if(!this.fullSize) {
            fullSize = new Vector2(308, 1080);
        }
        // UpdateGridParams must come before SetServicesTab, because SetGrid places items with
        // servicesParams. The three Set...Tab calls must come before InitButtons, which hides each
        // button whose tab they deactivated and counts the remaining buttons.
        UpdateGridParams();
        SetMainInfos();
        SetDescriptionTab();
        SetServicesTab();
        SetGoToTab();
        // SetStyles and SetLanguage come after the tab fields are assigned, because they look
        // children up through them.
        InitButtons();
        SetStyles();
        SetLanguage();

        // Runs as a coroutine alongside the instant tab selection that InitButtons started. With
        // duration 0, the layout is applied over the next frames rather than before Init returns.
        StartCoroutine(Resize(fullSize * DepartementalMenuManager.ScreenScale, 0f));
    }

    /// <summary>
    /// Finds the border chain and tab buttons, shows a button only if its tab is active, counts
    /// them into tabCount, and hooks up the tab, itinerary, transport and website buttons.
    /// </summary>
    private void InitButtons() {
        // Each border piece is the first child of the previous one, so this depends on the order
        // of the hierarchy.
        leftBorder = RectTr.Find("Tabs/Buttons/Borders/Left").GetComponent<RectTransform>();
        verticalLeftBorder = leftBorder.GetChild(0).GetComponent<RectTransform>();
        topBorder = verticalLeftBorder.GetChild(0).GetComponent<RectTransform>();
        verticalRightBorder = topBorder.GetChild(0).GetComponent<RectTransform>();
        rightBorder = verticalRightBorder.GetChild(0).GetComponent<RectTransform>();
        descriptionButton = RectTr.Find("Tabs/Buttons/DescriptionButton").GetComponent<Button>();
        servicesButton = RectTr.Find("Tabs/Buttons/ServicesButton").GetComponent<Button>();
        gotoButton = RectTr.Find("Tabs/Buttons/GotoButton").GetComponent<Button>();

        // Buttons follow their tab's activeSelf. SetServicesTab and SetGoToTab deactivate tabs
        // with no content.
        descriptionButton.gameObject.SetActive(DescriptionTab.gameObject.activeSelf);
        servicesButton.gameObject.SetActive(ServicesTab.gameObject.activeSelf);
        gotoButton.gameObject.SetActive(GotoTab.gameObject.activeSelf);

        // tabCount is recounted from scratch. NavigateToTab divides by it when it sizes the
        // border.
        tabCount = 0;
        tabCount += descriptionButton.gameObject.activeSelf ? 1 : 0;
        tabCount += servicesButton.gameObject.activeSelf ? 1 : 0;
        tabCount += gotoButton.gameObject.activeSelf ? 1 : 0;

        // Each listener passes a fixed index: 0, 1 or 2. NavigateToTab remaps it when only two
        // tabs are visible.
        descriptionButton.onClick.AddListener(() => StartCoroutine(NavigateToTab(DescriptionTab, 0)));
        servicesButton.onClick.AddListener(() => StartCoroutine(NavigateToTab(ServicesTab, 1)));
        gotoButton.onClick.AddListener(() => StartCoroutine(NavigateToTab(GotoTab, 2)));

        // Opens the first visible tab instantly (time 0), checking description, then services.
        // Go-to is the fallback, also used when neither of the first two is visible.
        if(descriptionButton.gameObject.activeSelf) {
            StartCoroutine(NavigateToTab(DescriptionTab, 0, 0));
        } else if(servicesButton.gameObject.activeSelf) {
            StartCoroutine(NavigateToTab(ServicesTab, 1, 0));
        } else {
            StartCoroutine(NavigateToTab(GotoTab, 2, 0));
        }


        // The ViewButton opens a QR popup for the destination.
        RectTransform btns = GotoTab.Find("Viewport/GotoTabContent/ViewButton").GetComponent<RectTransform>();
        btns.GetComponent<Button>().onClick.AddListener(LaunchDestinationPopup);

        // walk
        walkButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Walk").GetComponent<Button>();
        // Each transport button passes its profile and its callback. The callback receives a
        // computed journey, or a cached one.
        walkButton.onClick.AddListener(() => {
            GotoButtonClicked(ORS.TransportProfile.FootWalking, WalkCalculated);
        });
        // cycle
        cycleButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle").GetComponent<Button>();
        cycleButton.onClick.AddListener(() => {
            GotoButtonClicked(ORS.TransportProfile.CyclingRegular, CycleCalculated);
        });
        // car
        carButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Car").GetComponent<Button>();
        carButton.onClick.AddListener(() => {
            GotoButtonClicked(ORS.TransportProfile.DrivingCar, CarCalculated);
        });

        // The website button opens a QR popup of the node's web field.
        RectTransform webTr = DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos/Column1/Web/WebButton") as RectTransform;
        Button webButton = webTr.GetComponent<Button>();
        webButton.onClick.AddListener(LaunchWebPopup);
    }

    /// <summary>
    /// Handles a transport button. It does nothing unless a JourneyModule is available. It
    /// highlights the chosen profile's icon, reuses the journey already cached for that profile if
    /// it has a gameObject, and otherwise starts GetTrackFromDefaultCenter with the given callback.
    /// </summary>
    private void GotoButtonClicked(ORS.TransportProfile type, UnityAction<JourneyModule.Journey> action) {
        // When the module lookup fails, the click leaves the icons and journeys as they are.
        if(BaseApplication.GetModule<JourneyModule>(out var instance)) {
            bool getTrack = true;
            // All three icons go back to the normal go-to colour first, so only the chosen one
            // ends up in the selected colour.
            walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);
            cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);
            carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);

            switch(type) {
                case ORS.TransportProfile.FootWalking:
                    walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor_selected);
                    // A journey with a gameObject counts as already computed. It was filled by
                    // SetGoToTab or a previous callback and is shown again without a new request.
                    if(walkJourney.gameObject != null) {
                        WalkCalculated(walkJourney);
                        getTrack = false;
                    }
                    break;
                case ORS.TransportProfile.DrivingCar:
                    carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor_selected);
                    if(carJourney.gameObject != null) {
                        CarCalculated(carJourney);
                        getTrack = false;
                    }
                    break;
                case ORS.TransportProfile.CyclingRegular:
                    cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor_selected);
                    if(cycleJourney.gameObject != null) {
                        CycleCalculated(cycleJourney);
                        getTrack = false;
                    }
                    break;
            }

            // The request runs as a coroutine, and the callback applies the result when the
            // journey arrives.
            if(getTrack) {
                StartCoroutine(instance.GetTrackFromDefaultCenter(CurrentData, type, action));
            }
        }
    }

    /// <summary>
    /// One journey per transport profile, plus the one currently shown. SetGoToTab fills them from
    /// JourneyAlreadyCalculated, and the ...Calculated callbacks replace them. A non-null
    /// gameObject means that profile has a route. OnClose destroys the three profile objects.
    /// </summary>
    private JourneyModule.Journey selectedJourney;
    private JourneyModule.Journey walkJourney;
    private JourneyModule.Journey cycleJourney;
    private JourneyModule.Journey carJourney;

    /// <summary>
    /// Applies a walking journey. It marks it as selected, writes its duration, caches it, shows
    /// its object while hiding the other two profiles, centres the camera on its points, and writes
    /// its distance.
    /// </summary>
    private void WalkCalculated(JourneyModule.Journey lJourney) {
        selectedJourney = lJourney;
        Transform goToContent = GotoTab.Find("Viewport/GotoTabContent");
        goToContent.Find("Distances/Walk/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        walkJourney = lJourney;
        // Only one route object is visible at a time. NavigateToTab also relies on selectedJourney
        // to restore it.
        walkJourney.gameObject.SetActive(true);

        cycleJourney.gameObject?.SetActive(false);
        carJourney.gameObject?.SetActive(false);

        var camMgr = BaseApplication.GetInstance().CameraMgr;
        // The camera moves to the centre that CenteringCoordsOn computes from the journey's
        // points, in Basic mode.
        Vector3 coordCenter = camMgr.CenteringCoordsOn(walkJourney.Points);

        camMgr.GoTo(coordCenter, true, CamMode.Basic);




        // Metres are converted to kilometres with one decimal and a dot separator in every
        // culture. For example, 12345 m gives "12.3km".
        goToContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000f).ToString("0.0km", System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Same steps as WalkCalculated for the cycling profile: select, write duration, cache, show
    /// only this route, centre the camera, write distance.
    /// </summary>
    private void CycleCalculated(JourneyModule.Journey lJourney) {
        selectedJourney = lJourney;
        Transform goToContent = GotoTab.Find("Viewport/GotoTabContent");
        goToContent.Find("Distances/Cycle/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        cycleJourney = lJourney;
        cycleJourney.gameObject.SetActive(true);

        walkJourney.gameObject?.SetActive(false);
        carJourney.gameObject?.SetActive(false);

        var camMgr = BaseApplication.GetInstance().CameraMgr;
        Vector3 coordCenter = camMgr.CenteringCoordsOn(cycleJourney.Points);

        camMgr.GoTo(coordCenter, true, CamMode.Basic);


        goToContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000f).ToString("0.0km", System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Same steps for the car profile.
    /// </summary>
    private void CarCalculated(JourneyModule.Journey lJourney) {
        selectedJourney = lJourney;
        Transform goToContent = GotoTab.Find("Viewport/GotoTabContent");
        goToContent.Find("Distances/Car/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        carJourney = lJourney;
        carJourney.gameObject?.SetActive(true);

        cycleJourney.gameObject?.SetActive(false);
        walkJourney.gameObject?.SetActive(false);

        var camMgr = BaseApplication.GetInstance().CameraMgr;
        Vector3 coordCenter = camMgr.CenteringCoordsOn(carJourney.Points);
        camMgr.GoTo(coordCenter, true, CamMode.Basic);

        goToContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000f).ToString("0.0km", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The popup shows the node name and a geographic QR code built by Conversion.GetGeoQRCode.
    /// </summary>
    private void LaunchDestinationPopup() {
        DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.destination, CurrentData.Name, Conversion.GetGeoQRCode(CurrentData));
    }

    /// <summary>
    /// The QR popup content is the node's web field. The button is active only when
    /// SetDescriptionTab_FirstInfos found that field non-empty.
    /// </summary>
    private void LaunchWebPopup() {
        DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.web, CurrentData.Name, CurrentData.ContentNode[DrarimexFicheServiceData.web.Value]);
    }

    /// <summary>
    /// Sets the shared grid settings from fullSize. Both modes use 225×30 cells and 20-unit spacing
    /// scaled by ScreenScale; the wide mode has 4 columns and the narrow mode 1. Padding is zero,
    /// so SetGrid adds nothing for it.
    /// </summary>
    private void UpdateGridParams() {
        float screenScale = DepartementalMenuManager.ScreenScale;
        // For example, at ScreenScale 1 four 225-wide cells with 20 spacing need 4×225 + 3×20 =
        // 960, which matches the wide content width.
        if(fullSize) {
            servicesParams.cellSize = new Vector2(225, 30) * screenScale;
            servicesParams.columnCount = 4;
            servicesParams.spacing = new Vector2(20, 20) * screenScale;
            servicesParams.padding = Vector4.zero * screenScale;
            return;
        }

        servicesParams.cellSize = new Vector2(225, 30) * screenScale;
        servicesParams.columnCount = 1;
        servicesParams.spacing = new Vector2(20, 20) * screenScale;
        servicesParams.padding = Vector4.zero * screenScale;
    }

    /// <summary>
    /// Fills the header. The title is the node name. The type line is shown only when TypeCard is
    /// non-empty. The address line is chosen from the city, postal and address fields.
    /// </summary>
    private void SetMainInfos() {
        // NAME
        Text TitleTxt = RectTr.Find("Title").GetComponent<Text>();
        TitleTxt.text = CurrentData.Name;
        // TYPE
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.TypeCard.Value])) {
            // The Type child is shown and filled only when the node has a TypeCard value;
            // otherwise it is hidden.
            RectTransform addressTr = RectTr.Find("Type").GetComponent<RectTransform>();
            addressTr.gameObject.gameObject.SetActive(true);
            addressTr.GetComponent<Text>().text = CurrentData.ContentNode[DrarimexFicheServiceData.TypeCard.Value];
        } else {
            RectTransform addressTr = RectTr.Find("Type").GetComponent<RectTransform>();
            addressTr.gameObject.SetActive(false);
        }
        // ADRESS
        Text addressTxt = RectTr.Find("AdressLine/Text").GetComponent<Text>();
        // When a city is present the line reads postal code, a space, then city. An empty postal
        // code leaves a leading space.
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.city.Value])) {
            (addressTxt.transform.parent).gameObject.SetActive(true);
            addressTxt.text = (CurrentData.ContentNode[DrarimexFicheServiceData.postal.Value]) + " " + (CurrentData.ContentNode[DrarimexFicheServiceData.city.Value]);
        }
        // specific: must not be handled otherwise // sdk issue
        else if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.address.Value]) && !CurrentData.ContentNode[DrarimexFicheServiceData.address.Value].Value.Contains('\n')) {
            (addressTxt.transform.parent).gameObject.SetActive(true);
            // Without a city, a single-line address is shown as is. An address containing a
            // newline hides the header address line; the go-to tab still shows it.
            addressTxt.text = (CurrentData.ContentNode[DrarimexFicheServiceData.address.Value]);
        } else {
            (addressTxt.transform.parent).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the description tab and fills it: media from the Images and Medias arrays, the
    /// description text, and the two info blocks.
    /// </summary>
    private void SetDescriptionTab() {
        // DescriptionTab
        DescriptionTab = RectTr.Find("Tabs/DescriptionTab").GetComponent<RectTransform>();
        RectTransform TabContent = DescriptionTab.Find("Viewport/DescriptionTabContent").GetComponent<RectTransform>();
        // MEDIA VIEWER
        List<string> lImages = new List<string>();
        List<string> lVideos = new List<string>();
        // Prendre la catégorie IMAGES
        if(CurrentData.ContentNode[DrarimexFicheServiceData.Images.Value] != null) {
            // Each Images entry is sent to the video list through MediaManager.GetVideo when
            // IsVideo accepts it, and otherwise to the image list as its string value.
            for(int i = 0; i < CurrentData.ContentNode[DrarimexFicheServiceData.Images.Value].Count; i++) {
                JSONNode lMediaData = CurrentData.ContentNode[DrarimexFicheServiceData.Images.Value];
                if(MediaManager.GetInstance().IsVideo(lMediaData[i])) {
                    lVideos.Add(MediaManager.GetInstance().GetVideo(lMediaData[i]));
                } else {
                    lImages.Add(CurrentData.ContentNode[DrarimexFicheServiceData.Images.Value][i].Value);
                }

            }
        }
        // Prendre la catégorie MEDIAS
        if(CurrentData.ContentNode[DrarimexFicheServiceData.Medias.Value] != null) {
            // Medias entries are objects whose URL sits under the Medias_URL key. They are sorted
            // into videos and images the same way.
            for(int i = 0; i < CurrentData.ContentNode[DrarimexFicheServiceData.Medias.Value].Count; i++) {
                JSONNode lMediaData = CurrentData.ContentNode[DrarimexFicheServiceData.Medias.Value][i][DrarimexFicheServiceData.Medias_URL.Value];
                if(MediaManager.GetInstance().IsVideo(lMediaData)) {
                    lVideos.Add(MediaManager.GetInstance().GetVideo(lMediaData));
                } else {
                    lImages.Add(lMediaData);
                }
            }
        }

        // remove empty images.
        lImages = lImages.Where(img => !string.IsNullOrEmpty(img)).ToList();
        // Empty entries are dropped from both lists, so missing keys do not produce blank media
        // slots.
        lVideos = lVideos.Where(video => !string.IsNullOrEmpty(video)).ToList();

        GameObject mediaViewer = TabContent.Find("MediaViewer").gameObject;
        // The viewer is shown only when at least one image remains. Videos alone leave it hidden,
        // and Resize then skips its resize.
        if(lImages.Count != 0) {
            mediaViewer.SetActive(true);
            // The viewer's own wide or narrow mode is chosen from the root's current width, using
            // the same 1000 × ScreenScale test.
            mediaViewer.GetComponent<DrarimexMediaViewer>().Init(lImages, lVideos, RectTr.rect.size.x == 1000 * DepartementalMenuManager.ScreenScale);
        } else {
            mediaViewer.SetActive(false);
        }

        // DESCRIPTION
        Text descTxt = TabContent.Find("Description").GetComponent<Text>();
        // The description text is assigned directly from DescriptionCard, with no check for an
        // empty value.
        descTxt.text = CurrentData.ContentNode[DrarimexFicheServiceData.DescriptionCard.Value];

        SetDescriptionTab_FirstInfos(TabContent);
        SetDescriptionTab_SecondInfos(TabContent);
    }

    /// <summary>
    /// Shows the phone, web and opening items only for non-empty fields. Column1 is hidden when it
    /// has neither phone nor web, and FirstInfos is hidden when both columns are. A single visible
    /// column is widened to 1920.
    /// </summary>
    private void SetDescriptionTab_FirstInfos(RectTransform TabContent) {
        // PHONE
        GameObject phoneTr = TabContent.Find("FirstInfos/Column1/Phone").gameObject;
        // The phone item is shown and filled only for a non-empty phone field; otherwise it is
        // hidden.
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.phone.Value])) {
            phoneTr.SetActive(true);
            Text phoneTxt = TabContent.Find("FirstInfos/Column1/Phone/PhoneValue").GetComponent<Text>();
            phoneTxt.text = CurrentData.ContentNode[DrarimexFicheServiceData.phone.Value];
        } else
            phoneTr.SetActive(false);

        // WEB
        GameObject webBut = TabContent.Find("FirstInfos/Column1/Web").gameObject;
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.web.Value])) {
            webBut.SetActive(true);
        } else
            webBut.SetActive(false);

        // OPENING
        GameObject openingTr = TabContent.Find("FirstInfos/Column2").gameObject;
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.opening.Value])) {
            openingTr.SetActive(true);
            Text openTxt = TabContent.Find("FirstInfos/Column2/OpeningText").GetComponent<Text>();
            openTxt.text = CurrentData.ContentNode[DrarimexFicheServiceData.opening.Value];
        } else
            openingTr.SetActive(false);

        // Column1 is visible when phone or web is shown, so an empty column takes no space.
        GameObject _column = TabContent.Find("FirstInfos/Column1").gameObject;
        _column.gameObject.SetActive(phoneTr.activeSelf || webBut.activeSelf);
        // With no visible column the whole block is hidden.
        if(!_column.activeSelf && !openingTr.activeSelf) {
            TabContent.Find("FirstInfos").gameObject.SetActive(false);
        } else {
            // With only one column visible, that column gets a horizontal size of 1920.
            if(_column.activeSelf && !openingTr.activeSelf) {
                (_column.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920f);
            } else if(!_column.activeSelf && openingTr.activeSelf) {
                (openingTr.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920f);
            }
        }

    }

    /// <summary>
    /// Same pattern as the first infos, for prices (a string) and languages (an array). The block
    /// is hidden when both are empty, and a single visible column is widened to 1920.
    /// </summary>
    private void SetDescriptionTab_SecondInfos(RectTransform TabContent) {
        // PRIX
        GameObject pricesTr = TabContent.Find("SecondInfos/Column1").gameObject;
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.prices.Value])) {
            pricesTr.SetActive(true);
            Text pricesTxt = TabContent.Find("SecondInfos/Column1/PricesText").GetComponent<Text>();
            pricesTxt.text = CurrentData.ContentNode[DrarimexFicheServiceData.prices.Value];
        } else
            pricesTr.SetActive(false);
        // Language
        GameObject langTr = TabContent.Find("SecondInfos/Column2").gameObject;
        // The languages column needs a present array with at least one entry.
        if(CurrentData.ContentNode[DrarimexFicheServiceData.languages.Value] != null && CurrentData.ContentNode[DrarimexFicheServiceData.languages.Value].Count > 0) {
            langTr.SetActive(true);
            string langValue = "";
            for(int i = 0; i < CurrentData.ContentNode[DrarimexFicheServiceData.languages.Value].Count; i++) {
                // Entries are joined with " • ": an array of "fr" and "en" gives "fr • en", and a
                // single entry has no separator.
                langValue += ((i == 0) ? "" : " • ") + CurrentData.ContentNode[DrarimexFicheServiceData.languages.Value][i].Value;
            }
            Text langTxt = TabContent.Find("SecondInfos/Column2/LanguageValue").GetComponent<Text>();
            langTxt.text = langValue;
        } else
            langTr.SetActive(false);

        // Hides SecondInfos when neither column has content.
        if(!pricesTr.activeSelf && !langTr.activeSelf) {
            TabContent.Find("SecondInfos").gameObject.SetActive(false);
        } else {
            if(pricesTr.activeSelf && !langTr.activeSelf) {
                (pricesTr.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920f);
            } else if(!pricesTr.activeSelf && langTr.activeSelf) {
                (langTr.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920f);

            }
        }
    }

    /// <summary>
    /// Finds the services tab and builds grids of InfoItem prefabs for the service and equipment
    /// arrays. Each title and grid is shown only when its array has entries. The whole tab is
    /// hidden, and servicesAvailable cleared, when both are empty.
    /// </summary>
    private void SetServicesTab() {
        // ServicesTab
        ServicesTab = RectTr.Find("Tabs/ServicesTab").GetComponent<RectTransform>();

        // SERVICES
        var txt = CurrentData.ContentNode[DrarimexFicheServiceData.service.Value];
        // Loads the InfoItem prefab from Resources. Both grids use this one prefab.
        var serviceItemPrefab = Resources.Load<GameObject>("InfoItem");
        RectTransform serviceParent = ServicesTab.Find("Viewport/VerticalLayout/Services") as RectTransform;
        GameObject serviceTitle = ServicesTab.Find("Viewport/VerticalLayout/ServicesText").gameObject;

        // A missing key or an empty array hides the services title and grid.
        if(txt != null && txt.Count > 0) {
            serviceTitle.SetActive(true);
            serviceParent.gameObject.SetActive(true);
            SetGrid(txt, serviceItemPrefab, serviceParent);
        } else {
            serviceTitle.SetActive(false);
            serviceParent.gameObject.SetActive(false);
        }

        // EQUIPMENTS
        txt = CurrentData.ContentNode[DrarimexFicheServiceData.equipment.Value];
        RectTransform equipmentParent = ServicesTab.Find("Viewport/VerticalLayout/Equipments") as RectTransform;
        GameObject equipmentTitle = ServicesTab.Find("Viewport/VerticalLayout/EquipmentsText").gameObject;


        if(txt != null && txt.Count > 0) {
            equipmentTitle.SetActive(true);
            equipmentParent.gameObject.SetActive(true);
            SetGrid(txt, serviceItemPrefab, equipmentParent);
        } else {
            equipmentTitle.SetActive(false);
            equipmentParent.gameObject.SetActive(false);
        }

        // The separator between the two grids stays only when both are visible. The XOR is true
        // when exactly one is shown.
        if(equipmentParent.gameObject.activeSelf ^ serviceParent.gameObject.activeSelf) {
            ServicesTab.Find("Viewport/VerticalLayout/SeparatorWrapper").gameObject.SetActive(false);
        }

        // With both grids empty the tab is hidden. InitButtons then hides its button, and Resize
        // no longer fades that button.
        if(!equipmentParent.gameObject.activeSelf && !serviceParent.gameObject.activeSelf) {
            servicesAvailable = false;
            ServicesTab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates one prefab instance per array entry. It places each at its grid cell with the cell
    /// size, sets its text to the entry value, and tints its first child Image with the style's
    /// main colour. It then sets the parent's height to fit the rows.
    /// </summary>
    private void SetGrid(JSONNode lNode, GameObject infoItem, RectTransform parent) {
        // Positions are computed from the entry count with the current servicesParams, which Init
        // set just before.
        List<Vector2> lPositions = GridUtils.GetPositionForItems(lNode.Count, servicesParams);

        for(int i = 0; i < lNode.Count; i++) {
            // Instances are created one by one and keep the array order.
            // GetAnimChangeSize_TabServices later pairs children with positions by that order.
            RectTransform item = Instantiate(infoItem).transform as RectTransform;
            item.SetParent(parent);
            item.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, servicesParams.cellSize.x);
            item.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, servicesParams.cellSize.y);
            item.anchoredPosition = lPositions[i];
            item.GetComponentInChildren<Text>().text = lNode[i].Value;
            // GetComponentInChildren returns the first Image found, searching the item itself
            // first.
            item.GetComponentInChildren<UnityEngine.UI.Image>().color = currentStyle.GetColor(DrarimexFicheServiceStyle.mainColor);
        }
        // RESIZE PARENT
        int lineNeed = Mathf.CeilToInt((float)lNode.Count / servicesParams.columnCount);
        // Height equals rows × cell height, plus (rows − 1) × spacing, plus top and bottom
        // padding. Example: 5 entries in 4 columns at scale 1 give 2 rows, 2×30 + 20 + 0 = 80.
        float height = lineNeed * servicesParams.cellSize.y;
        height += (lineNeed - 1) * servicesParams.spacing.y;
        height += servicesParams.padding.y + servicesParams.padding.z;

        parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    /// <summary>
    /// Sets up the go-to tab. The tab is hidden unless both the isochrone and journey modules are
    /// available. It writes the address, one duration per profile and a distance, and fills the
    /// journey caches as it goes.
    /// </summary>
    private void SetGoToTab() {
        GotoTab = RectTr.Find("Tabs/GotoTab").GetComponent<RectTransform>();

        // If either module is missing the tab is hidden and gotoAvailable cleared. The rest of the
        // method, and the journey caches, are then skipped.
        if(!BaseApplication.GetModule<IsochroneModule>(out var isochroneModule) || !BaseApplication.GetModule<JourneyModule>(out var journeyModule)) {
            GotoTab.gameObject.SetActive(false);
            gotoAvailable = false;
            return;
        }

        RectTransform gotoCont = GotoTab.Find("Viewport/GotoTabContent") as RectTransform;
        Text addressTxt = gotoCont.Find("Adresse/AddressText").GetComponent<Text>();
        // With address, postal code and city all present, the text has two lines: the address,
        // then the postal code and city. With only an address it has that line. Otherwise the
        // address block is hidden.
        if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.city.Value]) && !string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.postal.Value]) && !string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.address.Value])) {
            addressTxt.text = (CurrentData.ContentNode[DrarimexFicheServiceData.address.Value]) + "\n" + (CurrentData.ContentNode[DrarimexFicheServiceData.postal.Value]) + " " + (CurrentData.ContentNode[DrarimexFicheServiceData.city.Value]);
        } else if(!string.IsNullOrEmpty(CurrentData.ContentNode[DrarimexFicheServiceData.address.Value])) {
            addressTxt.text = (CurrentData.ContentNode[DrarimexFicheServiceData.address.Value]);
        } else {
            (addressTxt.transform.parent).gameObject.SetActive(false);
        }

        // For each profile, a journey that JourneyAlreadyCalculated reports is cached through the
        // out parameter and its duration is shown. Otherwise the isochrone module's smallest time
        // zone string is shown instead.
        string _durationText;
        // WALK
        if(journeyModule.JourneyAlreadyCalculated(CurrentData, ORS.TransportProfile.FootWalking, out walkJourney)) {
            _durationText = Utils.SecondDurationToString(walkJourney.Duration);
        } else {
            _durationText = isochroneModule.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.FootWalking);
        }

        gotoCont.Find("Distances/Walk/Value").GetComponent<Text>().text = _durationText;
        // CYCLE
        if(journeyModule.JourneyAlreadyCalculated(CurrentData, ORS.TransportProfile.CyclingRegular, out cycleJourney)) {
            _durationText = Utils.SecondDurationToString(cycleJourney.Duration);
        } else {
            _durationText = isochroneModule.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.CyclingRegular);

        }
        gotoCont.Find("Distances/Cycle/Value").GetComponent<Text>().text = _durationText;


        // CAR
        if(journeyModule.JourneyAlreadyCalculated(CurrentData, ORS.TransportProfile.DrivingCar, out carJourney)) {
            _durationText = Utils.SecondDurationToString(carJourney.Duration);
        } else {
            _durationText = isochroneModule.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.DrivingCar);
        }
        gotoCont.Find("Distances/Car/Value").GetComponent<Text>().text = _durationText;


        // DISTANCE
        if(carJourney.gameObject != null) {
            // The distance comes from the first cached journey, checking car, then cycle, then
            // walk. It is formatted with the current culture and then has commas replaced by dots,
            // so 8400 m gives "8.4 km". Without any journey, the car isochrone distance string is
            // used.
            _durationText = (carJourney.Distance / 1000f).ToString("0.0 km").Replace(',', '.');
        } else if(cycleJourney.gameObject != null) {
            _durationText = (cycleJourney.Distance / 1000f).ToString("0.0 km").Replace(',', '.');
        } else if(walkJourney.gameObject != null) {
            _durationText = (walkJourney.Distance / 1000f).ToString("0.0 km").Replace(',', '.');
        } else {
            _durationText = isochroneModule.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Distance, ORS.TransportProfile.DrivingCar);
        }
        gotoCont.Find("Distances/Distance/Value").GetComponent<Text>().text = _durationText;
    }

    /// <summary>
    /// Puts the node's map object into mode 1, if it has one, then fades the root in.
    /// </summary>
    public IEnumerator OnOpen() {
        if(CurrentData.MapObject != null) {
            CurrentData.MapObject.SetMode(1);
        }

        // The root's alpha goes to 1 over 0.6 seconds. The closing false is passed straight to
        // UIAnim_ChangeAlphaGroup.
        UIAnimation anim = new UIAnim_ChangeAlphaGroup(RectTr, 0.6f, 1, false);
        yield return anim.DoAnimation();
    }

    /// <summary>
    /// Puts the map object back to mode 0. It then destroys the three cached journey objects and
    /// the panel itself.
    /// </summary>
    public IEnumerator OnClose() {
        if(CurrentData.MapObject != null) {
            CurrentData.MapObject.SetMode(0);
        }
        // Any exception inside this block is discarded, and the calls after the one that threw are
        // skipped.
        try {
            Destroy(walkJourney.gameObject);
            Destroy(carJourney.gameObject);
            Destroy(cycleJourney.gameObject);
            Destroy(gameObject);
        } catch { }
        yield break;
    }

    /// <summary>
    /// Selection has no effect on this panel; both members have empty bodies.
    /// </summary>
    public void Select(DataNode pNode) { }

    public void Deselect(DataNode pNode) { }
    #endregion

    #region FormatText
    /// <summary>
    /// Colours and sprites from currentStyle are applied to fixed child paths under RectTr: the
    /// main colour for separators and borders, the icon colour for info icons, and the go-to colour
    /// for the transport icons.
    /// </summary>
    private void SetStyles() {
        Color mainColor = currentStyle.GetColor(DrarimexFicheServiceStyle.mainColor);
        Color iconColor = currentStyle.GetColor(DrarimexFicheServiceStyle.iconColor);
        Color gotoColor = currentStyle.GetColor(DrarimexFicheGotoStyle.gotoColor);

        var _drarimexContent = "Tabs/DescriptionTab/Viewport/DescriptionTabContent/";
        var _serviceContent = "Tabs/ServicesTab/Viewport/VerticalLayout/";
        var _gotoont = "Tabs/GotoTab/Viewport/GotoTabContent/";

        // Colours the address-line icon with the icon colour and swaps in the style's city sprite.
        SetImageColorAndSprite("AdressLine/Image", iconColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.cityIcon));
        SetImageColorAndSprite("Separator", mainColor);

        // BORDER
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left", mainColor);
        // Each piece of the border chain gets the main colour. The paths follow the nesting that
        // InitButtons walks by first child.
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft", mainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top", mainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight", mainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight/Right", mainColor);

        /* GOTO TAB */
        SetImageColorAndSprite(_gotoont + "Distances/SeparatorLeft", mainColor);
        SetImageColorAndSprite(_gotoont + "Distances/SeparatorRight", mainColor);
        SetImageColorAndSprite(_gotoont + "Distances/Separator2", mainColor);
        SetImageColorAndSprite(_gotoont + "Distances/Separator3", mainColor);
        SetImageColorAndSprite(_gotoont + "Distances/Separator4", mainColor);

        SetImageColorAndSprite(_serviceContent + "SeparatorWrapper/Separator", mainColor);

        // description
        SetImageColorAndSprite(_drarimexContent + "Separator1", mainColor);
        SetImageColorAndSprite(_drarimexContent + "Separator2", mainColor);

        // gotoTab
        SetImageColorAndSprite(_gotoont + "Adresse/IconAddress", iconColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_addressIcon));
        SetImageColorAndSprite(_gotoont + "Distances/Distance/Icon", gotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_distanceIcon));
        SetImageColorAndSprite(_gotoont + "Distances/Walk/Icon", gotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_walkIcon));
        SetImageColorAndSprite(_gotoont + "Distances/Cycle/Icon", gotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_cycleIcon));
        SetImageColorAndSprite(_gotoont + "Distances/Car/Icon", gotoColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_carIcon));
        SetImageColorAndSprite(_gotoont + "ViewButton/Icon", Color.white, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_QRIcon));
        SetImageColorAndSprite(_gotoont + "ViewButton/Image", mainColor, currentStyle.GetSprite(DrarimexFicheGotoStyle.goto_QRbg));
        // descriptionTab
        SetImageColorAndSprite(_drarimexContent + "FirstInfos/Column1/Phone/Icon", iconColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.description_phone));
        SetImageColorAndSprite(_drarimexContent + "FirstInfos/Column1/Web/Icon", iconColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.description_web));
        SetImageColorAndSprite(_drarimexContent + "FirstInfos/Column2/IconOpening", iconColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.description_opening));
        SetImageColorAndSprite(_drarimexContent + "SecondInfos/Column1/PricesIcon", iconColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.description_prices));
        SetImageColorAndSprite(_drarimexContent + "SecondInfos/Column2/LanguageIcon", iconColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.description_language));
        SetImageColorAndSprite(_drarimexContent + "FirstInfos/Column1/Web/WebButton", mainColor, currentStyle.GetSprite(DrarimexFicheServiceStyle.description_webBg));
    }

    /// <summary>
    /// Writes the localized strings from LanguageManager into labels of the description, go-to and
    /// services tabs and the tab buttons. The tab button labels are upper-cased.
    /// </summary>
    private void SetLanguage() {
        // DESCRIPTION TAB      
        DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos/Column1/Web/WebButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Website");

        GotoTab.Find("Viewport/GotoTabContent/ViewButton/Image/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Itinerary");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Distance/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Distance");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Walk/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Car/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_GotoDesc");
        RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Description").ToUpper();
        RectTr.Find("Tabs/Buttons/ServicesButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_ServiceEquipment").ToUpper();
        RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Goto").ToUpper();

        ServicesTab.Find("Viewport/VerticalLayout/ServicesText").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Services");
        ServicesTab.Find("Viewport/VerticalLayout/EquipmentsText").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_FicheService_Equipement");
    }

    /// <summary>
    /// Finds an Image by a path relative to RectTr and sets its colour. The sprite is replaced only
    /// when one is given.
    /// </summary>
    private void SetImageColorAndSprite(string path, Color pColor, Sprite pSprite = null) {
        Image lImage = RectTr.Find(path).GetComponent<Image>();
        lImage.color = pColor;
        // A null sprite keeps whatever sprite the prefab already had.
        if(pSprite != null) {
            lImage.sprite = pSprite;
        }
    }
    #endregion


    #endregion
}
