/*
 * Extends the base menu item setup by finding the child named Icon and giving it the style's icon
 * sprite and color.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconMenuItem : SimpleMenuItem,IMenu<IconMenuItemStyle,IconMenuItemData>
{
	Image mIcon; 
	
	public override void Init (DataNode pData,Transform pParent, Style pStyle)
	{
		base.Init (pData, pParent, pStyle);
		mIcon=transform.Find("Icon").GetComponent<Image>();
		mIcon.sprite=currentStyle.GetSprite(IconMenuItemStyle.Icon);
		mIcon.color=currentStyle.GetColor(IconMenuItemStyle.Icon_Color);
	}
	
}
