/*
 * A popup preview card for one DataNode, implementing IMenu. Init reads the style and the node's
 * content fields to set colours, title, postal code and town, description, image source and a
 * day/month or duration/distance badge. The card's own image loads lazily: Update starts the file
 * load only once the card is horizontally on screen. OnOpen and OnClose animate the scale between
 * zero and one, and OnClose also frees the loaded texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EvlalinPreviewMenuItem : MonoBehaviour, IMenu<EvlalinPreviewMenuItemStyle, EvlalinPreviewMenuItemData>
{
    public DataNode CurrentData { get; set; }
    public string Url { get; set; }
    public RectTransform RectTr { get; set; }
    public bool IsPopup
    {
        // Always reports itself as a popup.
        get { return true; }
    }
    public bool IsSelected { get; set; }

    Text mTitleTxt;
    Text mCityTxt;
    Text mDescTxt;
    RawImage mImage;

    /// <summary>
    /// Media identifier taken from the first image, or else from the first media's URL entry.
    /// Update resolves it to a file path through MediaManager.
    /// </summary>
    string textureID;
    Style mCurrentStyle;

    public void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        CurrentData = pData;
        mCurrentStyle = pStyle;
        RectTr = GetComponent<RectTransform>();
        mTitleTxt = transform.Find("Title").GetComponent<Text>();
        mTitleTxt.color = mCurrentStyle.GetColor(EvlalinPreviewMenuItemStyle.TitleColor);
        // Starts invisible so that OnOpen can grow the card from nothing.
        RectTr.localScale = Vector3.zero;
        mImage = transform.Find("ImageMask/Image").GetComponent<RawImage>();
        mCityTxt = transform.Find("City").GetComponent<Text>();
        mCityTxt.color = mCurrentStyle.GetColor(EvlalinPreviewMenuItemStyle.AdressColor);
        transform.Find("IconDeco").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinPreviewMenuItemStyle.AdressIcon);
        transform.Find("IconDeco").GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinPreviewMenuItemStyle.AdressColor);
        Shadow lOutline = GetComponent<Outline>();
        int lBorderS = mCurrentStyle.GetInteger(EvlalinPreviewMenuItemStyle.BorderSize);
        lOutline.effectDistance = new Vector2(lBorderS, lBorderS);
        lOutline.effectColor = mCurrentStyle.GetColor(EvlalinPreviewMenuItemStyle.BorderColor);

        mDescTxt = transform.Find("TextDescription").GetComponent<Text>();
        Url = pData.Url;
        transform.Find("MoreInfo_Button").GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinPreviewMenuItemStyle.MoreColor);
        transform.Find("MoreInfo_Button").GetComponentInChildren<Text>().color = mCurrentStyle.GetColor(EvlalinPreviewMenuItemStyle.MoreTextColor);

        mTitleTxt.text = pData.Name;
        // Clearing the texture is what lets Update's lazy-load condition fire.
        mImage.texture = null;
        // The Images list takes priority over Medias. If neither has entries, a style fallback
        // texture is shown instead.
        if (pData.ContentNode[EvlalinPreviewMenuItemData.Images.Value] != null && pData.ContentNode[EvlalinPreviewMenuItemData.Images.Value].Count > 0)
        {
            textureID = (string)pData.ContentNode[EvlalinPreviewMenuItemData.Images.Value][0];
        }
        else if (pData.ContentNode[EvlalinPreviewMenuItemData.Medias.Value] != null && pData.ContentNode[EvlalinPreviewMenuItemData.Medias.Value].Count > 0)
        {
            textureID = pData.ContentNode[EvlalinPreviewMenuItemData.Medias.Value][0][EvlalinPreviewMenuItemData.Medias_URL.Value];
        }
        else
        {
            mImage.texture = mCurrentStyle.GetTexture2D(EvlalinPreviewMenuItemStyle.NoImageFallBack, FilterMode.Trilinear, TextureWrapMode.Clamp);
            // Scales the fallback to cover a 300x240 box while keeping its aspect ratio, with
            // integer truncation. A 400x400 texture gives width 240, which is under 300, so it
            // becomes 300x300. An 800x400 texture gives 480x240.
            Vector2 pSize = new Vector2(300f, 240f);
            int newWidth = (int)pSize.y * mImage.texture.width / mImage.texture.height;
            int newHeight = (int)pSize.y;
            if (newWidth < pSize.x)
            {
                newHeight = (int)pSize.x * mImage.texture.height / mImage.texture.width;
                newWidth = (int)pSize.x;
            }
            mImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            mImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
        }
        mCityTxt.text = pData.ContentNode[EvlalinPreviewMenuItemData.CodePostal.Value].Value + " " + pData.ContentNode[EvlalinPreviewMenuItemData.Commune.Value].Value;
        mDescTxt.text = pData.ContentNode[EvlalinPreviewMenuItemData.DescriptionCourte.Value].Value;
        // The short description falls back to the alternate field when it is empty.
        if (string.IsNullOrEmpty(mDescTxt.text))
        {
            mDescTxt.text = pData.ContentNode[EvlalinPreviewMenuItemData.DescriptionFallback.Value].Value;
        }
        Transform DateTransform = transform.Find("Date");
        System.DateTime date;
        // A parsable date fills the badge with a two-digit day and month, for example "05" and
        // "03". Otherwise the badge shows duration and distance in km. If neither field exists,
        // the badge is hidden.
        if (pData.ContentNode[EvlalinPreviewMenuItemData.Date.Value] != null
            && System.DateTime.TryParse(pData.ContentNode[EvlalinPreviewMenuItemData.Date.Value].Value, out date))
        {
            DateTransform.Find("Day").GetComponent<Text>().text = date.Day.ToString("00");
            DateTransform.Find("Month").GetComponent<Text>().text = date.Month.ToString("00");
        }
        else if (pData.ContentNode[EvlalinPreviewMenuItemData.Duration.Value] != null || pData.ContentNode[EvlalinPreviewMenuItemData.Distance.Value] != null)
        {
            // The null-conditional operator leaves Day empty when only a distance exists.
            DateTransform.Find("Day").GetComponent<Text>().text = pData.ContentNode[EvlalinPreviewMenuItemData.Duration.Value]?.Value;
            if (pData.ContentNode[EvlalinPreviewMenuItemData.Distance.Value] != null)
            {
                DateTransform.Find("Month").GetComponent<Text>().text = pData.ContentNode[EvlalinPreviewMenuItemData.Distance.Value].Value + " km";
            }
        }
        else
        {
            DateTransform.gameObject.SetActive(false);
        }
        // The availability overlay is always hidden on preview cards.
        RectTr.Find("ImageMask/Dispo").GetComponent<RectTransform>().gameObject.SetActive(false);
    }

    /// <summary>
    /// GetWorldCorners returns bottom-left at index 0 and top-right at index 2. The card counts as
    /// visible when either its left or its right edge x lies strictly between 0 and Screen.width.
    /// For example, edges at -100 and 50 count as visible.
    /// </summary>
    bool IsVisible()
    {
        Vector3[] fourCornersArray = new Vector3[4];
        RectTr.GetWorldCorners(fourCornersArray);
        return (0f < fourCornersArray[0].x && fourCornersArray[0].x < Screen.width) || (0f < fourCornersArray[2].x && fourCornersArray[2].x < Screen.width);
    }

    /// <summary>
    /// Selection has no visual effect on this card.
    /// </summary>
    public void Select(DataNode pData)
    {
    }

    public void Deselect(DataNode pData)
    {
    }

    /// <summary>
    /// Stops a pending texture load so its callback does not reach a destroyed card.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        // Loads only while no texture is set and an identifier exists. The card is fitted into its
        // mask now and fitted again in OnImageLoaded once the texture arrives.
        if (mImage != null && mImage.texture == null && textureID != null && IsVisible())
        {
            var texturePath = MediaManager.GetInstance().GetTextureFilePath(textureID);
            StartCoroutine(TexturesUtils.TextureFromFile_Coroutine(texturePath, mImage, OnImageLoaded));
            Utils.FitRectTr(mImage, mImage.transform.parent.GetComponent<RectTransform>());
        }
    }

    void OnImageLoaded(Texture2D pTex)
    {
        Utils.FitRectTr(mImage, mImage.transform.parent.GetComponent<RectTransform>());
    }

    /// <summary>
    /// lTime is the elapsed fraction of 0.15 s, so it reaches 0.5 after 0.075 s. The last frame can
    /// overshoot 1, so the scale is snapped to exactly one afterwards.
    /// </summary>
    public IEnumerator OnOpen()
    {
        RectTr.localScale = Vector3.zero;
        float lStartTime = Time.time;
        float lTime = 0;
        float duration = 0.15f;
        while (lTime <= 1f)
        {
            lTime = (Time.time - lStartTime) / duration;
            RectTr.localScale = Mathfx.Hermite(Vector3.zero, Vector3.one, lTime);
            yield return null;
        }
        RectTr.localScale = Vector3.one;
    }

    /// <summary>
    /// Shrinks over 0.1 s, then destroys the texture and clears it. If the card is shown again,
    /// Update reloads the image.
    /// </summary>
    public IEnumerator OnClose()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        float duration = 0.1f;
        while (lTime <= 1f)
        {
            lTime = (Time.time - lStartTime) / duration;
            RectTr.localScale = Mathfx.Hermite(Vector3.one, Vector3.zero, lTime);
            yield return null;
        }
        RectTr.localScale = Vector3.zero;
        if (mImage != null)
        {
            Destroy(mImage.texture);
            mImage.texture = null;
        }
    }
}
