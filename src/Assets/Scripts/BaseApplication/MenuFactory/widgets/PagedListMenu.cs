/*
 * Shows the children of a data node as a horizontally paged, scrolling list. Init links the node
 * to a Paging child and then starts InitItems. InitItems works out how many items fit on a page
 * from the content height, clones one page container per page and restores the page saved for that
 * node. SetItemForPages keeps items only on the current page and its two neighbours, and returns
 * the rest to the manager's Trash. Item objects come from a static pool keyed by template name, so
 * every instance of this class shares them. OnClose records the current page for the next time the
 * same node is opened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class PagedListMenu : MonoBehaviour, IMenu<PagedListMenuStyle, PagedListMenuData>
{
	private ScrollRect scroll;
	private Style currentStyle;

	private RectTransform Content;

	/// <summary>
	/// Pool of created items, keyed by template name. An item counts as free when its CurrentData
	/// is null, and GetItem returns the first free one.
	/// </summary>
	protected static Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();

	string[] mDureeSeparator = new string[] { "Jusqu'à 2h", "Entre 2h et 4h", "4h et plus", "Plusieurs jours" };

	int currentPage;

	const int itemHeight = 60;
	int itemCountByPage;
	Dictionary<int, List<IMenu<InfosEnum, InfosEnum>>> mMenusByPage = new Dictionary<int, List<IMenu<InfosEnum, InfosEnum>>>();
	
	private Paging mPaging = null;


	public static void ClearStock()
	{
		MenuItemStock.Clear();
	}

	/// <summary>
	/// Page index last shown for each node. OnClose writes it and InitItems reads it back, so the
	/// page survives closing and reopening the menu.
	/// </summary>
	private static Dictionary<DataNode, int> SavePaged = new Dictionary<DataNode, int>();
	/// <summary>
	/// Sets the saved page back to 0 for every node whose Url is not contained in the given url.
	/// The keys are copied with ToList first, because the loop writes to the dictionary.
	/// </summary>
	public static void ClearSavePosition(string url)
	{
		try
		{
			foreach (DataNode node in SavePaged.Keys.ToList())
			{
				if (!url.Contains(node.Url))
				{
					SavePaged[node] = 0;
				}
			}
		}
		catch
		{
			
		}
		
	}

	public DataNode CurrentData
	{
		get;
		set;
	}

	public RectTransform RectTr
	{
		get;
		set;
	}

	public bool IsPopup
	{
		get
		{
			return false;
		}
	}

	public bool IsSelected
	{
		get;
		set;
	}

	bool mIsInit;

	public virtual void Init(DataNode pDesc, Transform pParent, Style pStyle)
	{
		// Calling Init again with the same node does nothing, so its items are not built twice.
		if (pDesc == CurrentData)
			return;
		
		// The Paging child is looked up and its callbacks are wired only once, including inactive
		// children. Scroll requests from the page buttons then pass through BeforeGoto and
		// AfterGoto.
		if (mPaging == null)
		{
			mPaging = GetComponentInChildren<Paging>(true);
			mPaging.BeforeGoto = BeforeGoto;
			mPaging.AfterGoto = AfterGoto;
		}
		currentStyle = pStyle;

		CurrentData = pDesc;

		RectTr = GetComponent<RectTransform>();
		RectTr.SetParent(pParent);
		RectTr.offsetMin = new Vector2(0, 0);
		RectTr.offsetMax = new Vector2(0, 0);
		RectTr.localScale = Vector3.one;

		Content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
		scroll = transform.GetComponentInChildren<ScrollRect>();

		StartCoroutine(InitItems());
	}

	/// <summary>
	/// Runs when a page button is pressed. The scroll listener is removed so the positions passed
	/// through during the animation don't start fills of their own. Any fill still running is
	/// stopped, and the target page is filled at once. Before mIsInit is set this does nothing,
	/// which lets the GoToPage call made during initialisation pass through.
	/// </summary>
	void BeforeGoto(int pPage)
	{
		if (mIsInit)
		{
			scroll.onValueChanged.RemoveListener(ScrollValueChanged);
			StopAllCoroutines();
			switchingPage = false;
			StartCoroutine(SetItemForPages(pPage));
		}
	}

	void AfterGoto()
	{
		if (mIsInit)
		{
			scroll.onValueChanged.AddListener(ScrollValueChanged);
		}
	}

	private void ScrollValueChanged(Vector2 position)
	{
		// Turns the normalized horizontal position into a page index. For example, with 3 page
		// containers and x = 0.5, RoundToInt(0.5 * 2) gives page 1.
		int pageIndex = Mathf.RoundToInt(position.x * (Content.childCount - 1));
		if (currentPage != pageIndex)
		{
			StopAllCoroutines();
			switchingPage = false;
			StartCoroutine(SetItemForPages(pageIndex));
		}
	}


	private IEnumerator InitItems()
	{
		// Wait a frame to let the hierarchy be init
		yield return null;
		LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);

		// A second frame is waited so that Content.rect holds the rebuilt height before it is
		// measured.
		yield return null;
		GameObject page = Content.GetChild(0).gameObject;
		int scrollHeight = (int)Content.rect.height;

		// Works out items per page and page count. For example, a height of 250 gives 250 / 60 = 4
		// items, and 10 children then need ceil(10 / 4) = 3 pages.
		int contentSepByPage = Mathf.FloorToInt(scrollHeight / itemHeight);
		int numPages = Mathf.CeilToInt(CurrentData.Children.Count / (float)contentSepByPage);
		GetComponentInChildren<ScrollWithSwipe>().PagesCount = numPages;

		itemCountByPage = Mathf.FloorToInt(scrollHeight / (float)itemHeight);

		if (!mMenusByPage.ContainsKey(0))
		{
			mMenusByPage.Add(0, new List<IMenu<InfosEnum, InfosEnum>>());
		}

		if (mPaging != null)
		{
			mPaging.SetPages((RectTransform)RectTr.parent, scroll, numPages, currentStyle.GetSprite(PagedListMenuStyle.PageChip), currentStyle.GetColor(PagedListMenuStyle.PageChip_Color));
		}

		// The first page container already exists, so one copy is made for each page after it,
		// each with an empty item list.
		for (int i = 1; i < numPages; i++)
		{
			GameObject childPage = Instantiate(page);
			childPage.transform.SetParent(Content);
			if (!mMenusByPage.ContainsKey(i))
			{
				mMenusByPage.Add(i, new List<IMenu<InfosEnum, InfosEnum>>());
			}
        }

		int pageSave = 0;
		if (SavePaged.ContainsKey(CurrentData))
		{
			pageSave = SavePaged[CurrentData];
        }

        // Fills the saved page before the scroll listener is attached, so that moving to that page
        // doesn't start a second fill.
        yield return StartCoroutine(SetItemForPages(pageSave, true));

        scroll.onValueChanged.AddListener(ScrollValueChanged);

        mIsInit = true;
	}

	bool switchingPage = false;
	private IEnumerator SetItemForPages(int pageIndex, bool init = false)
	{
		// If a fill is already running, the new request is dropped. Callers that must take over
		// stop all coroutines and clear the flag first.
		if (switchingPage)
		{
			yield break;
		}
		switchingPage = true;
		if (init && mPaging != null)
		{
			if (pageIndex != 0)
				mPaging.GoToPage(pageIndex + 1, true);
		}

		for (int i = 0; i < Content.childCount; i++)
		{
			// Pages more than one away from pageIndex give their items back to the Trash and empty
			// their list.
			if (i < pageIndex - 1 || i > pageIndex + 1)
			{
				for (int j = 0; j < mMenusByPage[i].Count; j++)
				{
					mMenusByPage[i][j].RectTr.SetParent(BaseApplication.GetInstance().MenuMgr.Trash);
				}
				mMenusByPage[i].Clear();
			}
			else
			{
				if (mMenusByPage[i].Count < itemCountByPage)
				{
					// This simplifies to i * itemCountByPage. For example, with 4 items per page,
					// page 2 starts at child 8. Items already present are skipped, and the loop
					// stops at the end of the children.
					int start = pageIndex * itemCountByPage + (i - pageIndex) * itemCountByPage;

					for (int indexData = start + mMenusByPage[i].Count; indexData < start + itemCountByPage && indexData < CurrentData.Children.Count; indexData++)
					{
						var lItem = CreateItem(CurrentData.Children[indexData], Content.GetChild(i));
						mMenusByPage[i].Add(lItem);

						// Only one item is created per frame, which spreads the cost of a fill
						// over several frames.
						yield return null;
					}
				}
			}
		}

		currentPage = pageIndex;
		switchingPage = false;
	}

	protected virtual IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode, Transform parent)
	{
		// A free pooled item is reused first. A new one is created only when none is free. Its
		// click listener is added once, at creation, and it is then added to the pool.
		IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);

		if (lItem == null)
		{
			GameObject lGameObj;
			lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lGameObj);
			if (lGameObj.GetComponent<Button>() != null)
			{
				lGameObj.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnItemClick(lItem);
				});
			}

			MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
		}

		lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
		lItem.RectTr.SetParent(parent);
		lItem.RectTr.localScale = Vector3.one;

		return lItem;
	}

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

	private void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
	{
		BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData.Url);
	}

	public virtual IEnumerator OnClose()
	{	
		if (mPaging != null && mPaging.gameObject != null)
		    Destroy(mPaging.gameObject);

		// Stores the page being shown under this node, and adds the node the first time it closes.
		if (!SavePaged.ContainsKey(CurrentData))
			SavePaged.Add(CurrentData, 0);

		SavePaged[CurrentData] = currentPage;

		Deselect(CurrentData);
		yield return null;
		Destroy(gameObject);
	}

	public virtual IEnumerator OnOpen()
	{
		yield return null;
	}
	public virtual void Select(DataNode pNode) { }
	public void Deselect(DataNode pNode) { }
}
