/*
 * Lays out a data node's children as a scrollable grid inside "Viewport/Content".
 * UpdateGridParamaters picks the column count, cell size, padding and spacing from the target
 * width and ScreenScale. GetPositionForItems and GetContentSize then turn those into item
 * positions and the content height. Init applies them directly, and Resize recomputes them and
 * animates items and content to the new values. Items come from a static pool keyed by template
 * name, and OnClose releases them to the manager's Trash with CurrentData cleared so GetItem can
 * hand them out again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DrarimexMenuListStyle : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override String GetRefClassName() { return "DrarimexMenuList"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexMenuListStyle(String name, InfosType type, String desc) : base(name, type, desc) { }
}

public class DrarimexMenuListData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override String GetRefClassName() { return "DrarimexMenuList"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexMenuListData(String name, InfosType type, String desc) : base(name, type, desc) { }
}

public class DrarimexMenuList : MonoBehaviour, IMenu<DrarimexMenuListStyle, DrarimexMenuListData>, IResizable
{
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Shared by all instances; an item is free when its CurrentData is null. ClearStock only
    /// forgets the pooled items and does not destroy them.
    /// </summary>
    private static Dictionary<String, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();

    /// <summary>
    /// Clear all stock
    /// </summary>
    public static void ClearStock()
    {
        MenuItemStock.Clear();
    }

    private int columnCount = 3;
    private Vector2 spacing;
    private Vector2 cellSize;
    private RectOffset padding;

    /// <summary>
    /// Raised and lowered by LaunchAndWait around each child resize that Resize starts.
    /// </summary>
    private int coroutineCount = 0;
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    #region IMENU METHODES

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        RectTr.offsetMax = RectTr.offsetMin = Vector2.zero;

        // Must run before CreateItem and the layout helpers, because they all read cellSize,
        // spacing, padding and columnCount set here.
        UpdateGridParamaters(RectTr.rect.size);

        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            mCurrentItems.Add(CreateItem(CurrentData.Children[i]));
        }

        // Runs after the items are created, because the row count comes from mCurrentItems.Count.
        Vector2 lContentSize = GetContentSize(RectTr.rect.size);
        (RectTr.Find("Viewport/Content") as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lContentSize.x );
        (RectTr.Find("Viewport/Content") as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lContentSize.y);

        List<Vector2> lPositions = GetPositionForItems(mCurrentItems.Count);
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            mCurrentItems[i].RectTr.anchoredPosition = lPositions[i];
        }
    }

    /// <summary>
    /// Lays items out row by row from the top-left corner, downward. Example with ScreenScale 1, 3
    /// columns, padding 48, spacing 20 and 288x288 cells: item 4 sits in column 1, row 1, so x = 48
    /// + 20 + 288 = 356 and y = -(0 + 20 + 288) = -308.
    /// </summary>
    private List<Vector2> GetPositionForItems(int itemCount)
    {
        List<Vector2> lPosition = new List<Vector2>();
        for (int i = 0; i < itemCount; i++)
        {
            Vector2 lItemPos = Vector2.zero;
            lItemPos.x += padding.left;                                    // left padding
            lItemPos.x += spacing.x * (i % columnCount);                 // horizontal offset
            lItemPos.x += cellSize.x * (i % columnCount);                  // cell offset

            lItemPos.y -= padding.top;                                     // top padding
            lItemPos.y -= spacing.y * (i / columnCount);                 // vertical offset
            lItemPos.y -= cellSize.y * (i / columnCount);                        // cell offset

            lPosition.Add(lItemPos);
        }

        return lPosition;
    }

    /// <summary>
    /// Create a new item from a template
    /// </summary>
    protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
    {
        // Reuse a free pooled item of this template when there is one; otherwise build a new one
        // below and add it to the pool.
        IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);
        if(lItem == null)
        {
            GameObject lItemGO;
            lItem = Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lItemGO) as IMenu<InfosEnum, InfosEnum>;
            if(lItemGO.GetComponent<Button>() != null)
            {
                // The lambda captures lItem, so the button always reports this same pooled item.
                lItemGO.GetComponent<Button>().onClick.AddListener(() => { OnItemClick(lItem);});
            }

            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
        lItem.RectTr.SetParent(RectTr.Find("Viewport/Content"));

        // overide item param
        lItem.RectTr.pivot = new Vector2(0, 1);
        lItem.RectTr.anchorMin = new Vector2(0, 1);
        lItem.RectTr.anchorMax = new Vector2(0, 1);
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cellSize.x);
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, cellSize.y);

        lItem.RectTr.localScale = Vector3.one;

        if (lItem is IResizable)
        {
            // A resizable item is also told the cell size, with an animation duration of 0.
            StartCoroutine((lItem as IResizable).Resize(cellSize, 0));
        }
        
        return lItem;
    }

    private void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData.Url);
    }

    protected IMenu<InfosEnum, InfosEnum> GetItem(String pName)
    {
        if (!MenuItemStock.ContainsKey(pName))
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());

        for (int i = 0; i < MenuItemStock[pName].Count; i++)
        {
            if(MenuItemStock[pName][i].CurrentData == null)
            {
                return MenuItemStock[pName][i];
            }
        }

        return null;
    }

    #endregion

    #region IN OUT IMENU

    /// <summary>
    /// Each item's open coroutine is started without waiting, so the items animate together with
    /// the list fade.
    /// </summary>
    public IEnumerator OnOpen()
    {
        Debug.Log("MenuList open");
        
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            StartCoroutine(mCurrentItems[i].OnOpen());
        }

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 1, false, 0);
        yield return lAnim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        Debug.Log("MenuList close");

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 0, false, 0);
        // Items are released only after the fade-out finishes, so they stay visible while fading.
        yield return lAnim.DoAnimation();
        // Put the item in the trash
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            if (mCurrentItems[i] != null)
            {
                StopCoroutine(mCurrentItems[i].OnOpen());
                // Clearing CurrentData is what marks the item free for GetItem.
                mCurrentItems[i].CurrentData = null;
                // Moving items out of this object keeps them from being destroyed with it, since
                // destroying a GameObject also destroys its children.
                mCurrentItems[i].RectTr.SetParent(BaseApplication.GetInstance().MenuMgr.Trash);
            }
        }
        mCurrentItems.Clear();
        // Waits one frame after releasing the items before destroying this object.
        yield return null;

        try { Destroy(gameObject); }
        catch (Exception) { }
    }

    public void Select(DataNode pNode)
    {
        // Do nothing
    }

    public void Deselect(DataNode pNode)
    {
        // Do nothing
    }
    #endregion

    #region scaling
    /// <summary>
    /// The three-column layout applies only when the width equals exactly 1000 times ScreenScale,
    /// compared as floats; any other width gets a single column. At scale 1 the three-column layout
    /// fills 48 + 3×288 + 2×20 + 48 = 1000.
    /// </summary>
    private void UpdateGridParamaters(Vector2 targetSize)
    {
        spacing = new Vector2(20,20) * DepartementalMenuManager.ScreenScale;

        if (targetSize.x == 1000 * DepartementalMenuManager.ScreenScale)
        {
            padding = new RectOffset((int)(48f * DepartementalMenuManager.ScreenScale), (int)(48f * DepartementalMenuManager.ScreenScale), 0, 0);
            // With at most six children, cells are square 288x288; beyond that they use the
            // shorter 288x134 size.
            if (CurrentData.Children.Count <= 6)
            {
                cellSize = new Vector2(288, 288) * DepartementalMenuManager.ScreenScale;
            }
            else
            {
                cellSize = new Vector2(288, 134) * DepartementalMenuManager.ScreenScale;
            }
            columnCount = 3;
            return;
        }

        // Single-column layout: 10-unit side padding and 288x134 cells; top and bottom padding
        // stay 0 in both layouts.
        padding = new RectOffset((int)(10f * DepartementalMenuManager.ScreenScale), (int)(10f * DepartementalMenuManager.ScreenScale), 0, 0);
        cellSize = new Vector2(288, 134) * DepartementalMenuManager.ScreenScale;
        columnCount = 1;
    }

    /// <summary>
    /// The row count is a ceiling division, so 7 items in 3 columns give (7 + 2) / 3 = 3 rows. At
    /// scale 1 with 134-high cells that is 3×134 + 3×20 + 0 = 462, with spacing counted after the
    /// last row too. The result is never smaller than the viewport height.
    /// </summary>
    private Vector2 GetContentSize(Vector2 targetSize)
    {
        Vector2 lContentSize = new Vector2(targetSize.x, 0);

        int viewportHeight = (int)((RectTr.Find("Viewport") as RectTransform).rect.height);
        
        int rowCount = (mCurrentItems.Count + columnCount - 1) / columnCount;
        // The int casts drop any fraction of the scaled cell height and spacing.
        int contentHeight = (int)cellSize.y * rowCount;
        contentHeight += (int)spacing.y * rowCount;
        contentHeight += padding.top + padding.bottom;
        
        lContentSize.y = Mathf.Max(viewportHeight, contentHeight);

        return lContentSize;
    }

    /// <summary>
    /// Recomputes the grid for targetSize and builds one animation group that moves and resizes
    /// every item and resizes the content. The group's Children.Count test for square cells still
    /// reads CurrentData, not mCurrentItems.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UpdateGridParamaters(targetSize);
        List<Vector2> newPositions = GetPositionForItems(mCurrentItems.Count);

        UIAnim_Group lGroup = new UIAnim_Group();
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, mCurrentItems[i].RectTr, cellSize));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, mCurrentItems[i].RectTr, newPositions[i]));
        }
        Vector2 lContentSize = GetContentSize(targetSize);
        lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr.Find("Viewport/Content") as RectTransform, lContentSize));

        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            if (mCurrentItems[i] is IResizable)
            {
                // Child resizes run as separate coroutines and are not waited on; LaunchAndWait
                // only counts them.
                StartCoroutine(LaunchAndWait((mCurrentItems[i] as IResizable).Resize(cellSize, animDuration)));
            }
        }

        yield return lGroup.DoAnimation();
    }

    /// <summary>
    /// Yielding the nested enumerator makes Unity run it to the end before the counter is lowered.
    /// </summary>
    private IEnumerator LaunchAndWait(IEnumerator coroutine)
    {
        coroutineCount++;
        yield return coroutine;
        coroutineCount--;
    }
    #endregion
}
