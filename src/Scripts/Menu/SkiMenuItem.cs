/*
 * Extends the base menu item with an icon, a badge background and an open or closed marker. Init
 * runs the base setup first, then applies the style sprites and colors to the Icon and Background
 * children. When an OpenCloseModule is registered, it looks up the content's "id" in that module.
 * The marker is shown only when that lookup finds information, and it is colored green when open
 * and red otherwise.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Style keys for SkiMenuItem, which add to the base menu item's keys.
/// </summary>
public class SkiMenuItemStyle:SimpleMenuItemStyle
{
	public override string GetRefClassName ()
	{
		return "SkiMenuItem";
	}
	
	public SkiMenuItemStyle(string name,InfosType type, string desc):base(name,type,desc)
	{}
	
	public  static SkiMenuItemStyle altBackground= new SkiMenuItemStyle("SkiMenuItem_altBackground",InfosType.Image,"(70x59) Image de fond de l'icone" );
	public  static SkiMenuItemStyle altColor= new SkiMenuItemStyle("SkiMenuItem_altColor",InfosType.Color,"Couleur de l'image de fond de l'icone" );
	
	public static SkiMenuItemStyle Icon= new SkiMenuItemStyle("SkiMenuItem_icon",InfosType.Image,"(50x50) Icone à afficher" );
	public static SkiMenuItemStyle Icon_Color= new SkiMenuItemStyle("SkiMenuItem_iconColor",InfosType.Color,"Couleur appliquée à l'icone, pour conserver les couleurs, mettre du blanc" );

	public static SkiMenuItemStyle OpenCloseImage= new SkiMenuItemStyle("SkiMenuItem_openCloseImage",InfosType.Image,"(30x30) Image utilisée pour afficher l'ouverture/fermeture de piste" );


}

public class SkiMenuItemData:SimpleMenuItemData
{
	public override string GetRefClassName ()
	{
		return "SkiMenuItem";
	}
	
	public SkiMenuItemData(string name,InfosType type, string desc):base(name,type,desc)
	{}
	
	/// <summary>
	/// This is the key that the open/close module is queried with in Init.
	/// </summary>
	public static SkiMenuItemData OpenCloseId=new SkiMenuItemData("id",InfosType.String,"Identifiant de l'objet dans le flux de disponiblité");

}
public class SkiMenuItem : SimpleMenuItem,IMenu<SkiMenuItemStyle,SkiMenuItemData>
{

	
	Image mIcon; 
	Image mAltBackground;
	public override void Init (DataNode pData,Transform pParent, Style pStyle)
	{
		base.Init (pData, pParent, pStyle);
		mIcon=transform.Find("Icon").GetComponent<Image>();
		mAltBackground=transform.Find("Background").GetComponent<Image>();
		
		mAltBackground.sprite=currentStyle.GetSprite(SkiMenuItemStyle.altBackground);
		mAltBackground.color = currentStyle.GetColor(SkiMenuItemStyle.altColor);
		
		mIcon.sprite=currentStyle.GetSprite(SkiMenuItemStyle.Icon);
		mIcon.color=currentStyle.GetColor(SkiMenuItemStyle.Icon_Color);
		
		OpenCloseModule openCloseModule;
		// Without the module, the OpenClose child is left untouched.
		if(BaseApplication.GetModule<OpenCloseModule>(out openCloseModule))
		{
			Image openClose=transform.Find("OpenClose").GetComponent<Image>();
			openClose.sprite=pStyle.GetSprite(SkiMenuItemStyle.OpenCloseImage);
			
			bool isopen;
			// The lookup's return value decides whether the marker is visible; isopen only sets
			// its color.
			openClose.gameObject.SetActive(openCloseModule.GetInfoIfExists(pData.ContentNode[SkiMenuItemData.OpenCloseId.Value].Value , out isopen));
			
			if(isopen)
			{
				openClose.color=Color.green;
			}
			else
			{
				openClose.color=Color.red;
			}
		}
	}
	
}
