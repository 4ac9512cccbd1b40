/*
 * Displays a quoted description. SetDescription first puts the style's open and close quote
 * sprites on the Image and Image 1 children, then writes the text in the style's FicheTextColor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DescriptionBloc : MonoBehaviour
{
    private const string cDescriptionBlocPrefab = "DescriptionBloc";

    private Text mDescTxt;

    public static DescriptionBloc Create()
    {
        return Utils.CreateObjectWithComponent<DescriptionBloc>(cDescriptionBlocPrefab);
    }

    private void FindAndLinkObjects(Style ficheStyle)
    {
        transform.Find("Image").GetComponent<Image>().sprite = ficheStyle.GetSprite(FicheBaseStyle.openQuote);
        transform.Find("Image 1").GetComponent<Image>().sprite = ficheStyle.GetSprite(FicheBaseStyle.closeQuote);
        mDescTxt = transform.Find("DescriptionText").GetComponent<Text>();
    }

    public void SetDescription(string pTxt, Style pStyle)
    {
        // Must run before the next line, since mDescTxt is only assigned there.
        FindAndLinkObjects(pStyle);
        mDescTxt.color = pStyle.GetColor(FicheBaseStyle.FicheTextColor);
        mDescTxt.text = pTxt;
    }
}
