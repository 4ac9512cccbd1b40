/*
 * Drives the main menu screen. Setup finds the UI pieces by path, styles them and wires the Home,
 * Back and weather buttons. NavigateTo then turns a slash-separated url into a breadcrumb trail
 * plus one menu shown in the scroll view. NavigatingTo runs each request as a coroutine, and
 * mNavigate drops new requests while one is running. A request either closes the popup, opens a
 * popup, or sets CurrentUrl and rebuilds the breadcrumbs and then the menu, in that order.
 * Breadcrumb changes resize the scroll area through ChangeBreadcrumbPartSize, and SetMaskToViewMap
 * animates the InverseMask offset and passes the matching touch zone to the touch manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class EvlalinMenuManager : MenuManager
{
	/// <summary>
	/// Breadcrumb menus keyed by url segment; UpdateBreadcrumb keeps the entries whose segment is
	/// still in the new url and closes the rest.
	/// </summary>
	private Dictionary<string, IMenu<InfosEnum, InfosEnum>> CurrentBreadcrumbs = new Dictionary<string, IMenu<InfosEnum, InfosEnum>>();

	private IMenu<InfosEnum, InfosEnum> CurrentMenu;
	private IMenu<InfosEnum, InfosEnum> PopupMenu;
	/// <summary>
	/// Set while NavigatingTo runs past its camera check; NavigateTo ignores calls while it is
	/// true, so a click during a transition is dropped, not queued.
	/// </summary>
	private bool mNavigate;
	private ScrollRect mScroll;
	private RectTransform BreadcrumbParent;
	private RectTransform BreadcrumbPart;

	InverseMask mInvMask;

	/// <summary>
	/// Handle of the running mask animation, kept so that a new SetMaskToViewMap call can stop it
	/// before starting another.
	/// </summary>
	Coroutine mInvMaskChangeSizeCoroutine;

	public override void Setup()
	{
		this.mScroll = this.transform.Find("MainMenu/DynamicMenu").GetComponentInChildren<ScrollRect>();
		this.BreadcrumbParent = this.transform.Find("MainMenu/BreadcrumbPart/BreadcrumbMenu").GetComponent<RectTransform>();
		this.BreadcrumbPart = this.transform.Find("MainMenu/BreadcrumbPart").GetComponent<RectTransform>();
		this.BreadcrumbPart.Find("NavigationsButtons/Home").GetComponent<Button>().onClick.AddListener(this.HomeClicked);
		this.BreadcrumbPart.Find("NavigationsButtons/Back").GetComponent<Button>().onClick.AddListener(this.BackClicked);
		this.transform.Find("WeatherZone").GetComponent<Button>().onClick.AddListener(this.WeatherClicked);


		Style style = Style.GetStyle("EvlalinMenu");
		this.transform.Find("Background").GetComponent<Image>().sprite = style.GetSprite(EvlalinMenuStyle.BackgroundImage);
		this.transform.Find("MainMenu/BottomMenu").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.BottomColor);

		this.transform.Find("MainMenu/DynamicMenu/Scrollbar").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.ScrollColorBackground);
		this.transform.Find("MainMenu/DynamicMenu/Scrollbar/Sliding Area/Handle").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.ScrollColor);

		var left = this.transform.Find("MainMenu/TopMenu/TimeZone/LeftDeco").GetComponent<Image>();
		left.sprite = style.GetSprite(EvlalinMenuStyle.TimeDecoratorLeftImage);
		left.color	= style.GetColor(EvlalinMenuStyle.TimeDecoratorColor);

		var right = this.transform.Find("MainMenu/TopMenu/TimeZone/RightDeco").GetComponent<Image>();
		right.sprite = style.GetSprite(EvlalinMenuStyle.TimeDecoratorRightImage);
		right.color	= style.GetColor(EvlalinMenuStyle.TimeDecoratorColor);

		this.BreadcrumbPart.Find("NavigationsButtons").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.NavButtons_Border);
		this.BreadcrumbPart.Find("NavigationsButtons/Home").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.NavButtons_Bg);
		this.BreadcrumbPart.Find("NavigationsButtons/Back").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.NavButtons_Bg);
		this.BreadcrumbPart.Find("NavigationsButtons/Home/Icon").GetComponent<Image>().sprite = style.GetSprite(EvlalinMenuStyle.HomeIcon);
		this.BreadcrumbPart.Find("NavigationsButtons/Home/Icon").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.HomeIconColor);
		this.BreadcrumbPart.Find("NavigationsButtons/Back/Icon").GetComponent<Image>().sprite = style.GetSprite(EvlalinMenuStyle.BackIcon);
		this.BreadcrumbPart.Find("NavigationsButtons/Back/Icon").GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.BackIconColor);
		this.BreadcrumbPart.Find("NavigationsButtons/Home").GetComponentInChildren<Text>().color = style.GetColor(EvlalinMenuStyle.HomeTextColor);
		this.BreadcrumbPart.Find("NavigationsButtons/Back").GetComponentInChildren<Text>().color = style.GetColor(EvlalinMenuStyle.BackTextColor);
		this.BreadcrumbParent.GetComponent<Image>().color = style.GetColor(EvlalinMenuStyle.BreadcrumbBgColor);

		UpdateLanguage();
		// Starts in the hidden-breadcrumb layout: breadcrumb height 0, with the scroll height and
		// position equal to the values ChangeBreadcrumbPartSize animates back to when the trail
		// empties.
		BreadcrumbPart.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
		mScroll.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1470);
		mScroll.transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1470);
		mScroll.transform.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -350, 0);

		mInvMask = GetComponent<InverseMask>();
		// Initial mask offset; the first SettingMaskToViewMap animation lerps from this value.
		mInvMask.offset = new Vector4(1f, 1f, 1f, 1f);
	}

	void HomeClicked()
	{
		this.NavigateTo("/");
	}

	/// <summary>
	/// Records which of the two layouts is applied, so ChangeBreadcrumbPartSize animates only when
	/// the trail switches between empty and non-empty.
	/// </summary>
	private bool BreadcrumbPartIsVisible = false;

	IEnumerator ChangeBreadcrumbPartSize()
	{
		UIAnim_Group AnimBreadcrumb = new UIAnim_Group(false);

		float duration = 0.2f;

		// Animations are added only on a change of state: showing when a trail exists and the part
		// is hidden, hiding when the trail is empty and the part is shown. Otherwise the group
		// stays empty. The flag flips before the animation runs, so a repeated call for the same
		// trail state adds nothing.
		if (CurrentBreadcrumbs.Count != 0)
		{
			if (!BreadcrumbPartIsVisible)
			{
				AnimBreadcrumb.AddAnimation(new UIAnim_ChangeSize(duration, BreadcrumbPart, new Vector2(BreadcrumbPart.rect.width, 180), InterpolationType.Lerp, 0, true, true));
				AnimBreadcrumb.AddAnimation(new UIAnim_ChangeSize(duration, mScroll.GetComponent<RectTransform>(), new Vector2(mScroll.GetComponent<RectTransform>().rect.width, 1290), InterpolationType.Lerp, 0, true, true));
				AnimBreadcrumb.AddAnimation(new UIAnim_ChangeSize(duration, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector2(mScroll.transform.parent.GetComponent<RectTransform>().rect.width, 1290), InterpolationType.Lerp, 0, true, true));
				AnimBreadcrumb.AddAnimation(new UIAnim_GoToPosition(duration, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector3(0, -530, 0), InterpolationType.Lerp, 0));


				BreadcrumbPartIsVisible = true;
			}
		}
		else
		{
			if (BreadcrumbPartIsVisible)
			{
				AnimBreadcrumb.AddAnimation(new UIAnim_ChangeSize(duration, BreadcrumbPart, new Vector2(BreadcrumbPart.rect.width, 0), InterpolationType.Lerp, 0, true, true));
				AnimBreadcrumb.AddAnimation(new UIAnim_ChangeSize(duration, mScroll.GetComponent<RectTransform>(), new Vector2(mScroll.GetComponent<RectTransform>().rect.width, 1470), InterpolationType.Lerp, 0, true, true));
				AnimBreadcrumb.AddAnimation(new UIAnim_ChangeSize(duration, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector2(mScroll.transform.parent.GetComponent<RectTransform>().rect.width, 1470), InterpolationType.Lerp, 0, true, true));
				AnimBreadcrumb.AddAnimation(new UIAnim_GoToPosition(duration, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector3(0, -350, 0), InterpolationType.Lerp, 0));

				BreadcrumbPartIsVisible = false;
			}
		}

		yield return AnimBreadcrumb.DoAnimation();
	}

	public void SetMaskToViewMap(Rect rectInPixels, bool canInteract, float switchDuration = 0.5f)
	{
		SetMaskToViewMap(new RectInt((int)rectInPixels.x, (int)rectInPixels.y, (int)rectInPixels.width, (int)rectInPixels.height), canInteract, switchDuration);
	}

	public void SetMaskToViewMap(RectInt rectInPixels, bool canInteract, float switchDuration = 0.5f)
	{
		// RectOffset takes left, right, top, bottom, and top is counted from the screen's upper
		// edge while the rect's y counts from the bottom. Example on a 1000x2000 screen with
		// x=100, y=200, w=600, h=1000: xMax is 700 and yMax is 1200, so left is 100, right 300,
		// top 800 and bottom 200.
		RectOffset lOffsetInPixels = new RectOffset(rectInPixels.xMin, Screen.width - rectInPixels.xMax, Screen.height - rectInPixels.yMax, rectInPixels.yMin);

		Vector2 lSize2iScreen = new Vector2(Screen.width, Screen.height);
		// The offset is packed as (left, top, right, bottom) fractions of the screen; the example
		// gives (0.1, 0.4, 0.3, 0.1).
		Vector4 lOffset = new Vector4((float)lOffsetInPixels.left / lSize2iScreen.x, (float)lOffsetInPixels.top / lSize2iScreen.y, (float)lOffsetInPixels.right / lSize2iScreen.x, (float)lOffsetInPixels.bottom / lSize2iScreen.y);
		SetMaskToViewMap(lOffset, canInteract, switchDuration);
	}

	public void SetMaskToViewMap(Vector4 offset, bool canInteract, float switchDuration = 0.5f)
	{
		// Stops any earlier animation so that two coroutines never write the offset at once.
		if (mInvMaskChangeSizeCoroutine != null)
		{
			StopCoroutine(mInvMaskChangeSizeCoroutine);
		}
		// A zero duration applies the offset at once, which also keeps SettingMaskToViewMap from
		// dividing by zero.
		if (switchDuration != 0f)
		{
			mInvMaskChangeSizeCoroutine = StartCoroutine(SettingMaskToViewMap(offset, switchDuration));
		}
		else
		{
			mInvMask.offset = offset;
		}

		if (canInteract)
		{
			// Turns the fractions back into a bottom-left pixel rect: (0.1, 0.4, 0.3, 0.1) on
			// 1000x2000 gives x 100, y 200, width 600, height 1000, which is the rect given to the
			// RectInt overload.
			UIMaskZone = new Rect(offset.x * Screen.width, offset.w * Screen.height, (1f - offset.x - offset.z) * Screen.width, (1f - offset.y - offset.w) * Screen.height);
		}
		else
		{
			// A zero-size rect is used when the masked area must not take touches.
			UIMaskZone = new Rect(0, 0, 0, 0);
		}

		BaseApplication.GetInstance().TouchMng.UIMaskZone = UIMaskZone;
	}

	public IEnumerator SettingMaskToViewMap(Vector4 targetOffset, float duration)
	{
		Vector4 startOffset = mInvMask.offset;

		var startTime = Time.time;
		var t = 0f;
		// t is updated after the test, so the last pass may use a t above 1; Vector4.Lerp clamps
		// it, and the line after the loop sets the exact target.
		while (t <= 1f)
		{
			t = (Time.time - startTime) / duration;

			mInvMask.offset = Vector4.Lerp(startOffset, targetOffset, t);

			yield return null;
		}
		mInvMask.offset = targetOffset;
	}

	IEnumerator ClosePopup()
	{
		// Only a popup whose RectTr still exists is closed, but the reference is cleared in every
		// case.
		if (PopupMenu != null)
		{
			if (PopupMenu.RectTr != null)
			{
				yield return StartCoroutine(PopupMenu.OnClose());
			}
		}
		PopupMenu = null;
	}
	/// <summary>
	/// Number of breadcrumb OnClose coroutines still running; UpdateBreadcrumb waits for it to
	/// reach zero.
	/// </summary>
	int closeBreadcrumb = 0;

	void BackClicked()
	{
		// Back first closes an open popup, and only moves up a level when there is none.
		if (PopupMenu != null)
		{
			if (PopupMenu.RectTr != null)
			{
				NavigateTo("ClosePopup");
				return;
			}
		}
		// Drops the last segment, so "home/a/b" becomes "home/a".
		string newUri = CurrentUrl.Substring(0, this.CurrentUrl.LastIndexOf('/'));
		this.NavigateTo(newUri);
	}

	IEnumerator CloseCountBreadcrumb(IMenu<InfosEnum, InfosEnum> pMenu)
	{
		// StartCoroutine runs this up to its first yield, so the count rises before the caller's
		// wait loop checks it.
		closeBreadcrumb++;
		yield return pMenu.OnClose();
		closeBreadcrumb--;
	}

	/// <summary>
	/// Opens the weather node's menu inside the scroll view without recording it as CurrentMenu or
	/// PopupMenu, so navigation does not close it.
	/// </summary>
	void WeatherClicked()
	{
		DataNode lNode = DataManager.GetInstance().GetNode("weather");
		if (lNode != null)
		{
			IMenu<InfosEnum, InfosEnum> lMenu;
			GameObject lMenuObj;
			lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.MainTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lMenuObj);
			if (lMenu != null)
			{
				lMenu.Init(lNode, mScroll.transform, lNode.Behaviour.MainStyle);
				StartCoroutine(lMenu.OnOpen());
			}
			else
			{
				Debug.LogError("No menu for : " + lNode.Behaviour.MainTemplate);
			}
		}
	}

	public override void NavigateTo(string url)
	{
		if (!mNavigate)
		{
			StartCoroutine(NavigatingTo(url));
		}
	}

	public IEnumerator NavigatingTo(string url)
	{
		// While the camera is moving or not yet aligned, the request is discarded before mNavigate
		// is set.
		if (BaseApplication.GetInstance().CameraMgr.Mode == CamMode.GoTo ||
			BaseApplication.GetInstance().CameraMgr.Mode == CamMode.AlignWithTrack ||
			!BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
			yield break;

		// "/" is an alias for the "home" node, and going home also asks Unity to unload unused
		// assets.
		if (url == "/")
		{
			url = "home";
			Resources.UnloadUnusedAssets();
		}

		mNavigate = true;

		// Requesting the current url, or "ClosePopup", only closes the popup and keeps the menu
		// and breadcrumbs.
		if (url == CurrentUrl || url == "ClosePopup")
		{
			yield return ClosePopup();
			mNavigate = false;
			yield break;
		}

		DataNode lNode = DataManager.GetInstance().GetNode(url);

		// Popup nodes open over the current menu without changing CurrentUrl or the breadcrumbs.
		if (lNode != null && IsPopupMenu(lNode))
		{
			yield return CreatePopup(lNode);
			mNavigate = false;
			yield break;
		}

		CurrentUrl = url;

		// Breadcrumbs are rebuilt before the menu, and both are awaited before mNavigate is
		// released.
		yield return UpdateBreadcrumb();
		
		yield return UpdateMenus();
		
		mNavigate = false;
	}

	IEnumerator CreatePopup(DataNode pNode)
	{
		GameObject lParent;
		PopupMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MainTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lParent);
		if (PopupMenu != null)
		{
			// The popup is placed in the scroll view like a menu, but mScroll.content stays on the
			// current menu.
			PopupMenu.Init(pNode, mScroll.transform, pNode.Behaviour.MainStyle);
			yield return StartCoroutine(PopupMenu.OnOpen());
		}
		else
		{
			Debug.LogError("No menu for : " + pNode.Behaviour.MainTemplate);
		}
	}

	IEnumerator UpdateMenus()
	{
		StatisticModule statisticModule;
		// The consultation is counted before any menu is closed, even when no node exists for the
		// url.
		if (BaseApplication.GetModule<StatisticModule>(out statisticModule))
		{
			statisticModule.RegisterConsultation(CurrentUrl);
		}
		yield return ClosePopup();
		if (CurrentMenu != null)
		{
			// The old menu finishes closing before the new one is built.
			yield return CurrentMenu.OnClose();
		}
		DataNode lNode = DataManager.GetInstance().GetNode(CurrentUrl);
		if (lNode != null)
		{
			IMenu<InfosEnum, InfosEnum> lMenu;
			GameObject lParent;

			lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.MainTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lParent);
			if (lMenu == null)
			{
				Debug.LogError("No menu for : " + lNode.Behaviour.MainTemplate);
				yield break;
			}
			lMenu.Init(lNode, mScroll.transform, lNode.Behaviour.MainStyle);
			// The scroll view now scrolls the new menu's RectTr.
			mScroll.content = lMenu.RectTr;

			yield return lMenu.OnOpen();

			// CurrentMenu is replaced only after OnOpen completes.
			CurrentMenu = lMenu;
		}
		else
		{
			Debug.LogError("No data for url : " + CurrentUrl);
		}
	}

	IEnumerator UpdateBreadcrumb()
	{
		// A url with no slash, or whose only slash is its first character, has no trail, so every
		// breadcrumb is closed.
		if (CurrentUrl.Contains("/") && this.CurrentUrl.LastIndexOf('/') != 0)
		{

			// Example: with a current trail of {home, a, c} and the url "home/a/b", home and a are
			// kept, c is closed, and only b is created.
			List<string> lNewBreadcrumbsName = CurrentUrl.Split('/').ToList<string>();
			List<string> lToDel = new List<string>();

			#region PARCOURS DES BREADCRUMBS DE CurrentBreadcrumbs

			foreach (string lId in CurrentBreadcrumbs.Keys)
			{
				//SI UN BREADCRUMB COMMUN AUX 2 ARBORESCENCE -> ON NE LE RECRÉE PAS
				if (lNewBreadcrumbsName.Contains(lId))
				{
					lNewBreadcrumbsName.Remove(lId);
				}
				//SINON ON CLEAR LE BREADCRUMB CorrentBreadcrumbs
				else
				{
					lToDel.Add(lId);
				}
			}

			#endregion PARCOURS DES BREADCRUMBS DE CurrentBreadcrumbs

			#region SUPPRESSION DES BREADCRUMB INUTILES

			for (int i = 0; i < lToDel.Count; i++)
			{
				StartCoroutine(CloseCountBreadcrumb(CurrentBreadcrumbs[lToDel[i]]));
				CurrentBreadcrumbs.Remove(lToDel[i]);
			}

			#endregion SUPPRESSION DES BREADCRUMB INUTILES

			// Waits for the closing breadcrumbs so that the new ones open after the old ones are
			// gone.
			while (closeBreadcrumb > 0)
				yield return null;
			#region AJOUT DES NOUVEAUX BREADCRUMB

			//PARCOURS DES BREADCRUMBS À AJOUTER
			for (int i = 0; i < lNewBreadcrumbsName.Count; i++)
			{
				// New segments are created in url order and each OnOpen is awaited; a segment with
				// no node or no template is skipped silently.
				DataNode lNode = DataManager.GetInstance().GetNode(lNewBreadcrumbsName[i]);
				if (lNode != null)
				{
					IMenu<InfosEnum, InfosEnum> lMenu = CreateBreadcrumb(lNode, BreadcrumbParent);
					if (lMenu != null)
					{
						CurrentBreadcrumbs.Add(lNewBreadcrumbsName[i], lMenu);
						yield return lMenu.OnOpen();
					}
				}
			}

			#endregion AJOUT DES NOUVEAUX BREADCRUMB

		}
		else
		{
			foreach (string s in CurrentBreadcrumbs.Keys)
			{
				StartCoroutine(CloseCountBreadcrumb(CurrentBreadcrumbs[s]));
			}
			CurrentBreadcrumbs.Clear();
		}

		while (closeBreadcrumb > 0)
			yield return null;

		// Runs after every breadcrumb update; ChangeBreadcrumbPartSize decides from the trail
		// count whether anything moves.
		this.StopCoroutine(ChangeBreadcrumbPartSize());
		this.StartCoroutine(ChangeBreadcrumbPartSize());
	}

	IMenu<InfosEnum, InfosEnum> CreateBreadcrumb(DataNode lNode, Transform pParent)
	{
		GameObject lParent;
		// Breadcrumbs use the node's breadcrumb template and style, not the main ones.
		IMenu<InfosEnum, InfosEnum> lObj = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.BreadcrumbTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lParent);
		if (lObj == null)
		{
			return null;
		}
		lObj.Init(lNode, pParent, lNode.Behaviour.BreadcrumbStyle);
		return lObj;
	}

	public override void UpdateLanguage()
	{
		// Sets the Home and Back labels from their language keys in upper case; Setup calls this
		// once.
		this.BreadcrumbPart.Find("NavigationsButtons/Home").GetComponentInChildren<Text>().text = LanguageManager.GetValue("Main_Home").ToUpper();
		this.BreadcrumbPart.Find("NavigationsButtons/Back").GetComponentInChildren<Text>().text = LanguageManager.GetValue("Main_Back").ToUpper();
	}
}
