/*
 * Shows a data node's children as a scrollable grid of pooled item menus that can switch between a
 * mosaic of large tiles and a compact list. Init sorts the children by distance to the manager's
 * reference point, takes or builds one item per child, sizes the scroll content and places items
 * at GridUtils positions. UpdateGridParamaters holds the layout rules: panel width picks the
 * four-column or one-column grid, and the mosaic flag picks tile size and items per page, which
 * drive the pager's page count. Resize animates to a new layout, and OnClose returns items to the
 * pool by clearing their data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Style keys for this panel: two icon images for the mosaic/list switch button and one color used
/// for that button's icon and the page chips.
/// </summary>
public class DrarimexFicheListStyle : InfosEnum
{
    public static DrarimexFicheListStyle ListIcon = new DrarimexFicheListStyle("DrarimexFicheList_IconList", InfosType.Image, "Icone pour la liste");
    public static DrarimexFicheListStyle MosaicIcon = new DrarimexFicheListStyle("DrarimexFicheList_MosaicList", InfosType.Image, "Icone pour la mosaique");
    public static DrarimexFicheListStyle Color = new DrarimexFicheListStyle("DrarimexFicheList_Color", InfosType.Color, "Couleur des icones et des pages");

    /// <summary>
    /// These overrides tag the entries as style keys of the main menu tied to the DrarimexFicheList
    /// class; the data class below differs only by returning Data.
    /// </summary>
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override string GetRefClassName() { return "DrarimexFicheList"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexFicheListStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
}

/// <summary>
/// Data key type for the same panel; it declares no keys of its own.
/// </summary>
public class DrarimexFicheListData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override string GetRefClassName() { return "DrarimexFicheList"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexFicheListData(string name, InfosType type, string desc) : base(name, type, desc) { }
}

public class DrarimexFicheList : MonoBehaviour, IMenu<DrarimexFicheListStyle, DrarimexFicheListData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    /// <summary>
    /// Items shown by this panel, in the order of the sorted children; index i lines up with index
    /// i of the positions from GridUtils.
    /// </summary>
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    private GridUtils.GridParameters gridParams;

    /// <summary>
    /// Pool of item menus keyed by template name, shared by every panel instance because it is
    /// static; an entry is free to reuse when its CurrentData is null.
    /// </summary>
    static private Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();

    /// <summary>
    /// Clear all stock
    /// </summary>
    public static void ClearStock()
    {
        MenuItemStock.Clear();
    }

    /// <summary>
    /// Layout values rewritten by UpdateGridParamaters: menuHeight is the content height of one
    /// page and maxItemByPage sets how many pages there are.
    /// </summary>
    private int menuHeight = 690;
    private int maxItemByPage = 12;
    private RectOffset scrollOffset;

    private DrarimexPaging mPaging;
    private bool mIsInit = false;
    /// <summary>
    /// Starts in mosaic mode; SwitchMosaicList flips it.
    /// </summary>
    private bool mosaic = true;

    private ScrollRect scroll;
    private Style currentStyle;

    #region Main Functions

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        // Zero offsets put the panel's edges on its anchors.
        RectTr.offsetMax = RectTr.offsetMin = Vector2.zero;

        currentStyle = pStyle;
        scroll = RectTr.Find("Scroll").GetComponent<ScrollRect>();

        // This first pass runs before mPaging is looked up, so it only sets grid values; the
        // second pass at the end also sends the page count to the pager.
        UpdateGridParamaters(RectTr.rect.size);

        if (mPaging == null)
        {
            // Also searches inactive children; the hooks are set only once, because mPaging stays
            // non-null afterwards.
            mPaging = GetComponentInChildren<DrarimexPaging>(true);
            mPaging.BeforeGoto = BeforeGoto;
            mPaging.AfterGoto = AfterGoto;
        }

        // Update order depending of the distance
        var orderedChildren = OrderWithDistance(CurrentData.Children);

        // Create items
        for (int i = 0; i < orderedChildren.Count; i++)
        {
            mCurrentItems.Add(CreateItem(orderedChildren[i]));
        }

        // Modify content size
        var contentSize = GetContentSize(RectTr.rect.size);
        ((RectTransform)RectTr.Find("Scroll/Viewport/Content")).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentSize.x);
        ((RectTransform)RectTr.Find("Scroll/Viewport/Content")).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize.y);

        // Order items
        var posArray = GridUtils.GetPositionForItems(mCurrentItems.Count, gridParams);
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            // CreateItem anchors each item at the content's top-left corner, so these positions
            // count from that corner.
            mCurrentItems[i].RectTr.anchoredPosition = posArray[i];
        }

        RectTr.Find("SwitchMosaicList").GetComponent<Button>().onClick.AddListener(SwitchMosaicList);

        UpdateIconAndTextSwitch();

        // The switch button only shows at the full 1000 × ScreenScale width; any other width uses
        // the one-column layout, where the button is hidden.
        if (RectTr.rect.size.x != 1000 * DepartementalMenuManager.ScreenScale)
        {
            RectTr.Find("SwitchMosaicList").GetComponent<CanvasGroup>().alpha = 0;
        }

        UpdateGridParamaters(RectTr.rect.size);

        mIsInit = true;
    }

    /// <summary>
    /// Sorts nearest first by squared distance, which gives the same order as plain distance
    /// without a square root. A track is measured by its first point. Nodes that are neither tracks
    /// nor points get float.MaxValue, so they go last and keep their relative order, since OrderBy
    /// is stable. When the module check returns false, the list comes back unchanged.
    /// </summary>
    private List<DataNode> OrderWithDistance(List<DataNode> pNodes)
    {
        if (ConfigurationManager.GetModuleActivation("OrderingWithDistance", true))
        {
            var refPoint = ((DepartementalMenuManager)BaseApplication.GetInstance().MenuMgr).RefCoordWorld;

            return pNodes.OrderBy(node => {
                if (node.MapObject is Track track) {
                    return (track.Points[0] - refPoint).sqrMagnitude;
                }
                if (node.MapObject is Point point) {
                    return (point.WorldCoordinates - refPoint).sqrMagnitude;
                }
                return float.MaxValue;
                }).ToList();
        }
        else
        {
            return pNodes;
        }
    }

    void BeforeGoto(int pPage)
    {
        if (!mIsInit)
        {
            return;
        }
    }

    void AfterGoto()
    {
    }

    void ScrollValueChanged(Vector2 position)
    {
    }

    /// <summary>
    /// Reuses a free pooled item for the node's template or builds a new one. GetItem must run
    /// first because it creates the pool entry for a new template name, which the Add below needs.
    /// The click listener is added only when the object is built. It captures the item itself and
    /// reads CurrentData at click time, so it still works after the item is reused for another
    /// node.
    /// </summary>
    protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
    {
        var lItem = GetItem(pNode.Behaviour.MenuItemTemplate);
        if (lItem == null)
        {
            lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out GameObject lObject);
            if (lObject.GetComponent<Button>() != null)
            {
                lObject.GetComponent<Button>().onClick.AddListener(() => OnItemClick(lItem));
            }
            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
        lItem.RectTr.SetParent(RectTr.Find("Scroll/Viewport/Content"));
        // Pivot and anchors at the top-left corner make anchoredPosition from GridUtils an offset
        // from the content's top-left.
        lItem.RectTr.pivot = new Vector2(0, 1);
        lItem.RectTr.anchorMin = new Vector2(0, 1);
        lItem.RectTr.anchorMax = new Vector2(0, 1);
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, gridParams.cellSize.x);
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gridParams.cellSize.y);
        lItem.RectTr.localScale = Vector3.one;

        if (lItem is IResizable)
        {
            StartCoroutine((lItem as IResizable).Resize(gridParams.cellSize, 0f));
        }

        return lItem;
    }

    void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData.Url);
    }

    /// <summary>
    /// Return an existing sub menu item for a reuse
    /// </summary>
    /// <param name="pName">Name reference prefab</param>
    /// <returns>Item empty</returns>
    protected IMenu<InfosEnum, InfosEnum> GetItem(string pName)
    {
        if (!MenuItemStock.ContainsKey(pName))
        {
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());
        }
        for (int i = 0; i < MenuItemStock[pName].Count; i++)
        {
            if (MenuItemStock[pName][i].CurrentData == null)
            {
                return MenuItemStock[pName][i];
            }
        }
        return null;
    }
    #endregion

    #region Animations

    /// <summary>
    /// Item openings run in parallel and are not waited on; only the panel's 0.3 s fade to full
    /// alpha is.
    /// </summary>
    public IEnumerator OnOpen()
    {
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            StartCoroutine(mCurrentItems[i].OnOpen());
        }

        var groupe = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 1, false);
        yield return groupe.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        var groupe = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 0, false);
        yield return groupe.DoAnimation();

        // Clearing CurrentData makes each item free again in the shared pool, and moving it under
        // the manager's Trash keeps it alive after this panel is destroyed.
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            StopCoroutine(mCurrentItems[i].OnOpen());
            mCurrentItems[i].CurrentData = null;
            mCurrentItems[i].RectTr.SetParent(BaseApplication.GetInstance().MenuMgr.Trash);
        }
        mCurrentItems.Clear();

        // Waits one frame before destroying the pager and this object.
        yield return null;

        if (mPaging != null && mPaging.gameObject != null)
        {
            Destroy(mPaging.gameObject);
        }

        try
        {
            Destroy(gameObject);
        }
        catch { }
    }
    #endregion

    #region Action
    /// <summary>
    /// Ignored while a Resize is running, so the mode cannot flip mid-animation. Only the width of
    /// the target affects this class's layout code, so the switch always lays out the full-width
    /// grid again in the new mode.
    /// </summary>
    private void SwitchMosaicList()
    {
        if (resizing)
        {
            return;
        }
        mosaic = !mosaic;
        // isSwitch makes Resize fade the button out, swap its icon and text, then fade it back in;
        // Resize clears the flag when done.
        isSwitch = true;
        StartCoroutine(Resize(new Vector2(1000 * DepartementalMenuManager.ScreenScale, 1080), 0.3f));
    }

    public void Select(DataNode pNode) { }
    public void Deselect(DataNode pNode) { }
    #endregion

    #region Dynamic Ui
    private bool isSwitch = false;
    private bool resizing = false;

    /// <summary>
    /// Full width (1000 × ScreenScale): mosaic gives four columns of 215 × 210 tiles with 12 per
    /// page, and list gives four columns of 215 × 50 rows with 40 per page. Any other width gives
    /// one column of 215 × 50 rows with 12 per page. All sizes are multiplied by ScreenScale.
    /// </summary>
    private void UpdateGridParamaters(Vector2 targetSize)
    {
        gridParams.padding = new Vector4(36 * DepartementalMenuManager.ScreenScale, 0, 36 * DepartementalMenuManager.ScreenScale, 0);
        if (targetSize.x == 1000 * DepartementalMenuManager.ScreenScale)
        {//Visible
            // Size with Switch List Mosaic
            if (mosaic)
            {
                gridParams.spacing = new Vector2(20, 20) * DepartementalMenuManager.ScreenScale;

                gridParams.cellSize = new Vector2(215, 210) * DepartementalMenuManager.ScreenScale;
                gridParams.columnCount = 4;

                maxItemByPage = 12;
                menuHeight = Mathf.RoundToInt(690 * DepartementalMenuManager.ScreenScale);

                scrollOffset = new RectOffset(Mathf.RoundToInt(0 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(0 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(65 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(85 * DepartementalMenuManager.ScreenScale));
            }
            else
            {
                gridParams.spacing = new Vector2(20, 20) * DepartementalMenuManager.ScreenScale;

                gridParams.cellSize = new Vector2(215, 50) * DepartementalMenuManager.ScreenScale;
                gridParams.columnCount = 4;

                maxItemByPage = 40;
                menuHeight = Mathf.RoundToInt(700 * DepartementalMenuManager.ScreenScale);

                scrollOffset = new RectOffset(Mathf.RoundToInt(0 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(0 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(60 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(80 * DepartementalMenuManager.ScreenScale));
            }
        }
        else
        {//Small
            gridParams.spacing = new Vector2(20, 10) * DepartementalMenuManager.ScreenScale;

            gridParams.cellSize = new Vector2(215, 50) * DepartementalMenuManager.ScreenScale;
            gridParams.columnCount = 1;

            maxItemByPage = 12;
            menuHeight = Mathf.RoundToInt(720 * DepartementalMenuManager.ScreenScale);

            scrollOffset = new RectOffset(Mathf.RoundToInt(0 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(0 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(30 * DepartementalMenuManager.ScreenScale), Mathf.RoundToInt(90 * DepartementalMenuManager.ScreenScale));
        }

        if (mPaging != null)
        {
            // Page count is the number of children divided by items per page, rounded up: 25
            // children at 12 per page give 3 pages, and no children give 0.
            mPaging.SetPages((RectTransform)RectTr.parent, scroll, Mathf.CeilToInt((float)CurrentData.Children.Count / (float)maxItemByPage), currentStyle.GetSprite(PagedListMenuStyle.PageChip), currentStyle.GetColor(DrarimexFicheListStyle.Color));
        }
    }

    private Vector2 GetContentSize(Vector2 targetSize)
    {
        // Width follows the target; height is one page height per page, with at least one page.
        // For example, 25 children in mosaic at ScreenScale 1 give max(690, 690 × 3) = 2070, and
        // no children still give 690.
        return new Vector2(targetSize.x, 0)
        {
            y = Mathf.Max(menuHeight, menuHeight * Mathf.CeilToInt((float)CurrentData.Children.Count / (float)maxItemByPage))
        };
    }

    /// <summary>
    /// Sets the layout for the new size, then runs the item moves and resizes, the button fade, the
    /// content resize and the scroll offset change together in one group. It finishes only after
    /// that group and every child Resize started through LaunchAndWait are done, then clears
    /// resizing and isSwitch.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        resizing = true;
        UpdateGridParamaters(targetSize);

        // Move
        var posArray = GridUtils.GetPositionForItems(mCurrentItems.Count, gridParams);

        UIAnim_Group lGroup = new UIAnim_Group();
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, mCurrentItems[i].RectTr, gridParams.cellSize, InterpolationType.Lerp, 0, true, true));
            // posArray follows the same order as mCurrentItems.
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, mCurrentItems[i].RectTr, posArray[i], InterpolationType.Lerp, 0));
        }

        // Mosaic list button
        if (targetSize.x == 1000 * DepartementalMenuManager.ScreenScale)
        {
            if (isSwitch)
            {
                UIAnim_Sequence sequenceBtn = new UIAnim_Sequence(false, 0);
                sequenceBtn.AddAnimation(new UIAnim_ChangeAlphaGroup((RectTransform)RectTr.Find("SwitchMosaicList"), animDuration / 2, 0, false));
                sequenceBtn.AddAnimation(new UIAnim_CallAction(UpdateIconAndTextSwitch, false));
                sequenceBtn.AddAnimation(new UIAnim_ChangeAlphaGroup((RectTransform)RectTr.Find("SwitchMosaicList"), animDuration / 2, 1, false));

                lGroup.AddAnimation(sequenceBtn);
            }
            else
            {
                lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup((RectTransform)RectTr.Find("SwitchMosaicList"), animDuration, 1, false));
            }
        }
        else
        {
            // Narrow layouts fade the switch button out.
            lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup((RectTransform)RectTr.Find("SwitchMosaicList"), animDuration, 0, false));
        }

        var contentSize = GetContentSize(targetSize);
        lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Scroll/Viewport/Content"), contentSize, InterpolationType.Lerp, 0, true, true));
        lGroup.AddAnimation(new UIAnim_ChangeOffsets(animDuration, (RectTransform)RectTr.Find("Scroll"), new Vector2(scrollOffset.right, scrollOffset.bottom), new Vector2(-scrollOffset.left, -scrollOffset.top), InterpolationType.Lerp, 0));

        // Resize children
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            if (mCurrentItems[i] is IResizable)
            {
                StartCoroutine(LaunchAndWait((mCurrentItems[i] as IResizable).Resize(gridParams.cellSize, animDuration)));
            }
        }

        yield return lGroup.DoAnimation();

        // Child resizes can outlast the group, so this waits until the counter is back to zero.
        while (coroutineCount != 0)
        {
            yield return null;
        }
        resizing = false;
        isSwitch = false;
    }

    /// <summary>
    /// Shows the mode the button switches to: the mosaic icon and text while in list mode, and the
    /// list icon and text while in mosaic mode.
    /// </summary>
    private void UpdateIconAndTextSwitch()
    {
        RectTr.Find("SwitchMosaicList/Image").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheListStyle.Color);
        if (!mosaic)
        {
            RectTr.Find("SwitchMosaicList/Image").GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheListStyle.MosaicIcon);
            RectTr.Find("SwitchMosaicList/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_Mosaic");
        }
        else
        {
            RectTr.Find("SwitchMosaicList/Image").GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheListStyle.ListIcon);
            RectTr.Find("SwitchMosaicList/Text").GetComponent<Text>().text = LanguageManager.GetValue("Drarimex_List");
        }
    }

    // Launch a coroutine in a coroutine and return when the child is finished to avoid multiple Wait(0.05f)
    int coroutineCount = 0;
    /// <summary>
    /// Each wrapped child adds one to coroutineCount when it starts and removes one when it ends.
    /// </summary>
    private IEnumerator LaunchAndWait(IEnumerator coroutine)
    {
        coroutineCount++;
        yield return coroutine;
        coroutineCount--;
    }

    #endregion
}
