/*
 * Declares the style and data keys for FirstMenuItem and the item itself: a button whose child
 * Image holds a background colour or sprite, with the node's name under that Image. Init stores
 * the node and the style, applies the background and text colours, and resets the button tints to
 * white. OnOpen sizes the image and the item row from the style's background size and margin.
 * Select and Deselect switch the tints between the highlight colour and white, and set the node's
 * map object mode to 1 or 0. IsSelected guards both, so repeated calls do nothing, and Init must
 * run first because the others read the stored style.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstMenuItemStyle : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "FirstMenuItem";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.MenuItem;
	}

	public FirstMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
	{
	}

	/// <summary>
	/// Style keys looked up by name in a Style; the Vector4 margin is read in the order left, top,
	/// right, bottom.
	/// </summary>
	public static FirstMenuItemStyle BackgroundColor = new FirstMenuItemStyle("FirstMenu_background_color", InfosType.Color, "Couleur de fond");
	public static FirstMenuItemStyle BackgroundImage = new FirstMenuItemStyle("FirstMenu_background_image", InfosType.Image, "Image en fond (taille à préciser dans background_size");
	public static FirstMenuItemStyle BackgroundSize = new FirstMenuItemStyle("FirstMenu_background_size", InfosType.Vector2, "Taille de l'image de fond contenant le texte");
	public static FirstMenuItemStyle HighlightColor = new FirstMenuItemStyle("FirstMenu_highlight_color", InfosType.Color, "Couleur de séléction");
	public static FirstMenuItemStyle TextColor = new FirstMenuItemStyle("FirstMenu_text_color", InfosType.Color, "Couleur du texte");
	public static FirstMenuItemStyle Margin = new FirstMenuItemStyle("FirstMenu_Margin", InfosType.Vector4, "Margin (left,top,right,bottom)");
}

/// <summary>
/// Declares no keys of its own; it only tags the data type as belonging to FirstMenuItem.
/// </summary>
public class FirstMenuItemData : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Data;
	}

	public override string GetRefClassName()
	{
		return "FirstMenuItem";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.MenuItem;
	}

	public FirstMenuItemData(string name, InfosType type, string desc) : base(name, type, desc)
	{
	}
}

public class FirstMenuItem : MonoBehaviour, IMenu<FirstMenuItemStyle, FirstMenuItemData>
{

	protected Image mImage;
	protected Text mNameTxt;
	protected GameObject separator;
	/// <summary>
	/// Stored by Init and read later by Select and OnOpen.
	/// </summary>
	protected Style currentStyle;

	public DataNode CurrentData { get; set; }
	public string Url { get; set; }

	#region traces
	public RectTransform RectTr { get; set; }
	#endregion

	public bool IsPopup { get { return false; } }

	public bool IsSelected { get; set; }

	public virtual void Init(DataNode pData, Transform pParent, Style pStyle)
	{
		CurrentData = pData;
		currentStyle = pStyle;
		RectTr = GetComponent<RectTransform>();
		// The name text sits under the Image child.
		mNameTxt = transform.Find("Image/ItemName").GetComponent<Text>();
		if (transform.Find("Image") != null)
		{
			mImage = transform.Find("Image").GetComponent<Image>();
		}
		Url = pData.Url;
		mNameTxt.text = pData.Name;
		mImage.color = pStyle.GetColor(FirstMenuItemStyle.BackgroundColor);
		mImage.sprite = pStyle.GetSprite(FirstMenuItemStyle.BackgroundImage);
		Color lOld = pStyle.GetColor(FirstMenuItemStyle.HighlightColor);
		var lColors = GetComponent<Button>().colors;
		// All four tints start white; Select replaces them with the highlight colour.
		lColors.normalColor = Color.white;
		lColors.highlightedColor = Color.white;
		lColors.pressedColor = Color.white;
		lColors.selectedColor = Color.white;
		GetComponent<Button>().colors = lColors;
		mNameTxt.color = pStyle.GetColor(FirstMenuItemStyle.TextColor);
	}

	public virtual void Select(DataNode pNode)
	{
		if (IsSelected)
		{
			return;
		}

		IsSelected = true;
		Color lNewColor = new Color(0.796078f, 0.796078f, 0.796078f);
		// The highlight colour is read with the SimpleMenuItemStyle key.
		lNewColor = currentStyle.GetColor(SimpleMenuItemStyle.HighlightColor);
		var lColors = GetComponent<Button>().colors;
		lColors.normalColor = lNewColor;
		lColors.highlightedColor = lNewColor;
		lColors.pressedColor = lNewColor;
		lColors.selectedColor = lNewColor;
		GetComponent<Button>().colors = lColors;

		if (CurrentData.MapObject != null)
		{
			// Mode 1 marks the node's map object while selected; Deselect sets it back to 0.
			CurrentData.MapObject.SetMode(1);
		}
	}

	public virtual void Deselect(DataNode pNode)
	{
		if (!IsSelected)
		{
			return;
		}

		IsSelected = false;
		var lColors = GetComponent<Button>().colors;
		lColors.normalColor = Color.white;
		lColors.highlightedColor = Color.white;
		lColors.pressedColor = Color.white;
		lColors.selectedColor = Color.white;
		GetComponent<Button>().colors = lColors;

		if (CurrentData.MapObject != null)
		{
			CurrentData.MapObject.SetMode(0);
		}
	}

	public virtual IEnumerator OnOpen()
	{
		// With a size of (300, 80) and a margin of (10, 8, 10, 12), the image becomes 300×80 and
		// the row 80 + 8 + 12 = 100 tall. The image's y offset becomes 12/2 − 8/2 = 2.
		Vector4 lMargin = currentStyle.GetVec4(FirstMenuItemStyle.Margin);
		Vector2 lBackgroundSize = currentStyle.GetVec4(FirstMenuItemStyle.BackgroundSize);
		mImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lBackgroundSize.x);
		mImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lBackgroundSize.y);
		RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lBackgroundSize.y + lMargin.y + lMargin.w);
		Vector3 newPos = mImage.rectTransform.anchoredPosition3D;
		newPos.y = lMargin.w / 2 - lMargin.y / 2;
		mImage.rectTransform.anchoredPosition3D = newPos;
		yield return null;
	}

	/// <summary>
	/// The item holds nothing to release when it closes.
	/// </summary>
	public virtual IEnumerator OnClose()
	{
		yield return null;
	}
}
