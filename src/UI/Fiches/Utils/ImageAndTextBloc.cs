/*
 * Shows a single icon with a label. SetInfos looks up the Image and Text children, then sets the
 * sprite, the text and a separate colour for each.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageAndTextBloc : MonoBehaviour
{
    private const string cImageAndTextBlocPrefab = "ImageAndTextBloc";

    private Image mImg;
    private Text mTxt;

    public static ImageAndTextBloc Create()
    {
        return Utils.CreateObjectWithComponent<ImageAndTextBloc>(cImageAndTextBlocPrefab);
    }

    private void FindAndLinkObjects()
    {
        mImg = transform.Find("Image").GetComponent<Image>();
        mTxt = transform.Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// pImgColor tints the sprite; Color.white leaves it unchanged.
    /// </summary>
    public void SetInfos(Sprite pSprite, string pText, Color pImgColor, Color pTextColor)
    {
        FindAndLinkObjects();
        mImg.sprite = pSprite;
        mTxt.text = pText;
        mTxt.color = pTextColor;
        mImg.color = pImgColor;
    }
}
