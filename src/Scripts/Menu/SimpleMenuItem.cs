/*
 * Defines the base menu item component and its style and content key sets, which the other item
 * types derive from. Init caches the name text, an optional arrow image and the background,
 * applies the style colors, resets the button tints to white and creates a separator. Derived
 * items call base.Init first, because it sets currentStyle, which they and CreateSeparator read.
 * Select and Deselect are guarded by IsSelected; they switch the tints between the highlight color
 * and white and set the mode of the linked map object. OnOpen and OnClose only wait one frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;




/// <summary>
/// Style keys shared by every menu item type; the derived style classes inherit them and add their
/// own.
/// </summary>
public class SimpleMenuItemStyle:InfosEnum
{

	public override EnumerationType GetEnumType ()
	{
		return EnumerationType.Style;
	}
	public override string GetRefClassName ()
	{
		return "SimpleMenuItem";
		
	}

	public override MenuType GetMenuType ()
	{
		return MenuType.MenuItem;
	}
	public SimpleMenuItemStyle(string name,InfosType type, string desc):base(name,type,desc,null)
	{}
	public static SimpleMenuItemStyle BackgroundColor=new SimpleMenuItemStyle("SimpleMenuItem_background_color",InfosType.Color,"Couleur de fond" );
	public static SimpleMenuItemStyle HighlightColor=new SimpleMenuItemStyle("SimpleMenuItem_highlight_color",InfosType.Color,"Couleur de sélection" );
	public static SimpleMenuItemStyle TextColor=new SimpleMenuItemStyle("SimpleMenuItem_text_color",InfosType.Color,"Couleur du texte" );
	
	public static SimpleMenuItemStyle Arrow=new SimpleMenuItemStyle("SimpleMenuItem_menuItemArrow",InfosType.Image,"(11x20) Flèche à droite du menu" );
	public static SimpleMenuItemStyle ArrowColor=new SimpleMenuItemStyle("SimpleMenuItem_menuItemArrow_color",InfosType.Color,"Couleur de la flèche du menu" );
	
	public static SimpleMenuItemStyle SeparatorColor=new SimpleMenuItemStyle("SimpleMenuItem_separator_color",InfosType.Color,"Couleur de séparation" );

}

/// <summary>
/// Content key set with no keys of its own; derived data classes add theirs.
/// </summary>
public class SimpleMenuItemData:InfosEnum
{
	public override EnumerationType GetEnumType ()
	{
		return EnumerationType.Data;
	}
	public override string GetRefClassName ()
	{
		return "SimpleMenuItem";
		
	}
	public override MenuType GetMenuType ()
	{
		return MenuType.MenuItem;
	}
	public SimpleMenuItemData(string name,InfosType type, string desc):base(name,type,desc,null)
	{}
}
public class SimpleMenuItem :MonoBehaviour,IMenu<SimpleMenuItemStyle,SimpleMenuItemData>
{
	protected Image mBackground;
	protected Text mNameTxt;
	protected Image mArrow;
	
	/// <summary>
	/// Created once by CreateSeparator and reused when it runs again.
	/// </summary>
	protected GameObject separator=null;

	/// <summary>
	/// Set in Init; CreateSeparator, Select and the derived Init methods all read it.
	/// </summary>
	protected Style currentStyle;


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
	/// The prefab needs an ItemName child with a Text and a Button on the same object, since both
	/// are used without null checks.
	/// </summary>
	public virtual void Init (DataNode pData,Transform pParent, Style pStyle)
	{
		CurrentData=pData;
		currentStyle=pStyle;
		RectTr=GetComponent<RectTransform>();
		mNameTxt=transform.Find("ItemName").GetComponent<Text>();
		// The arrow is optional: it is cached and styled only when a child named Image exists.
		if(transform.Find("Image")!=null)
		{
			mArrow=transform.Find("Image").GetComponent<Image>();
		}
		mBackground=this.transform.GetComponent<Image>();
		Url=pData.Url;
		mNameTxt.text=pData.Name;
		//background
		mBackground.color = pStyle.GetColor(SimpleMenuItemStyle.BackgroundColor);
		Color highlightColor=pStyle.GetColor (SimpleMenuItemStyle.HighlightColor);
		// A button's tints multiply the background's color, so white shows the style background as
		// set until Select applies the highlight.
		ColorBlock colorBlock = GetComponent<Button>().colors;
		colorBlock.normalColor = Color.white;
		colorBlock.highlightedColor = Color.white;
		colorBlock.pressedColor = Color.white;
		colorBlock.selectedColor = Color.white;
		
		GetComponent<Button>().colors = colorBlock;
		mNameTxt.color=pStyle.GetColor(SimpleMenuItemStyle.TextColor);
		
		if(mArrow!=null)
		{
			mArrow.sprite=pStyle.GetSprite(SimpleMenuItemStyle.Arrow);
			mArrow.color=pStyle.GetColor(SimpleMenuItemStyle.ArrowColor);
		}
		
		// Runs last, after currentStyle is set, because the separator color is read from it.
		CreateSeparator();
	}
	
	/// <summary>
	/// Only the first call loads and instantiates the prefab and zeroes its position; later calls
	/// only recolor the separator.
	/// </summary>
	protected void CreateSeparator()
	{
		if (separator == null) {
						GameObject prefab = Resources.Load<GameObject> ("Separator");
			
						GameObject g = Instantiate(prefab);
			
						g.transform.SetParent(transform);
			
						separator = g;
			
						separator.GetComponent<RectTransform>().anchoredPosition3D=Vector3.zero;
				}
		
		separator.GetComponent<Image>().color = currentStyle.GetColor(SimpleMenuItemStyle.SeparatorColor) ;
	}

	/// <summary>
	/// Does nothing when the item is already selected. Otherwise it tints every button state with
	/// the style highlight color and puts the linked map object, if any, into Selected mode.
	/// </summary>
	public virtual void Select (DataNode pNode)
	{
		if(IsSelected)return;
		
		IsSelected=true;
		Color highlightColor=new Color(203f/255,203f/255,203f/255);
		highlightColor=currentStyle.GetColor (SimpleMenuItemStyle.HighlightColor);
		
		ColorBlock colorBlock = GetComponent<Button>().colors;
		
		colorBlock.normalColor = highlightColor;
		colorBlock.highlightedColor = highlightColor;
		colorBlock.pressedColor = highlightColor;
		colorBlock.selectedColor = highlightColor;
		
		
		GetComponent<Button>().colors = colorBlock;
		if(CurrentData.MapObject!=null)
		{
			CurrentData.MapObject.SetMode(MapObject.Mode.Selected);
		}
		
	}

	/// <summary>
	/// Does nothing unless the item is selected. Otherwise it restores white tints and sets the
	/// linked map object back to Default.
	/// </summary>
	public virtual void Deselect (DataNode pNode)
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
	/// Only waits one frame; derived items such as the image-and-text item do their layout in their
	/// own version.
	/// </summary>
	public virtual System.Collections.IEnumerator OnOpen ()
	{
		yield return null;
	}

	public virtual System.Collections.IEnumerator OnClose ()
	{
		yield return null;
	}

	#endregion

}
