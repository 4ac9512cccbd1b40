/*
 * Builds a grid of icon-and-label cells. For every dictionary entry an ImageAndTextBloc is
 * created, parented to this object and given the entry's sprite, with the key as its text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageAndTextGridBloc : MonoBehaviour
{
    private const string cImageAndTextGridBlocPrefab = "ImageAndTextGridBloc";

    public static ImageAndTextGridBloc Create()
    {
        return Utils.CreateObjectWithComponent<ImageAndTextGridBloc>(cImageAndTextGridBlocPrefab);
    }

    /// <summary>
    /// Cells are appended after any existing ones, and pBgColor becomes each cell's image tint.
    /// </summary>
    public void SetInfos(Dictionary<string, Sprite> pInfos, Color pBgColor, Color pTxtColor)
    {
        foreach(KeyValuePair<string, Sprite> SpriteInfo in pInfos)
        {
            ImageAndTextBloc ImageTextBloc = ImageAndTextBloc.Create();
            ImageTextBloc.transform.SetParent(transform);
            ImageTextBloc.SetInfos(SpriteInfo.Value, SpriteInfo.Key, pBgColor, pTxtColor);
        }

    }
}
