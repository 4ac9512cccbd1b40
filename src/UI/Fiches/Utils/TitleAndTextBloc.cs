/*
 * Shows a title over a body text. SetInfos resolves both Text children by name, fills them and
 * paints both with pTitleColor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TitleAndTextBloc : MonoBehaviour
{
    private const string cTitleAndTextBlocPrefab = "TitleAndTextBloc";

    private Text mTitle;
    private Text mTxt;

    public static TitleAndTextBloc Create()
    {
        return Utils.CreateObjectWithComponent<TitleAndTextBloc>(cTitleAndTextBlocPrefab);
    }

    private void FindAndLinkObjects()
    {
        mTitle = transform.Find("Title").GetComponent<Text>();
        mTxt = transform.Find("Text").GetComponent<Text>();
    }

    public void SetInfos(string pTitle, string pText, Color pTitleColor)
    {
        FindAndLinkObjects();
        mTitle.text = pTitle;
        mTxt.text = pText;
        mTitle.color = pTitleColor;
        // The body copies the title's colour, so there is no separate body colour.
        mTxt.color = mTitle.color;
    }
}
