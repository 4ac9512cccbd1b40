/*
 * Builds a grid of child menu items for a data node, reusing item objects from a static pool keyed
 * by template name. Init stores the node and style and places the menu. OnOpen starts
 * CreateAllItems, which takes or creates one item per child, parents it, and opens it with a
 * one-frame stagger. It then waits on openItemCount until every item has opened. Clicking an item
 * navigates to its node's Url, and Select highlights one item and scrolls the parent ScrollRect
 * toward it. OnClose stops these coroutines, closes every item under closeItemCount, and then
 * destroys the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class EvlalinSimpleMenu : MonoBehaviour,IMenu<EvlalinSimpleMenuStyle,EvlalinSimpleMenuData>
{
	protected const int itemHeight = 60;
    private Style _UsedStyle = null;

    protected bool mItemCreated = false;
    protected int openItemCount = 0;
    private int closeItemCount = 0;
    private string[] mDureeSeparator = { "Jusqu'à 2h", "Entre 2h et 4h", "4h et plus", "Plusieurs jours" };

	/// <summary>
	/// mCurrentItems holds the items of the current pass in creation order. mCurrentItemsByData
	/// maps child nodes to their items for Count and Select, and it is not cleared between passes.
	/// </summary>
	protected List<IMenu<InfosEnum,InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>> ();
	protected Dictionary<DataNode,IMenu<InfosEnum,InfosEnum>> mCurrentItemsByData = new Dictionary<DataNode,IMenu<InfosEnum,InfosEnum>> ();

    private List<Coroutine> lCoroutines = new List<Coroutine>();

    protected static Dictionary<DataNode, float> saveScrollPositionByData = new Dictionary<DataNode, float>();

    public static void ClearSavePosition()
    {
        saveScrollPositionByData.Clear();
    }

    /// <summary>
    /// This pool is static and shared by every menu instance. An item counts as free when its
    /// CurrentData is null (see GetItem). ClearStock only drops the references and does not destroy
    /// any objects.
    /// </summary>
    protected static Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();

    public static void ClearStock()
    {
        MenuItemStock.Clear();
    }

    #region IMenu implementation

    public DataNode CurrentData { get; set; }
    public RectTransform RectTr{ get; set; }

    public bool IsPopup
    {
        get
        {
            return false;
        }
    }

    public bool IsSelected { get; set; }

    public virtual void Init(DataNode pDesc, Transform pParent,Style pStyle)
	{
        // Re-initialising with the node already shown does nothing, so the existing items and
        // layout are kept.
        if (pDesc == CurrentData)
        {
            return;
        }

        _UsedStyle = pStyle;
        GetComponent<Image>().color = pStyle.GetColor(EvlalinSimpleMenuStyle.BackgroundColor);

		// Supprimer les éléments actuels
		mCurrentItems.Clear ();
		CurrentData = pDesc;
		RectTr = GetComponent<RectTransform> ();
		RectTr.SetParent (pParent);
		// Both offsets are shifted by -500 in x, so the rect keeps the width set by its anchors
		// but sits 500 units to their left.
		RectTr.offsetMin = new Vector2 (-500f, 0);
		RectTr.offsetMax = new Vector2 (-500f, 0);
		RectTr.localScale = Vector3.one;
	}

    #region CreateItem

    protected virtual IEnumerator CreateAllItems()
	{
        mItemCreated = false;
		mCurrentItems.Clear ();

        bool lHasChangeSize = false;

        lCoroutines.Clear();

        for (int i = 0; i < CurrentData.Children.Count; i++)
		{
			// Créé tous les boutons des enfants
			if(mCurrentItemsByData.ContainsKey(CurrentData.Children[i]))
			{
				Debug.LogWarning("SimpleList : The same data is defined twice : "+CurrentData.Children[i].Url);
			}
			else
			{
				// For a node that is already mapped, no new item is created, yet the Count call
				// below still opens the item mapped to it.
				mCurrentItemsByData.Add(CurrentData.Children[i],CreateItem(CurrentData.Children[i]));
			}

            //On vérifie si les previewMenuItem ont pour réduire leur taille si il y en a plus de 6
            if (!lHasChangeSize && CurrentData.Children[i].Behaviour.MenuItemTemplate == "EvlalinPreviewMenuItem")
            {
                // Each preview child resets the grid to 360x628 cells until the grid holds more
                // than six children. At that point it switches once to 588-high cells in two fixed
                // rows, filled column by column, with a width that fits the content. For example,
                // with eight previews the switch happens when the seventh is parented.
                this.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 628);
                this.GetComponent<GridLayoutGroup>().padding = new RectOffset(0, 0, 0, 0);

                if (transform.childCount > 6)
                {
                    lHasChangeSize = true;
                    this.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 588);
                    this.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, 83);
                    this.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    this.GetComponent<GridLayoutGroup>().constraintCount = 2;
                    this.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                    this.GetComponent<GridLayoutGroup>().startAxis = GridLayoutGroup.Axis.Vertical;
                    this.GetComponent<Image>().enabled = true;
                }
            }

            // Yielding one frame per child staggers the items' opening animations.
            yield return null;

            lCoroutines.Add(StartCoroutine(Count(CurrentData.Children[i])));

            // Rebuilding after each item lets the grid place the new child before the next one is
            // created.
            LayoutRebuilder.ForceRebuildLayoutImmediate (RectTr);
		}

        // Waits until every Count coroutine has returned, which means every item's OnOpen has
        // finished.
        while(openItemCount > 0)
        {
            yield return null;
        }

		mItemCreated = true;
	}

	protected virtual IMenu<InfosEnum,InfosEnum> CreateItem(DataNode pNode)
	{
       // GetItem also creates the pool list for this template, and the Add call below relies on
       // it.
       IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);

        if(lItem == null)
        {
            GameObject lItemGO = null;
            lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lItemGO);
            
            if (lItemGO.GetComponent<Button>() != null)
            {
				lItemGO.GetComponent<Button>().onClick.RemoveAllListeners();
                // The listener captures the item, so a pooled item navigates to whichever node it
                // holds at the moment of the click.
                lItemGO.GetComponent<Button>().onClick.AddListener(delegate
                {
                    OnItemClick(lItem);
                });
            }

            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }

        // Pooled and new items alike are re-initialised with their node and the node's item style,
        // then parented under this menu.
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
        lItem.RectTr.SetParent(RectTr);
        mCurrentItems.Add(lItem);

        return lItem;
	}
    #endregion

    protected IMenu<InfosEnum, InfosEnum> GetItem(string pName)
    {
        if(!MenuItemStock.ContainsKey(pName))
        {
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());
        }


        for (int i = 0; i < MenuItemStock[pName].Count; i++)
        {
            if(MenuItemStock[pName][i].CurrentData == null)
            {
                return MenuItemStock[pName][i];
            }
        }

        return null;
    }



	private void OnItemClick(IMenu<InfosEnum,InfosEnum> pItem)
	{
		BaseApplication.GetInstance ().MenuMgr.NavigateTo (pItem.CurrentData.Url);
	}

	public virtual IEnumerator OnClose()
	{
        // This also stops CreateAllItems and any Count coroutines, which is why both counters are
        // reset by hand.
        StopAllCoroutines();

        openItemCount = 0;
        closeItemCount = 0;

		Deselect (CurrentData);
		for (int i = 0; i < mCurrentItems.Count; i++)
		{
			StartCoroutine(CountClose(mCurrentItems[i]));
		}

        while(closeItemCount > 0)
        {
            yield return null;
        }

		mCurrentItems.Clear ();

		yield return null;
		GameObject.Destroy (this.gameObject);
	}

	public virtual IEnumerator OnOpen()
	{
        StartCoroutine(CreateAllItems());
       yield break;
	}

    /// <summary>
    /// Wraps an item's OnOpen between an increment and a decrement so that CreateAllItems can wait
    /// on openItemCount.
    /// </summary>
    IEnumerator Count(DataNode lRp)
    {
        openItemCount++;
        yield return StartCoroutine(mCurrentItemsByData[lRp].OnOpen());
        openItemCount--;
    }

    IEnumerator CountClose(IMenu<InfosEnum, InfosEnum> lRp)
    {
        closeItemCount++;
        yield return StartCoroutine(lRp.OnClose());
        closeItemCount--;
    }

    /// <summary>
    /// Deselects every other current item and selects the matching one. It then rebuilds the
    /// layouts so the rect sizes used for scrolling are current.
    /// </summary>
    public virtual void Select(DataNode pNode)
	{
        if (mCurrentItemsByData.ContainsKey(pNode))
        {
            IMenu<InfosEnum, InfosEnum> lSelectedItem = mCurrentItemsByData[pNode];
            IMenu<InfosEnum, InfosEnum> lParentItem = null;

            for (int i = 0; i < mCurrentItems.Count; i++)
            {
                if (mCurrentItems[i] == lSelectedItem)
                {
                    lParentItem = mCurrentItems[i];
                }
                else
                {
                    mCurrentItems[i].Deselect(pNode);
                }
            }

            if (lParentItem != null)
            {
                lParentItem.Select(pNode);
            }

            if (lSelectedItem != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
                LayoutRebuilder.ForceRebuildLayoutImmediate(this.GetComponentInParent<ScrollRect>().GetComponent<RectTransform>());

                float margin = 4f;
                var parentSize = (this.GetComponentInParent<ScrollRect>().transform as RectTransform).rect.size;
                var itemPostion = lSelectedItem.RectTr.anchoredPosition;
                var itemSize = lSelectedItem.RectTr.rect.size;
                var contentSize = RectTr.rect.size;

                float maxScroll = RectTr.rect.size.x - parentSize.x;
                // Worked example: content 2000 wide, viewport 800, and an item at x -1200 that is
                // 360 wide with margin 4 give 2000 - 1200 - 800 + 720 = 720. Dividing by maxScroll
                // 1200 gives a normalised position of 0.6.
                float finalPosition = contentSize.x + itemPostion.x - parentSize.x + itemSize.x * margin / 2;
                this.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = finalPosition / maxScroll;
            }
        }
	}

	/// <summary>
	/// pNode is ignored here; every current item is deselected with its own node.
	/// </summary>
	public void Deselect(DataNode pNode)
	{
		for (int i = 0; i < mCurrentItems.Count; i++) 
		{
            mCurrentItems[i].Deselect(mCurrentItems[i].CurrentData);
		}
	}

	#endregion
}
