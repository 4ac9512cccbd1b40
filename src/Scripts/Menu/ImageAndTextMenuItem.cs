/*
 * Defines the style and content keys for a menu item that shows an image beside a name and an
 * optional info line, plus the component that lays them out. Init must run first: it caches the
 * child parts by fixed names, fills the texts and resets the button tints. OnOpen is a coroutine
 * that then sizes the item, insets the image and both texts by padding plus margin, sets or loads
 * the image and creates a separator. Select and Deselect switch the button tints between the
 * highlight color and white, and set the mode of the linked map object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;



/// <summary>
/// Style keys read by ImageAndTextMenuItem; each static instance pairs a style entry name with its
/// value type and a description.
/// </summary>
public class ImageAndTextMenuItemStyle:InfosEnum
{
	
	public override string GetRefClassName ()
	{
		return "ImageAndTextMenuItem";
	}
	
	public override EnumerationType GetEnumType ()
	{
		return EnumerationType.Style;
	}
	public override MenuType GetMenuType ()
	{
		return MenuType.MenuItem;
	}
	public ImageAndTextMenuItemStyle(string name,InfosType type, string desc):base(name,type,desc,null)
	{}
	
	
	public  static ImageAndTextMenuItemStyle Image=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_image",InfosType.Image,"Image à afficher, la taille dépend du la hauteur de l'item et du padding");
	public static ImageAndTextMenuItemStyle ImageInContent=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_useImageContent",InfosType.Boolean,"Si vrai on utilise l'image du content");
	
	public  static ImageAndTextMenuItemStyle Image_Color= new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_imageColor",InfosType.Color,"Couleur de l'image" );

	public static ImageAndTextMenuItemStyle Height=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_height",InfosType.Integer,"Hauteur de l'item");
	
	
	public  static ImageAndTextMenuItemStyle Item_Margin=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_margin",InfosType.Vector4,"Margin de l'item (left, top, right, bottom),utilisé pour ajouter de l'espace au dessus et en dessous");

	public  static ImageAndTextMenuItemStyle Image_Padding=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_padding_image",InfosType.Vector4,"Padding de l'image dans l'item (left, top, right, bottom)");

	public static ImageAndTextMenuItemStyle ImageFit=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_imageFit",InfosType.Boolean,"Si vrai, l'image est redimensionnée pour prendre toute la zone d'image cela zoom donc dans l'image et coupe les bords. Si faux l'image des bords vides seront apparents si la taille ne correspond à la taille de la zone d'affichage" );

	public static ImageAndTextMenuItemStyle Text_Padding=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_padding_text",InfosType.Vector4,"Padding du Text dans l'item (left, top, right, bottom)");
	public static ImageAndTextMenuItemStyle TextInfo_Padding=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_padding_textInfo",InfosType.Vector4,"Padding du Text d'info dans l'item (left, top, right, bottom)");
	public static ImageAndTextMenuItemStyle TextInfo_Key=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_infoKey",InfosType.String,"Clé servant a afficher le second text, doit correspondre à un champ texte du contenu");

	public static ImageAndTextMenuItemStyle TextStyle=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_textStyle",InfosType.String,"Réference sur le style du text");	
	public static ImageAndTextMenuItemStyle TextInfoStyle=new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_textInfoStyle",InfosType.String,"Réference sur le style du text pour l'info secondaire");	


}

/// <summary>
/// Content keys read from the item's data node; Image names the array whose first entry OnOpen
/// loads when ImageInContent is true.
/// </summary>
public class ImageAndTextMenuItemData:InfosEnum
{
	
	public override string GetRefClassName ()
	{
		return "ImageAndTextMenuItem";
	}
	
	public override EnumerationType GetEnumType ()
	{
		return EnumerationType.Data;
	}
	public override MenuType GetMenuType ()
	{
		return MenuType.MenuItem;
	}
	public ImageAndTextMenuItemData(string name,InfosType type, string desc):base(name,type,desc,null)
	{}
	
	public static ImageAndTextMenuItemData Image=new ImageAndTextMenuItemData("images",InfosType.ImageArray,"Image utilisée si ImageAndTextMenuItem_useImageContent est vrai, seule la première image est utilisée pour le moment");
	

}
public class ImageAndTextMenuItem : MonoBehaviour,IMenu<ImageAndTextMenuItemStyle,ImageAndTextMenuItemData>
{

	#region IMenu implementation

	/// <summary>
	/// mImg sits inside mImgMask, and mImgMask is the rect that the padding and ImageFit work
	/// against.
	/// </summary>
	protected Image mImg;
	protected RectTransform mImgMask;
	protected Image mBackground;
	protected Text mNameTxt, mInfoTxt;
	/// <summary>
	/// Set in Init and read by OnOpen, Select, Deselect and CreateSeparator, so Init must run
	/// before any of them.
	/// </summary>
	protected Style currentStyle;
	
	/// <summary>
	/// Created by the first CreateSeparator call and reused afterwards.
	/// </summary>
	protected GameObject separator=null;

	#region IMenu implementation
	public DataNode CurrentData {get;set;}

	public string Url { get; set; }

	public RectTransform RectTr { get; set; }

	public bool IsPopup {
		get {
			return false;
		}
	}

	public bool IsSelected { get; set; }

	/// <summary>
	/// The prefab must have children named ItemName, ItemInfo, ImageMask and ImageMask/Image,
	/// because each Find result is used without a null check.
	/// </summary>
	public void Init (DataNode pData, Transform pParent, Style pStyle)
	{
		CurrentData=pData;
		currentStyle=pStyle;
		RectTr=GetComponent<RectTransform>();
		mNameTxt=transform.Find("ItemName").GetComponent<Text>();
		mInfoTxt=transform.Find("ItemInfo").GetComponent<Text>();
		mBackground=this.transform.GetComponent<Image>();

		mImgMask=transform.Find("ImageMask").GetComponent<RectTransform>();
		mImg=transform.Find("ImageMask/Image").GetComponent<Image>();
		Url=pData.Url;
		mNameTxt.text=pData.Name;
		
		// The info line shows only when the style names a key and the content holds a non-empty
		// string under it; in every other case its object is hidden.
		if(currentStyle.InfoExistAndNotNullOrEmpty(ImageAndTextMenuItemStyle.TextInfo_Key))
		{
			string refInfo=currentStyle.GetString(ImageAndTextMenuItemStyle.TextInfo_Key);
			if(!string.IsNullOrEmpty((string)CurrentData.ContentNode[refInfo]))
			{
				mInfoTxt.text=(string)CurrentData.ContentNode[refInfo];
			}
			else
			{
				mInfoTxt.gameObject.SetActive(false);
			}
		}
		else
		{
			mInfoTxt.gameObject.SetActive(false);
		}

		//background
		mBackground.color = pStyle.GetColor(SimpleMenuItemStyle.BackgroundColor);
		Color highlightColor=pStyle.GetColor (SimpleMenuItemStyle.HighlightColor);
		// A button's tint colors multiply the target graphic's color, so white keeps the
		// background color as set; Select swaps in the highlight color later.
		ColorBlock colorBlock = GetComponent<Button>().colors;
		colorBlock.normalColor = Color.white;
		colorBlock.highlightedColor = Color.white;
		colorBlock.pressedColor = Color.white;
		colorBlock.selectedColor = Color.white;
		
		GetComponent<Button>().colors = colorBlock;
		mImg.color=currentStyle.GetColor(ImageAndTextMenuItemStyle.Image_Color);
			
		// A null style here leaves the name text as the prefab defines it; the info text below
		// follows the same rule.
		Style textStyle=Style.GetStyle(currentStyle.GetString(ImageAndTextMenuItemStyle.TextStyle));		
		
		if(textStyle!=null)
		{
			
			
			textStyle.ApplyOnText(mNameTxt, false);
		}
		
		Style textInfoStyle=Style.GetStyle(currentStyle.GetString(ImageAndTextMenuItemStyle.TextInfoStyle));		
		
		if(textInfoStyle!=null)
		{
			
			
			textInfoStyle.ApplyOnText(mInfoTxt, false);
		}
		
	}

	
	/// <summary>
	/// Waits one frame before doing the layout, then waits another frame before setting the image.
	/// </summary>
	public IEnumerator OnOpen ()
	{
		yield return null;
		Vector4 itemMargin=currentStyle.GetVec4(ImageAndTextMenuItemStyle.Item_Margin);
		
		// The margin's top (y) and bottom (w) are added to the style height; for example, Height
		// 80 with margin (0,10,0,5) gives an item 95 units tall.
		float height=currentStyle.GetInteger(ImageAndTextMenuItemStyle.Height)+itemMargin.y+itemMargin.w;
		
		RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,height);
		
		// Each rect is inset by its own padding plus the item margin; with padding (4,4,4,4) and
		// margin (0,10,0,5), offsetMin is (4,9) and offsetMax is (-4,-14), because offsetMax is
		// measured inward from the top-right corner.
		Vector4 padding=currentStyle.GetVec4(ImageAndTextMenuItemStyle.Image_Padding);
		
		
		//itemMargin : left, top, right, bottom
		// padding : left, top, right, bottom
		mImgMask.offsetMin=new Vector2(padding.x+itemMargin.x,padding.w+itemMargin.w);
		mImgMask.offsetMax=new Vector2(-padding.z-itemMargin.z,-padding.y-itemMargin.y);
		// The same inset rule applies to the name text, using Text_Padding.
		padding=currentStyle.GetVec4(ImageAndTextMenuItemStyle.Text_Padding);
		
		mNameTxt.rectTransform.offsetMin=new Vector2(padding.x+itemMargin.x,padding.w+itemMargin.w);
		mNameTxt.rectTransform.offsetMax=new Vector2(-padding.z-itemMargin.z,-padding.y-itemMargin.y);
		// The same inset rule applies to the info text, using TextInfo_Padding.
		padding=currentStyle.GetVec4(ImageAndTextMenuItemStyle.TextInfo_Padding);
		
		mInfoTxt.rectTransform.offsetMin=new Vector2(padding.x+itemMargin.x,padding.w+itemMargin.w);
		mInfoTxt.rectTransform.offsetMax=new Vector2(-padding.z-itemMargin.z,-padding.y-itemMargin.y);

		yield return null;
		// The style sprite is the default, and the content image below replaces it when that
		// option is on.
		mImg.sprite=currentStyle.GetSprite(ImageAndTextMenuItemStyle.Image);
		

		// The flag is read as a string and matched case-insensitively against "true"; because of
		// &&, the image array is counted only when the flag matches.
		if(currentStyle.GetString(ImageAndTextMenuItemStyle.ImageInContent).ToLower()=="true" && CurrentData.ContentNode[ImageAndTextMenuItemData.Image.Value].Count>0)
		{
			string imgRef=(string)CurrentData.ContentNode[ImageAndTextMenuItemData.Image.Value][0];
				
			// The reference is resolved to a file path, and yielding on the load coroutine makes
			// the fit below wait until the sprite has been replaced.
			string f=MediaManager.GetInstance().GetFile(imgRef);
			yield return StartCoroutine(TexturesUtils.SpriteFromFile_Coroutine(f,mImg,null));
		}

		// Runs after the final sprite is in place, so the fit uses the image that is actually
		// shown.
		if(currentStyle.GetString(ImageAndTextMenuItemStyle.ImageFit).ToLower()=="true")
		{
			Utils.FitRectTr(mImg,mImgMask);
		}

		
		// Created last, after the item has been resized.
		CreateSeparator();
		
	}

	/// <summary>
	/// Returns at once when the item is already selected, so repeated calls change nothing.
	/// </summary>
	public void Select (DataNode pNode)
	{
		if(IsSelected)return;
		
		IsSelected=true;
		
		Color highlightColor=new Color(203f/255,203f/255,203f/255);
		// The style's highlight color is what ends up on all four button states.
		highlightColor=currentStyle.GetColor (SimpleMenuItemStyle.HighlightColor);
		
		ColorBlock colorBlock = GetComponent<Button>().colors;
		
		colorBlock.normalColor = highlightColor;
		colorBlock.highlightedColor = highlightColor;
		colorBlock.pressedColor = highlightColor;
		colorBlock.selectedColor = highlightColor;
		
		
		GetComponent<Button>().colors = colorBlock;
		
		// The linked map object, if any, follows the selection state.
		if(CurrentData.MapObject!=null)
		{
			CurrentData.MapObject.SetMode(MapObject.Mode.Selected);
		}
		
	}

	/// <summary>
	/// Mirrors Select: it does nothing unless the item is selected, then restores white tints and
	/// puts the map object back to Default mode.
	/// </summary>
	public void Deselect (DataNode pNode)
	{
		if(!IsSelected)return;
		
		
		IsSelected=false;
		
		ColorBlock colorBlock = GetComponent<Button>().colors;
		
		colorBlock.normalColor = Color.white;
		colorBlock.highlightedColor = Color.white;
		colorBlock.pressedColor = Color.white;
		colorBlock.selectedColor = Color.white;
		
		
		GetComponent<Button>().colors = colorBlock;
		if(CurrentData.MapObject!=null)
		{
			CurrentData.MapObject.SetMode(MapObject.Mode.Default);
		}
		
	}

	/// <summary>
	/// Only waits one frame; it is virtual so derived items can add closing work.
	/// </summary>
	public virtual IEnumerator OnClose ()
	{
		yield return null;
		
	}

	#endregion
	/// <summary>
	/// The Separator prefab is loaded from Resources and instantiated only on the first call. Every
	/// call then stretches it over the item with zero offsets, sets its height to 1 and recolors it
	/// with SeparatorColor.
	/// </summary>
	protected void CreateSeparator()
	{
		if (separator == null) {
						GameObject prefab = Resources.Load<GameObject> ("Separator");
			
						GameObject g = Instantiate(prefab);
			
						g.transform.SetParent(transform);
			
						separator = g;
		}
		
		RectTransform tr=separator.GetComponent<RectTransform>();
		tr.anchoredPosition3D=Vector3.zero;
		tr.offsetMin=Vector2.zero;
		tr.offsetMax=Vector2.zero;
		tr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,1);
		
		separator.GetComponent<Image>().color = currentStyle.GetColor (SimpleMenuItemStyle.SeparatorColor);
	}
	#endregion


}
