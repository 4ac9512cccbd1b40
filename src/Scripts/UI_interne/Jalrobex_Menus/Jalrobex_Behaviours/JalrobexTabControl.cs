/*
 * Defines the colour keys for a tab and a TabControl that manages one tab: its button, and a panel
 * holding a breadcrumb trail above a scrolling content menu, all kept in step with the navigation
 * URL. Init takes the tab's root node, a language and the manager. It finds the child objects and
 * reparents the button and the panel into the manager's zones. UpdateData is called on each
 * navigation. It hides the tab on a language or season mismatch; otherwise it runs UpdateMenus and
 * UpdateBreadcrumb side by side and waits for both busy flags to clear before storing the URL,
 * then restyles the button. A sticky tab keeps its last URL when navigation leaves it, and its
 * button returns there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Colour keys, each resolved in UpdateStyles against the main style of the root node's behaviour.
/// </summary>
public class TabControlStyle : InfosEnum
{
	public TabControlStyle(string name, InfosType type, string description) : base(name, type, description)
	{

	}

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "TabControl";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Other;
	}

	public static TabControlStyle TabSelectedBgColor = new TabControlStyle("TabControl_selected_bgColor", InfosType.Color, "Couleur de fond des onglets quand selectionné");
	public static TabControlStyle TabSelectedTxtColor = new TabControlStyle("TabControl_selected_txtColor", InfosType.Color, "Couleur du texte des onglets quand selectionné");
	public static TabControlStyle TabBgColor = new TabControlStyle("TabControl_bgColor", InfosType.Color, "Couleur de fond des onglets");
	public static TabControlStyle TabTxtColor = new TabControlStyle("TabControl_txtColor", InfosType.Color, "Couleur du texte des onglets");
	public static TabControlStyle BgColor = new TabControlStyle("TabControl_background_color", InfosType.Color, "Couleur de fond");
}

public class TabControl : MonoBehaviour
{
	/// <summary>
	/// True while UpdateBreadcrumb runs; UpdateData polls it.
	/// </summary>
	private bool mUpdatingBreadcrumbs = false;

	/// <summary>
	/// The number of breadcrumb OnOpen and OnClose coroutines still running, kept by
	/// LaunchAndWaitForBreadcrumb.
	/// </summary>
	private int breadcrumbCoroutineRun = 0;

	/// <summary>
	/// Keyed by the full URL of each level below the tab root, so levels that stay the same keep
	/// their existing breadcrumb objects.
	/// </summary>
	Dictionary<string, IMenu<InfosEnum, InfosEnum>> mBreadcrumbs = new Dictionary<string, IMenu<InfosEnum, InfosEnum>>();

	IMenu<InfosEnum, InfosEnum> mCurrentMenu = null;

	/// <summary>
	/// The node for the requested URL, or its parent when the node has no menu of its own.
	/// </summary>
	public DataNode NodeToShow;

	private bool mUpdatingMenus = false;

	/// <summary>
	/// With RefData.Url "/ete/a" and pURL "/ete/a/b/c", the replace leaves "/b/c" and the split
	/// gives ["", "b", "c"]. The wanted keys are then "/ete/a/b" and "/ete/a/b/c"; the root itself
	/// gets no breadcrumb.
	/// </summary>
	private IEnumerator UpdateBreadcrumb(string pURL)
	{
		mUpdatingBreadcrumbs = true;
		string[] lBreadcrumbUrls = pURL.Replace(RefData.Url, "").Split('/');
		string lCurrentBreadcrumbUrl = RefData.Url;
		List<string> lBreadcrumbFinalUrl = new List<string>();
		for (int i = 0; i < lBreadcrumbUrls.Length; i++)
		{
			// Skips the empty segments produced by a leading or doubled slash.
			if (!String.IsNullOrEmpty(lBreadcrumbUrls[i]))
			{
				lCurrentBreadcrumbUrl += "/" + lBreadcrumbUrls[i];
				lBreadcrumbFinalUrl.Add(lCurrentBreadcrumbUrl);
			}
		}
		// Keys to drop are collected first, because removing entries while enumerating the
		// dictionary throws.
		List<string> lToRemove = new List<string>();
		foreach (string url in mBreadcrumbs.Keys)
		{
			if (!lBreadcrumbFinalUrl.Contains(url))
			{
				lToRemove.Add(url);
			}
		}

		for (int i = 0; i < lToRemove.Count; i++)
		{
			IMenu<InfosEnum, InfosEnum> lBreadcrumbToRemove = mBreadcrumbs[lToRemove[i]];
			mBreadcrumbs.Remove(lToRemove[i]);
			// Closes are started without waiting, so they overlap with the opens below; the
			// counter lets the method wait for all of them.
			StartCoroutine(LaunchAndWaitForBreadcrumb(lBreadcrumbToRemove.OnClose()));
		}

		for (int i = 0; i < lBreadcrumbFinalUrl.Count; i++)
		{
			if (!mBreadcrumbs.ContainsKey(lBreadcrumbFinalUrl[i]))
			{
				// A level whose node is missing, or whose template gives no menu, is left out;
				// deeper levels are still tried.
				DataNode lNode = DataManager.GetInstance().GetNode(lBreadcrumbFinalUrl[i]);
				if (lNode != null)
				{
					IMenu<InfosEnum, InfosEnum> lNewBreadcrumb = CreateBreadcrumb(lNode, BreadcrumbZone);
					if (lNewBreadcrumb != null)
					{
						mBreadcrumbs.Add(lBreadcrumbFinalUrl[i], lNewBreadcrumb);
						StartCoroutine(LaunchAndWaitForBreadcrumb(lNewBreadcrumb.OnOpen()));
					}
				}

			}
		}
		// Polls each frame until every launched open and close has finished.
		while (breadcrumbCoroutineRun != 0)
		{
			yield return null;
		}
		mUpdatingBreadcrumbs = false;
	}

	/// <summary>
	/// Wraps a breadcrumb coroutine so the counter is raised before it starts and lowered after it
	/// ends.
	/// </summary>
	IEnumerator LaunchAndWaitForBreadcrumb(IEnumerator function)
	{
		breadcrumbCoroutineRun++;
		yield return StartCoroutine(function);
		breadcrumbCoroutineRun--;
	}

	private IMenu<InfosEnum, InfosEnum> CreateBreadcrumb(DataNode lNode, Transform pParent)
	{
		GameObject lObj;
		// Instantiates the node's breadcrumb template and returns its component that implements
		// IMenu, or null when it has none.
		IMenu<InfosEnum, InfosEnum> lNewBreadcrumb = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.BreadcrumbTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lObj);
		if (lNewBreadcrumb == null)
		{
			return null;
		}
		lNewBreadcrumb.Init(lNode, pParent, lNode.Behaviour.BreadcrumbStyle);
		return lNewBreadcrumb;
	}

	/// <summary>
	/// Closes the breadcrumbs one after another, in dictionary order, and empties the map only
	/// after all have closed.
	/// </summary>
	IEnumerator CloseAllBreadcrumbs()
	{
		foreach (var breadcrumb in mBreadcrumbs.Values)
		{
			yield return StartCoroutine(breadcrumb.OnClose());
		}
		mBreadcrumbs.Clear();
	}

	/// <summary>
	/// If the node builds its own menu, that menu replaces the current one. Otherwise the parent's
	/// menu is opened and the node is selected inside it. For example, "/ete/a/b" with no menu of
	/// its own shows "/ete/a" with b selected.
	/// </summary>
	private IEnumerator UpdateMenus(string pURL)
	{
		mUpdatingMenus = true;
		NodeToShow = DataManager.GetInstance().GetNode(pURL);
		IMenu<InfosEnum, InfosEnum> lNewMenu = JalrobexMenu.CreateMenu(NodeToShow, ContentZone, "");
		if (lNewMenu != null)
		{
			yield return StartCoroutine(CloseMenu());
			yield return StartCoroutine(SetAndOpenNewMenu(lNewMenu));
		}
		else
		{
			// pURL must contain a slash; the parent URL is everything before the last one.
			DataNode lParent = DataManager.GetInstance().GetNode(pURL.Substring(0, pURL.LastIndexOf('/')));
			if (lParent != null)
			{
				// The parent's menu is rebuilt only when it is not already the one shown.
				if (mCurrentMenu == null || lParent != mCurrentMenu.CurrentData)
				{
					IMenu<InfosEnum, InfosEnum> lParentMenu = JalrobexMenu.CreateMenu(lParent, ContentZone, "");
					if (lParentMenu != null)
					{
						yield return StartCoroutine(CloseMenu());
						yield return StartCoroutine(SetAndOpenNewMenu(lParentMenu));
					}
				}
			}
			if (mCurrentMenu != null)
			{
				mCurrentMenu.Select(NodeToShow);
			}
			JalrobexMenu.FakeBack();
			// From here on, NodeToShow is the parent, or null if no parent node was found.
			NodeToShow = lParent;
		}
		mUpdatingMenus = false;
	}

	private IEnumerator SetAndOpenNewMenu(IMenu<InfosEnum, InfosEnum> lNewMenu)
	{
		mCurrentMenu = lNewMenu;
		// Points the scroll view at the new menu's root so scrolling moves it.
		ContentScroll.content = mCurrentMenu.RectTr;
		yield return StartCoroutine(mCurrentMenu.OnOpen());
	}

	private IEnumerator CloseMenu()
	{
		if (mCurrentMenu != null)
		{
			yield return StartCoroutine(mCurrentMenu.OnClose());
		}
		// Falls back to the placeholder "Content" child, so the scroll view never keeps a closed
		// menu as its content.
		ContentScroll.content = ContentZone.transform.Find("Content") as RectTransform;
		mCurrentMenu = null;
	}

	public DataNode RefData { get; private set; }

	public string Language { get; private set; }

	public SeasonEnum AssociatedSeason { get; private set; }

	private RectTransform TabButton;
	private RectTransform Panel;
	private RectTransform BreadcrumbZone;
	private RectTransform DynamicZone;
	private RectTransform ContentZone;
	private ScrollRect ContentScroll;
	JalrobexMenuManager JalrobexMenu;
	string mCurrentUrl;

	public bool IsActive
	{
		get { return Panel.gameObject.activeSelf; }
	}

	public bool IsSticky
	{
		// True only when the function node exists, has an "isSticky" entry, and that entry is
		// true.
		get { return RefData.FunctionNode != null && RefData.FunctionNode["isSticky"] != null && RefData.FunctionNode["isSticky"].AsBool; }
	}

	public void Init(DataNode pNode, string pLanguage, JalrobexMenuManager mgr)
	{
		JalrobexMenu = mgr;
		RefData = pNode;
		Language = pLanguage;
		mCurrentUrl = RefData.Url;
		name = RefData.Url;
		// Summer is the default; a root URL starting with "/hiver" marks the tab as winter.
		AssociatedSeason = SeasonEnum.SUMMER;
		if (pNode.Url.StartsWith("/hiver"))
		{
			AssociatedSeason = SeasonEnum.WINTER;
		}

		InitializeObjects();

		// Must follow InitializeObjects, which assigns the TabButton and Panel that this call
		// reparents.
		SetParentAndPositions();
	}

	private void InitializeObjects()
	{
		TabButton = transform.Find("TabButton").GetComponent<RectTransform>();
		Panel = transform.Find("Panel").GetComponent<RectTransform>();
		BreadcrumbZone = Panel.Find("BreadcrumbZone").GetComponent<RectTransform>();
		// The scroll view that hosts the menus; its ScrollRect is what UpdateMenus swaps content
		// on.
		ContentZone = Panel.Find("DynamicZone/ScrollView_DynamicPart").GetComponent<RectTransform>();
		ContentScroll = ContentZone.GetComponent<ScrollRect>();
		ContentScroll.onValueChanged.AddListener(OnScrollChanged);
		DynamicZone = Panel.Find("DynamicZone").GetComponent<RectTransform>();
		// Writes the node name into the first Text found among all children, the button's
		// included.
		GetComponentInChildren<Text>().text = RefData.Name;
		TabButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (IsSticky)
			{
				// A sticky tab reopens the URL it last showed instead of its root.
				JalrobexMenu.NavigateTo(mCurrentUrl);
			}
			else
			{
				JalrobexMenu.NavigateTo(RefData.Url);
			}
		});
	}

	private void OnScrollChanged(Vector2 pos)
	{
		Vector3 lNewPos = ContentScroll.content.anchoredPosition3D;
		// Rounds the content's y position to a whole unit after every scroll change; for example,
		// 123.6 becomes 124.
		lNewPos.y = Mathf.RoundToInt(lNewPos.y);
		ContentScroll.content.anchoredPosition3D = lNewPos;
	}

	private void SetParentAndPositions()
	{
		TabButton.SetParent(JalrobexMenu.ButtonsZone);
		Panel.SetParent(JalrobexMenu.PanelZone);
		Panel.offsetMin = Vector2.zero;
		Panel.offsetMax = Vector2.zero;
	}

	public IEnumerator UpdateData(string pURL)
	{
		// The root URL resets this tab: the menu and all breadcrumbs close and the stored URL
		// returns to the tab root. The visibility checks below still run afterwards.
		if (pURL == "/")
		{
			yield return StartCoroutine(CloseMenu());
			yield return StartCoroutine(CloseAllBreadcrumbs());
			mCurrentUrl = RefData.Url;
		}
		// A tab for another language or season is hidden and its menus are left untouched.
		if (LanguageManager.CurrentLanguage != Language || Season.selectedSeason != AssociatedSeason)
		{
			TabButton.gameObject.SetActive(false);
			Panel.gameObject.SetActive(false);
			yield break;
		}
		TabButton.gameObject.SetActive(true);
		// The tab counts as active when the URL starts with its root URL.
		bool lIsActive = pURL.StartsWith(RefData.Url);
		if (lIsActive)
		{
			Panel.gameObject.SetActive(true);
		}
		// Rebuilds only for a URL under this tab that differs from the current menu's node, or
		// when no menu is open.
		if (pURL.StartsWith(RefData.Url) && (mCurrentMenu != null && mCurrentMenu.CurrentData.Url != pURL || mCurrentMenu == null))
		{
			StartCoroutine(UpdateMenus(pURL));
			StartCoroutine(UpdateBreadcrumb(pURL));
			// Both coroutines run in parallel; the URL is stored only once both have finished.
			while (mUpdatingMenus || mUpdatingBreadcrumbs)
			{
				yield return null;
			}
			mCurrentUrl = pURL;
		}
		else if (!pURL.StartsWith(RefData.Url) && mCurrentMenu != null && mCurrentMenu.CurrentData != RefData && !IsSticky)
		{
			// Reached for a non-sticky tab that navigation has left while a non-root menu is still
			// open: its menu and breadcrumbs close.
			yield return StartCoroutine(CloseMenu());
			yield return StartCoroutine(CloseAllBreadcrumbs());
			mCurrentUrl = RefData.Url;
		}
		if (!lIsActive)
		{
			// The panel is hidden one frame later, so IsActive still reads true during the current
			// frame.
			StartCoroutine(Deactivate());
		}
		UpdateStyles(lIsActive);
	}

	private IEnumerator Deactivate()
	{
		yield return null;
		Panel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Places the dynamic zone just below the breadcrumbs and sizes it and the panel. With a
	/// maximum of 800 and breadcrumbs of 60, the limit is 740. Content of 500 gives a 560 panel
	/// when minimized and an 800 panel otherwise.
	/// </summary>
	public void UpdateSizes()
	{
		DynamicZone.anchoredPosition3D = new Vector3(0, -BreadcrumbZone.rect.height);
		float lMaxHeight = JalrobexMenu.MaxHeightForPannel - BreadcrumbZone.rect.height;
		float lHeight = 0;
		if (ContentScroll.content != null)
		{
			// Forces a layout pass so the content's height is current before it is measured.
			LayoutRebuilder.ForceRebuildLayoutImmediate(ContentScroll.content);
			lHeight = Mathf.Min(lMaxHeight, ContentScroll.content.rect.height);
		}

		if (JalrobexMenu.MinimizeMenu)
		{
			DynamicZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
		}
		else
		{
			DynamicZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lMaxHeight);
		}
		Panel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, DynamicZone.rect.height + BreadcrumbZone.rect.height);

	}

	/// <summary>
	/// The pressed colour shows the opposite background, so a press previews the other state.
	/// </summary>
	private void UpdateStyles(bool isActive)
	{
		Style lCurrentStyle = RefData.Behaviour.MainStyle;
		var lTabColors = TabButton.GetComponent<Button>().colors;
		Color lTextColor;
		if (isActive)
		{
			lTabColors.normalColor = lCurrentStyle.GetColor(TabControlStyle.TabSelectedBgColor);
			lTabColors.highlightedColor = lCurrentStyle.GetColor(TabControlStyle.TabSelectedBgColor);
			lTabColors.pressedColor = lCurrentStyle.GetColor(TabControlStyle.TabBgColor);
			lTabColors.selectedColor = lCurrentStyle.GetColor(TabControlStyle.TabSelectedBgColor);
			lTextColor = lCurrentStyle.GetColor(TabControlStyle.TabSelectedTxtColor);
		}
		else
		{
			lTabColors.normalColor = lCurrentStyle.GetColor(TabControlStyle.TabBgColor);
			lTabColors.highlightedColor = lCurrentStyle.GetColor(TabControlStyle.TabBgColor);
			lTabColors.pressedColor = lCurrentStyle.GetColor(TabControlStyle.TabSelectedBgColor);
			lTabColors.selectedColor = lCurrentStyle.GetColor(TabControlStyle.TabBgColor);
			lTextColor = lCurrentStyle.GetColor(TabControlStyle.TabTxtColor);
		}
		// Overrides the branch values so hover and selection look the same as normal; only a press
		// changes the tab colour.
		lTabColors.highlightedColor = lTabColors.normalColor;
		lTabColors.selectedColor = lTabColors.normalColor;

		TabButton.GetComponent<Button>().colors = lTabColors;
		// The true argument also finds a Text on an inactive child.
		TabButton.GetComponentInChildren<Text>(true).color = lTextColor;
		Panel.GetComponent<Image>().color = lCurrentStyle.GetColor(TabControlStyle.BgColor);
	}
}
