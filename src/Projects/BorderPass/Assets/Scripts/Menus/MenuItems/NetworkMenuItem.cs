/*
 * Shows a transit network in a menu: a name, an image inside a mask, and a row of colour swatches,
 * one per child line that has a colour. Init fills the text, colours and swatches once for each
 * DataNode. The OnOpen coroutine then applies the style's height, margins and paddings, optionally
 * fits the image, and sets the sprite. The sprite comes from the style, or is replaced by the
 * first content image when the style asks for it. OnOpen uses fields set by Init, so Init must run
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NetworkMenuItemStyle : InfosEnum
{
    public static NetworkMenuItemStyle Image = new NetworkMenuItemStyle("NetworkMenuItem_image", InfosType.Image, "Référence de l'image");
    /// <summary>
    /// Stored as a Boolean key, but OnOpen reads it as a string and compares it to "true", ignoring
    /// case; ImageFit is read the same way.
    /// </summary>
    public static NetworkMenuItemStyle ImageInContent = new NetworkMenuItemStyle("NetworkMenuItem_useImageContent", InfosType.Boolean, "Si vrai on utilise l'image du content");
    public static NetworkMenuItemStyle Image_Color = new NetworkMenuItemStyle("NetworkMenuItem_imageColor", InfosType.Color, "Couleur de l'image");

    public static NetworkMenuItemStyle Height = new NetworkMenuItemStyle("NetworkMenuItem_height", InfosType.Integer,"Hauteur de l'item");
    /// <summary>
    /// The Vector4 components map to x = left, y = top, z = right and w = bottom, as OnOpen uses
    /// them.
    /// </summary>
    public static NetworkMenuItemStyle Item_Margin = new NetworkMenuItemStyle("NetworkMenuItem_margin", InfosType.Vector4, "Margin de l'item (left, top, right, bottom),utilisé pour ajouter de l'espace au dessus et en dessous");

    public static NetworkMenuItemStyle Image_Padding = new NetworkMenuItemStyle("NetworkMenuItem_padding_image", InfosType.Vector4, "Padding de l'image dans l'item (left, top, right, bottom)");
    public static NetworkMenuItemStyle ImageFit = new NetworkMenuItemStyle("NetworkMenuItem_imageFit", InfosType.Boolean, "Si vrai, l'image est redimensionnée pour prendre toute la zone d'image cela zoom donc dans l'image et coupe les bords. Si faux l'image conserve son ratio,, des bords vides seront alors apparent");

    public static NetworkMenuItemStyle Text_Padding = new NetworkMenuItemStyle("NetworkMenuItem_padding_text", InfosType.Vector4, "Padding du Text dans l'item (left, top, right, bottom)");
    public static NetworkMenuItemStyle TextStyle = new NetworkMenuItemStyle("NetworkMenuItem_textStyle", InfosType.String, "Réference sur le style du text");

    public override string GetRefClassName()
    {
        return "NetworkMenuItem";
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public NetworkMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc, null)
    {
    }
}

public class NetworkMenuItemData : InfosEnum
{
    /// <summary>
    /// OnOpen uses this key's Value as the field of ContentNode that holds the list of image files.
    /// </summary>
    public static NetworkMenuItemData Image = new NetworkMenuItemData("images", InfosType.ImageArray, "Image utilisée si NetworkMenuItem_useImageContent est vrai");

    public override string GetRefClassName()
    {
        return "NetworkMenuItem";
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public NetworkMenuItemData(string name, InfosType type, string desc) : base(name, type, desc, null)
    {
    }
}

public class NetworkMenuItem : MonoBehaviour, IMenu<NetworkMenuItemStyle, NetworkMenuItemData>
{
    public DataNode CurrentData { get; set; }
    public string Url { get; set; }
    public RectTransform RectTr { get; set; }
    public bool IsPopup { get { return false; } }
    public bool IsSelected { get; set; }

    private Image mImg;
    private RectTransform mImgMask;
    private Image mBackground;
    private Text mNameTxt;
    private Style currentStyle;

    public void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        // Calling Init again with the same node does nothing, so nothing is rebuilt, even when a
        // different style is passed.
        if (CurrentData == pData)
            return;
        CurrentData = pData;
        currentStyle = pStyle;

        RectTr = GetComponent<RectTransform>();
        mNameTxt = transform.Find("ItemName").GetComponent<Text>();
        mBackground = transform.GetComponent<Image>();
        mImgMask = transform.Find("ImageMask").GetComponent<RectTransform>();
        mImg = transform.Find("ImageMask/Image").GetComponent<Image>();

        Url = pData.Url;
        mNameTxt.text = pData.Name;
        // The background colour is read from SimpleMenuItemStyle keys, not from
        // NetworkMenuItemStyle.
        mBackground.color = pStyle.GetColor(SimpleMenuItemStyle.BackgroundColor);
        Color lHighlightColor = pStyle.GetColor(SimpleMenuItemStyle.HighlightColor);
        ColorBlock cb = GetComponent<Button>().colors;
        // Every button state tint is set to white, so pressing or highlighting the button leaves
        // the item's colours unchanged.
        cb.normalColor = Color.white;
        cb.highlightedColor = Color.white;
        cb.pressedColor = Color.white;
        cb.selectedColor = Color.white;

        GetComponent<Button>().colors = cb;

        mImg.color = currentStyle.GetColor(NetworkMenuItemStyle.Image_Color);

        // The text style is looked up by the name stored in this item's style; if no style of that
        // name is found, the text keeps its look.
        Style lTextStyle = Style.GetStyle(currentStyle.GetString(NetworkMenuItemStyle.TextStyle));
        if (lTextStyle != null)
        {
            lTextStyle.ApplyOnText(mNameTxt);
        }
        // Old swatches are destroyed before new ones are made. A swatch is added only for a
        // non-null child that has a "color" field, and it is named after that child.
        Transform tr = transform.Find("LinesColor");
        List<GameObject> lLst = new List<GameObject>();
        for (int i = 0; i < tr.childCount; i++)
        {
            lLst.Add(tr.GetChild(i).gameObject);
        }
        for (int i = 0; i < lLst.Count; i++)
        {
            Destroy(lLst[i]);
        }
        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            DataNode lNode = CurrentData.Children[i];
            if (lNode != null && lNode.ContentNode["color"] != null)
            {
                Color lColor = Utils.Str2Color(lNode.ContentNode["color"]);
                GameObject go = new GameObject(lNode.Name);
                Image img = go.AddComponent<Image>();
                img.color = lColor;
                go.transform.SetParent(tr);
            }
        }
    }

    public IEnumerator OnOpen()
    {
        // Waits one frame before applying the layout.
        yield return null;
        Vector4 lMargin = currentStyle.GetVec4(NetworkMenuItemStyle.Item_Margin);
        // Height is the style height plus the top and bottom margins. Example: 80 with margin (10,
        // 5, 10, 5) gives 90.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentStyle.GetInteger(NetworkMenuItemStyle.Height) + lMargin.y + lMargin.w);

        Vector4 lPadding = currentStyle.GetVec4(NetworkMenuItemStyle.Image_Padding);
        // offsetMin is (left, bottom) and offsetMax is the negated (right, top), each being
        // padding plus margin. Example: padding 4 on all sides with the margin above gives (14, 9)
        // and (-14, -9).
        mImgMask.offsetMin = new Vector2(lPadding.x + lMargin.x, lPadding.w + lMargin.w);
        mImgMask.offsetMax = new Vector2(-lPadding.z - lMargin.z, -lPadding.y - lMargin.y);

        lPadding = currentStyle.GetVec4(NetworkMenuItemStyle.Text_Padding);
        mNameTxt.rectTransform.offsetMin = new Vector2(lPadding.x + lMargin.x, lPadding.w + lMargin.w);
        mNameTxt.rectTransform.offsetMax = new Vector2(-lPadding.z - lMargin.z, -lPadding.y - lMargin.y);

        //redimensionne l'image pour qu'elle prenne toute la place ou s'adpate pour entrer dans la zone image
        if (currentStyle.GetString(NetworkMenuItemStyle.ImageFit).ToLower() == "true")
        {
            Utils.FitRectTr(mImg, mImgMask);
        }

        // Waits another frame before assigning the sprite.
        yield return null;

        // The style sprite is set first. When content images are enabled and the list is not
        // empty, the first file is loaded into the image, and OnOpen waits for that load.
        mImg.sprite = currentStyle.GetSprite(NetworkMenuItemStyle.Image);
        if (currentStyle.GetString(NetworkMenuItemStyle.ImageInContent).ToLower() == "true" && CurrentData.ContentNode[NetworkMenuItemData.Image.Value].Count > 0)
        {
            string file = CurrentData.ContentNode[NetworkMenuItemData.Image.Value][0];
            yield return StartCoroutine(TexturesUtils.SpriteFromFile_Coroutine(
                MediaManager.GetInstance().GetFile(file),
                mImg
                ));
        }
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }

    public virtual System.Collections.IEnumerator OnClose()
    {
        yield return null;
    }
}
