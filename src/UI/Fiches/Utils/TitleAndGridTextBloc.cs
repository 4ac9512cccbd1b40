/*
 * Shows a title above a grid of bulleted lines. SetInfos resolves the Title and Grid children,
 * then adds one new Text per string, all in the title colour.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TitleAndGridTextBloc : MonoBehaviour
{
    /// <summary>
    /// The prefab loaded under this name must have Title and Grid children for FindAndLinkObjects
    /// to resolve.
    /// </summary>
    private const string cTitleAndTextBlocPrefab = "TitleAndTextBloc";

    private Text mTitle;
    private Transform mGrid;

    public static TitleAndGridTextBloc Create()
    {
        return Utils.CreateObjectWithComponent<TitleAndGridTextBloc>(cTitleAndTextBlocPrefab);
    }

    private void FindAndLinkObjects()
    {
        mTitle = transform.Find("Title").GetComponent<Text>();
        mGrid = transform.Find("Grid");
    }

    public void SetInfos(string pTitle, List<string> pTexts, Color pColor)
    {
        FindAndLinkObjects();
        mTitle.text = pTitle;
        mTitle.color = pColor;

        for (int i = 0; i < pTexts.Count; i++)
            CreateText(pTexts[i], mTitle.color);
    }

    /// <summary>
    /// Each line gets a bullet prefix, size 14 and the Roboto-Light font from Resources. Lines are
    /// appended rather than replacing earlier ones.
    /// </summary>
    public void CreateText(string pText, Color txtColor)
    {
        GameObject entry = new GameObject("Text");
        entry.transform.SetParent(mGrid);
        Text paymentText = entry.AddComponent<Text>();

        paymentText.text = "● " + pText;
        paymentText.fontSize = 14;
        paymentText.color = txtColor;
        paymentText.font = Resources.Load<Font>("Fonts/Roboto-Light");
    }
}
