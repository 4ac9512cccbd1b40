/*
 * Extends ScrollRect to snap horizontally to evenly spaced pages after a left-button drag.
 * OnEndDrag picks a target page, leaning toward the drag direction, and LateUpdate eases the
 * position there. Dragging outside the rect ends the drag early.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollWithSwipe : UnityEngine.UI.ScrollRect
{
	private int mPagesCount;

	float stepSize;
	bool mDragging;
	bool mGoToPage;

	float startXToGo;
	float startXWhenStartDrag;
	float mXToGo;
	float mStartTime;

	public int PagesCount
	{
		get
		{
			return mPagesCount;
		}
		set
		{
			mPagesCount = value;
			// The normalized distance between pages: 5 pages give 0.25.
			stepSize = 1f / (PagesCount - 1);
		}
	}
 
	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		mDragging = true;
		startXWhenStartDrag = this.normalizedPosition.x;
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, eventData.position))
			base.OnDrag(eventData);
		else
			OnEndDrag(eventData);
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		mDragging = false;
		mGoToPage = true;
		startXToGo = this.normalizedPosition.x;

		// Example with 5 pages at x 0.3: the page value is 1.2 and fract is 0.2. Dragging right
		// needs fract above 0.25 to round up, so this lands on page 1 at 0.25. Dragging left
		// rounds down unless fract is at least 0.75.
		float currentScrollPage = this.normalizedPosition.x * (PagesCount - 1);
		float fract = currentScrollPage - Mathf.FloorToInt(currentScrollPage);
		if (this.normalizedPosition.x - startXWhenStartDrag > 0)
		{
			if (fract > 0.25f)
				currentScrollPage = Mathf.CeilToInt(currentScrollPage);
			else
				currentScrollPage = Mathf.FloorToInt(currentScrollPage);
		}
		else
		{
			if (fract < 0.75f)
				currentScrollPage = Mathf.FloorToInt(currentScrollPage);
			else
				currentScrollPage = Mathf.CeilToInt(currentScrollPage);
		}

		mXToGo = currentScrollPage * stepSize;

		// The snap clock only restarts when the target lies within the scroll range.
		if(mXToGo <= 1)
			mStartTime = Time.time;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Eases to the target over 0.2 seconds and holds it until 0.4 seconds have passed, unless
		// a new drag starts.
		if (!mDragging && mGoToPage && (Time.time - mStartTime) <= 0.4f)
		{
			float lNewNormalizedPosition = Mathf.Lerp(startXToGo, mXToGo, Mathf.Clamp01((Time.time - mStartTime) / 0.2f));
			SetNormalizedPosition(lNewNormalizedPosition, 0);
		}
	}
}
