/*
 * Adds a right-hand label to a simple menu item. CityMenuItem runs the base init, then reads the
 * node's content under the key named by the style's override key, or "city" when that key is
 * empty. It trims the value into the ItemComplement text and hides that text when the node has no
 * such value. The two key classes report the CityMenuItem class name while inheriting the simple
 * item's keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CityMenuItemStyle : SimpleMenuItemStyle
{
	public override string GetRefClassName()
	{
		return "CityMenuItem";
	}

	public CityMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
	{
	}

	public static CityMenuItemStyle OverrideKey = new CityMenuItemStyle("CityMenuItem_overrideKey", InfosType.String, "Couleur de séparation");
}

public class CityMenuItemData : SimpleMenuItemData
{
	public override string GetRefClassName()
	{
		return "CityMenuItem";
	}

	public CityMenuItemData(string name, InfosType type, string desc) : base(name, type, desc)
	{
	}

	public static CityMenuItemData City = new CityMenuItemData("city", InfosType.String, "Commune affichée à droite du menu item, si le champ \"override-key\" du style est défini, c'est cette clé qui sera utilisé à la place. ");
}

public class CityMenuItem : SimpleMenuItem, IMenu<CityMenuItemStyle, CityMenuItemData>
{
	Text mComplementTxt;

	public override void Init(DataNode pData, Transform pParent, Style pStyle)
	{
		base.Init(pData, pParent, pStyle);

		mComplementTxt = transform.Find("ItemComplement").GetComponent<Text>();
		// An empty or missing override falls back to the same "city" key that CityMenuItemData
		// declares.
		string lKey = currentStyle.GetString(CityMenuItemStyle.OverrideKey);
		if(String.IsNullOrEmpty(lKey))
		{
			lKey = "city";
		}
		if (pData.ContentNode[lKey] != null)
		{ 
			mComplementTxt.text = pData.ContentNode[lKey].Value.Trim();
			mComplementTxt.gameObject.SetActive(true);
		}
		else
		{
			// A node without the key hides the label rather than showing it empty.
			mComplementTxt.gameObject.SetActive(false);
		}
	}

}
