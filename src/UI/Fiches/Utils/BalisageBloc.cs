/*
 * Builds a UI block from a prefab showing a marker icon over a background image, with caption
 * text. The caller gets it from Create, then fills it with SetInfos, which looks up the child
 * objects on every call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BalisageBloc : MonoBehaviour
{
    private const string cBalisagePrefab = "BalisageBloc";

    private Image mBackgroundImg;
    private Image mIconBalisage;
    private Text mBalisageText;
    private Text mComplete;

    public static BalisageBloc Create()
    {
        return Utils.CreateObjectWithComponent<BalisageBloc>(cBalisagePrefab);
    }

    /// <summary>
    /// Child paths are fixed to the prefab layout; a renamed child makes Find return null and
    /// GetComponent throw.
    /// </summary>
    private void FindAndLinkObjects()
    {
        mBackgroundImg = transform.Find("Image").GetComponent<Image>();
        mIconBalisage = transform.Find("Image/BalisageIcon").GetComponent<Image>();
        mBalisageText = transform.Find("Image/BalisageIcon/BalisageText").GetComponent<Text>();
        mComplete = transform.Find("CompleteText").GetComponent<Text>();
    }

    public void SetInfos(string pTitle, Sprite pBackgroundBalisage, Style pStyle, Sprite pBalisage = null, Color? pColor = null, string TextBalisage ="")
    {
        Color TxtColor = new Color(100.0f / 255.0f, 107.0f / 255.0f, 116.0f / 255.0f);
        // Both texts share the style's text colour.
        TxtColor = pStyle.GetColor(FicheBaseStyle.FicheTextColor);
        FindAndLinkObjects();

        mBackgroundImg.sprite = pBackgroundBalisage;
        mIconBalisage.sprite = pBalisage;

        // With no colour given, the icon is reset to white so its sprite shows untinted.
        if (pColor.HasValue)
            mIconBalisage.color = pColor.Value;
        else
            mIconBalisage.color = Color.white;

        mBalisageText.text = TextBalisage;
        mBalisageText.color = TxtColor;

        mComplete.text = pTitle;
        mComplete.color = TxtColor;
    }
}
