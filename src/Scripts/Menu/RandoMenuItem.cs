/*
 * Extends the base menu item with an info label and a colored badge background. Init runs the base
 * setup first, then chooses the label text: the content value under the style's override key,
 * otherwise under "duration", with the style suffix added. If neither gives text, it uses the
 * distance of a Track map object when useDistance is true, and otherwise hides the label. The
 * badge color comes from a style named in the content's "color" field, or else from the item's own
 * style.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Style keys for RandoMenuItem, which add to the base menu item's keys.
/// </summary>
public class RandoMenuItemStyle:SimpleMenuItemStyle
{
	public override string GetRefClassName ()
	{
		return "RandoMenuItem";
	}
	
	public RandoMenuItemStyle(string name,InfosType type, string desc):base(name,type,desc)
	{}
	
	public  static RandoMenuItemStyle altBackground= new RandoMenuItemStyle("RandoMenuItem_altBackground",InfosType.Image,"(70x59) Image de fond de la durée" );
	public  static RandoMenuItemStyle altColor= new RandoMenuItemStyle("RandoMenuItem_altColor",InfosType.Color,"Référence au style dans lequel on récupére la couleur" );
	public  static RandoMenuItemStyle overridekey= new RandoMenuItemStyle("RandoMenuItem_overrideKey",InfosType.String,"Par défaut on récupère la clé 'duration' du flux, si ce champ est spécifié on recherche cette clé dans content." );


	public static RandoMenuItemStyle suffixe=new RandoMenuItemStyle("RandoMenuItem_suffixe",InfosType.String,"Texte rajouté à la suite de la valeur de la clé, permet de rajouter le 'km' pour la distance par exemple");
	
	public static RandoMenuItemStyle useDistance=new RandoMenuItemStyle("RandoMenuItem_useDistanceAsDefault",InfosType.Boolean,"Si vrai on utilise la distance calculée pour l'affichage");

}

/// <summary>
/// Content keys for RandoMenuItem; Color holds the name of another style.
/// </summary>
public class RandoMenuItemData:SimpleMenuItemData
{
	public override string GetRefClassName ()
	{
		return "RandoMenuItem";
	}
	
	public RandoMenuItemData(string name,InfosType type, string desc):base(name,type,desc)
	{}
	public static RandoMenuItemData Color=new RandoMenuItemData("color",InfosType.String,"Référence au style dans lequel on récupére la couleur");
	
	public static RandoMenuItemData Duration=new RandoMenuItemData("duration",InfosType.String,"Duree sous forme de chaine de caractère (2h30,30min,1 jour,...), correspond au champ affiché sur le menu item, si le champ overrid-key du style est défini, on utilisera cette valeur comme clé.");

}
public class RandoMenuItem : SimpleMenuItem,IMenu<RandoMenuItemStyle,RandoMenuItemData>
{

	
	Text mInfoTxt;
	Image mAltBackground;
	
	
	public override void Init (DataNode pData,Transform pParent, Style pStyle)
	{
		base.Init (pData, pParent, pStyle);
		
		mInfoTxt=transform.Find("InfoTxt").GetComponent<Text>();
		mAltBackground=transform.Find("Background").GetComponent<Image>();
		
		// The override key takes priority; "duration" is used only when no override is set and the
		// content has a non-empty duration.
		string key=currentStyle.GetString(RandoMenuItemStyle.overridekey);
		if(string.IsNullOrEmpty(key) && pData.ContentNode[RandoMenuItemData.Duration.Value]!=null && !string.IsNullOrEmpty((string)pData.ContentNode[RandoMenuItemData.Duration.Value]))
		{
			key="duration";
		}
		
		// For example, a value " 12.5 " with suffix " km" becomes "12.5 km".
		if(pData.ContentNode[key]!=null && !string.IsNullOrEmpty(pData.ContentNode[key].Value))
		{

			
			mInfoTxt.text=pData.ContentNode[key].Value.Trim();
			
			mInfoTxt.text+=currentStyle.GetString(RandoMenuItemStyle.suffixe);
			mInfoTxt.gameObject.SetActive(true);
		}
		else if(pData.MapObject !=null && pData.MapObject is Track && currentStyle.GetString(RandoMenuItemStyle.useDistance).Trim().ToLower()=="true")
		{
			
			// The "0 km" format rounds to a whole number and keeps " km" as literal text, so 12.6
			// is shown as "13 km".
			mInfoTxt.text=(pData.MapObject as Track).Distance.ToString("0 km");
			mInfoTxt.gameObject.SetActive(true);
		}
		else
		{
			mInfoTxt.gameObject.SetActive(false);
		}
		
		mAltBackground.sprite=pStyle.GetSprite(RandoMenuItemStyle.altBackground);
		// The content's color value names a style, and that style's altColor is taken rather than
		// the item's own.
		if(pData.ContentNode["color"]!=null)
		{
			mAltBackground.color = Style.GetStyle(pData.ContentNode[RandoMenuItemData.Color.Value].Value).GetColor (RandoMenuItemStyle.altColor);
		}
		else
		{
			mAltBackground.color = currentStyle.GetColor (RandoMenuItemStyle.altColor);
		}
		
		
	}
	
	
}
