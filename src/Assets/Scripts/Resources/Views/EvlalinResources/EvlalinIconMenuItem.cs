/*
 * Defines the style keys for an icon menu tile and the tile component that uses them. A parent
 * menu calls Init with a data node and a style. Init sizes the label from the padding, applies a
 * named text style, and reads the colours and the icon sprite from the node's item style. The tile
 * starts at zero scale, and OnOpen grows it to full size over 0.15 s. Select and Deselect tint the
 * button's normal colour, and OnClose shrinks the tile over 0.1 s and then destroys its icon
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// GetRefClassName ties these style keys to the EvlalinIconMenuItem template. Each entry pairs a
/// key string with its value type and a description.
/// </summary>
public class EvlalinIconMenuItemStyle : InfosEnum
{
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "EvlalinIconMenuItem";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.MenuItem;
    }

    public EvlalinIconMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    public static EvlalinIconMenuItemStyle TextColor = new EvlalinIconMenuItemStyle("EvlalinIconMenuItem_textColor", InfosType.Color, "Couleur du texte");
    public static EvlalinIconMenuItemStyle TextPadding = new EvlalinIconMenuItemStyle("EvlalinIconMenuItem_textPadding", InfosType.Vector4, "Padding du texte");
    public static EvlalinIconMenuItemStyle TextStyle = new EvlalinIconMenuItemStyle("EvlalinIconMenuItem_textStyle", InfosType.String, "Référence sur le style du texte");
    public static EvlalinIconMenuItemStyle Icon = new EvlalinIconMenuItemStyle("EvlalinIconMenuItem_icon", InfosType.Image, "(358x358) Icône affichée");
    public static EvlalinIconMenuItemStyle IconColor = new EvlalinIconMenuItemStyle("EvlalinIconMenuItem_iconColor", InfosType.Color, "Couleur icône");
    public static EvlalinIconMenuItemStyle BackgroundColor = new EvlalinIconMenuItemStyle("EvlalinIconMenuItem_bgcolor", InfosType.Color, "Couleur de fond de la case");

}
/// <summary>
/// Data counterpart of the style keys, classed as Data for the same template; it declares no
/// entries of its own.
/// </summary>
public class EvlalinIconMenuItemData : InfosEnum
{

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "EvlalinIconMenuItem";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.MenuItem;
    }

    public EvlalinIconMenuItemData(string name, InfosType type, string desc) : base(name, type, desc)
    {

    }

}


public class EvlalinIconMenuItem : MonoBehaviour, IMenu<EvlalinIconMenuItemStyle, EvlalinSimpleMenuData>
{
    #region IMenu implementation

    private Text mNameTxt;
    private Image mIcon;

    private Style currentStyle;


    //Ref sur le descriptor de l'élément
    public DataNode CurrentData { get; set; }
    //Ref sur la gameobject
    public UnityEngine.RectTransform RectTr { get; set; }
    public bool IsSelected { get; set; }

    public bool IsPopup
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// Padding and the named text style come from pStyle, while the text colour, icon and
    /// background come from pData.Behaviour.MenuItemStyle, so both styles must be set. Children
    /// named ItemName and Icon must exist under this object.
    /// </summary>
    public void Init(DataNode pData, Transform pParent,Style pStyle)
    {
        
        CurrentData = pData;
        currentStyle = pStyle;

        RectTr = GetComponent<RectTransform>();
        RectTr.localScale = Vector3.zero;
		mNameTxt = transform.Find ("ItemName").GetComponent<Text>();
        mIcon = transform.Find("Icon").GetComponent<Image>();

        // The Vector4 is read as (left, top, right, bottom): offsetMin takes x and w, and
        // offsetMax takes the negated z and y. For example, (10, 4, 20, 6) gives offsetMin (10, 6)
        // and offsetMax (-20, -4).
        Vector4 padding = pStyle.GetVec4(EvlalinIconMenuItemStyle.TextPadding);
        mNameTxt.rectTransform.offsetMin = new Vector2(padding.x, padding.w);
        mNameTxt.rectTransform.offsetMax = new Vector2(-padding.z, -padding.y);
		mNameTxt.text = pData.Name;

        Style lTxtStyle = Style.GetStyle(currentStyle.GetString(EvlalinIconMenuItemStyle.TextStyle));
        if(lTxtStyle != null)
        {
            lTxtStyle.ApplyOnText(mNameTxt, false);
        }     

        mNameTxt.color = pData.Behaviour.MenuItemStyle.GetColor(EvlalinIconMenuItemStyle.TextColor);
		mIcon.sprite = pData.Behaviour.MenuItemStyle.GetSprite (EvlalinIconMenuItemStyle.Icon);
		mIcon.color = pData.Behaviour.MenuItemStyle.GetColor (EvlalinIconMenuItemStyle.IconColor);

		GetComponent<Image> ().color = pData.Behaviour.MenuItemStyle.GetColor (EvlalinIconMenuItemStyle.BackgroundColor);
        // Kept at zero so the tile stays hidden until OnOpen scales it up.
        RectTr.localScale = Vector3.zero;
    }

    public void Select()
	{
        // A grey of 203/255, about 0.8, marks the selected tile; Deselect restores white.
        Color lRegularColor = new Color(203F / 255F, 203F / 255F, 203F / 255F);
        ColorBlock lColorBlock = GetComponent<Button>().colors;
        lColorBlock.normalColor = lRegularColor;
        GetComponent<Button>().colors = lColorBlock;
    }

	public void Deselect()
	{
        ColorBlock lColorBlock = GetComponent<Button>().colors;
        lColorBlock.normalColor = Color.white;
        GetComponent<Button>().colors = lColorBlock;
    }

    #endregion

    public IEnumerator OnOpen()
    {
        RectTr.localScale = Vector3.zero;
        float lStartTime = Time.time;
        float lTime = 0;
        float duration = 0.15F;
        // lTime is tested before it is updated, so the last pass may apply a value above 1. At 60
        // fps the loop runs about ten frames, and the scale is then snapped to exactly one.
        while (lTime <= 1)
        {
            lTime = (Time.time - lStartTime) / duration;
            RectTr.localScale = Mathfx.Hermite(Vector3.zero, Vector3.one, lTime);
            yield return null;
        }
        RectTr.localScale = Vector3.one;

    }

    public IEnumerator OnClose()
    {

        float lStartTime = Time.time;
        float lTime = 0;
        float duration = 0.1F;
        while (lTime <= 1)
        {
            lTime = (Time.time - lStartTime) / duration;
            RectTr.localScale = Mathfx.Hermite(Vector3.one, Vector3.zero, lTime);
            yield return null;
        }
        RectTr.localScale = Vector3.zero;
        // This destroys the sprite assigned in Init, so the tile needs a new sprite from Init
        // before it is opened again.
        Destroy(mIcon.sprite);
    }

    public void Select(DataNode pNode)
	{		
	}

	public void Deselect(DataNode pNode)
	{
	}


}
