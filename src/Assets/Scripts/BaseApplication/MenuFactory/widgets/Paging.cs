/*
 * A row of numbered page buttons placed along the bottom of a horizontally paged ScrollRect.
 * SetPages builds one button per page. GoToPage calls BeforeGoto, animates the scroll position and
 * then calls AfterGoto, so both callbacks must be set before any button is used. Update watches
 * the scroll position and resizes the buttons to show the current page. With more than 11 pages,
 * only some buttons are shown, with dot markers between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Paging : MonoBehaviour
{
	
	public RectTransform View;
	public ScrollRect Scroll;

	int mButtonsZoneHeight = 80;
	Vector2 mButtonsSize = new Vector2(20, 40);
	Vector2 mButtonsSize_selected = new Vector2(30, 60);
	bool isInit;
	List<Button> mButtons = new List<Button>();
	public System.Action<int> BeforeGoto;
	public System.Action AfterGoto;

	Transform dot1;
	Transform dot2;

	int nbPages;

	public void SetPages(RectTransform pView, ScrollRect pScroll, int pagesCount, Sprite pChip, Color pChipColor)
	{
		View = pView;
		Scroll = pScroll;

		transform.SetParent(pView);
		RectTransform rt = (RectTransform)transform;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = new Vector2(1, 0);
		rt.pivot = new Vector2(0.5f, 0);
		rt.anchoredPosition3D = Vector3.zero;
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mButtonsZoneHeight);


		nbPages = pagesCount;

		// With fewer than 2 pages there is nothing to page through, so the strip destroys itself
		// and isInit stays false.
		if (nbPages < 2)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(true);


			for (int i = 0; i < nbPages; i++)
			{

				GameObject go = Instantiate(Resources.Load<GameObject>("Page"));
				go.transform.Find("Deco").GetComponent<Image>().sprite = pChip;
				go.transform.Find("Deco").GetComponent<Image>().color = pChipColor;
				go.GetComponentInChildren<Text>().text = (i + 1).ToString();
				go.transform.SetParent(transform);

				Button b = go.GetComponent<Button>();
				mButtons.Add(b);
				int v = i + 1;
				b.onClick.AddListener(() =>
				{
					GoToPage(v, false);
				});

				// With more than 11 pages, buttons start hidden. UpdateDotWhenTooMuchPages decides
				// which ones to show.
				go.SetActive(nbPages <= 11 );
			}

			isInit = true;
		}

		if (mButtons.Count > 11)
		{
			dot1 = Instantiate(Resources.Load<GameObject>("Dots")).transform;
			dot1.gameObject.SetActive(false);
			dot1.SetParent(transform);
			dot2 = Instantiate(Resources.Load<GameObject>("Dots")).transform;
			dot2.gameObject.SetActive(false);
			dot2.SetParent(transform);
		}

		UpdatePageView();
	}

	void Update()
	{
		// The view is refreshed only when the horizontal position has changed since the last
		// frame.
		if (isInit && savePosition != Scroll.normalizedPosition.x)
		{
			savePosition = Scroll.normalizedPosition.x;
			UpdatePageView();
		}
	}

	void UpdatePageView()
	{
		// currentPos runs the opposite way to x. Each button compares it with its own point and
		// with the points of its two neighbours.
		float currentPos = 1 - Scroll.normalizedPosition.x;
		int currentPage = Mathf.RoundToInt(Scroll.normalizedPosition.x * (nbPages - 1));

		for (int i = 0; i < mButtons.Count; i++)
		{
			Vector2 size = mButtonsSize;
			float buttonPos = (i + 1);
			float curPos = 1 - ((buttonPos - 1) / (nbPages - 1));
			float prevPos = 1 - ((buttonPos - 1 + 1) / (nbPages - 1));
			float nextPos = 1 - ((buttonPos - 1 - 1) / (nbPages - 1));


			if (mButtons.Count <= 11)
			{
				// Size grows smoothly as the scroll nears the button. For example, with 5 pages,
				// button 2 has curPos 0.75 and prevPos 0.5. At x = 0.375, currentPos is 0.625 and
				// diff is 0.5, which gives 25×40 halfway to 30×60. Lerp clamps, so buttons far
				// from the scroll keep the base size.
				if (currentPos < curPos)
				{
					float diff = (currentPos - prevPos) / (curPos - prevPos);
					size = Vector2.Lerp(mButtonsSize, mButtonsSize_selected, diff);
				}
				else
				{
					float diff = (currentPos - curPos) / (nextPos - curPos);
					size = Vector2.Lerp(mButtonsSize_selected, mButtonsSize, diff);
				}
			}
			else
			{
				// With many pages, only the button for the rounded current page gets the larger
				// size.
				size = buttonPos - 1 == currentPage ? mButtonsSize_selected : mButtonsSize;
			}
			
			mButtons[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
			mButtons[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
		}

		UpdateDotWhenTooMuchPages();
	}


	void UpdateDotWhenTooMuchPages()
	{
		if (mButtons.Count > 11)
		{
			int currentPage = Mathf.RoundToInt(Scroll.normalizedPosition.x * (nbPages - 1));
			// Near either end, the first five and last five buttons are shown, with one dot marker
			// after the fifth button.
			if (currentPage < 4 || currentPage > nbPages - 5)
			{
				// show the first and last pages

				for( int i = 0; i < mButtons.Count; i++)
				{
					mButtons[i].gameObject.SetActive( i < 5 || i > nbPages - 6 );
				}
				dot1.gameObject.SetActive(true);
				dot2.gameObject.SetActive(false);
				dot1.SetSiblingIndex(6);
			}
			else
			{
				for( int i = 0; i < mButtons.Count; i++)
				{
					// In the middle range, the first, the last and the five buttons around the
					// current page are shown, with a dot marker on each side. For example, with 20
					// pages at page 10, buttons 0, 8 to 12 and 19 are shown.
					mButtons[i].gameObject.SetActive(i == 0 || i == nbPages - 1 || (i >= currentPage - 2 && i <= currentPage + 2));
				}
				dot1.gameObject.SetActive(true);
				dot1.SetSiblingIndex(transform.childCount - 3);
				dot2.gameObject.SetActive(true);
				dot2.SetSiblingIndex(2);
			}
		}
	}

	public void GoToPage(float pPage, bool goInstant = false)
	{
		if (isAnimated)
			return;
		// pPage counts from 1, while BeforeGoto receives a page counted from 0. Requests made
		// while an animation runs are ignored.
		BeforeGoto((int)pPage -1);

		isAnimated = true;
		// Page p of n maps to x = (p - 1) / (n - 1). For example, page 3 of 5 gives 0.5.
		StartCoroutine(GotoAnimation(new Vector2((pPage - 1) / (nbPages - 1), 0), goInstant));
		UpdatePageView();
	}

	float savePosition;

	bool isAnimated;

	IEnumerator GotoAnimation(Vector2 target, bool instant = false)
	{
		yield return null;

		Vector2 start = Scroll.normalizedPosition;

		if (!instant)
		{
			float startTime = Time.time;
			float time = 0;

			while (time < 1)
			{
				// The move takes 0.2 seconds. The position is then set exactly to the target,
				// whatever the last lerp step reached.
				time = (Time.time - startTime) / 0.2f;

				Scroll.normalizedPosition = Vector2.Lerp(start, target, time);
				yield return null;
			}
		}

		Scroll.normalizedPosition = target;

		isAnimated = false;

		AfterGoto();
	}

}
