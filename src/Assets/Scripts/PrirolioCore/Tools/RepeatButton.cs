/*
 * Raises Clicked every frame while the pointer is held down on the object. It raises EndClick when
 * the pointer is released or leaves, which also stops the repeats.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class RepeatButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	private bool mClicked;

	public event EventHandler<EventArgs> Clicked;
	public event EventHandler<EventArgs> EndClick;

	public void Update()
	{
		if(mClicked && Clicked != null)
		{
			// The sender is this component and the event arguments are null.
			Clicked(this, null);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		mClicked = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		mClicked = false;
		if (EndClick != null)
			EndClick(this, null);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		mClicked = false;
		if (EndClick != null)
			EndClick(this, null);
	}
}
