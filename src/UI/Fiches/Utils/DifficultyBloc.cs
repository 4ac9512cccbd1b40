/*
 * Shows a titled rating as a row of pMaxValue icons, filled for the first pValue and empty for the
 * rest, each added as a new Image object under the Items child.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyBloc : MonoBehaviour
{
    private const string cDifficultyPrefab = "DifficultyBloc";

    private RectTransform mItemsParent;
    private Text mText;

    public static DifficultyBloc Create()
    {
        return Utils.CreateObjectWithComponent<DifficultyBloc>(cDifficultyPrefab);
    }

    private void FindAndLinkObjects()
    {
        mItemsParent = transform.Find("Items").GetComponent<RectTransform>();
        mText = transform.Find("Text").GetComponent<Text>();
    }

    public void SetInfos(string pTitle, Sprite pOne, Sprite pZero, int pValue, Color TextColor, Color BackgroundColor, int pMaxValue = 4)
    {
        FindAndLinkObjects();
        //Set Values
        mText.text = pTitle;
        mText.color = TextColor;

        // Alpha is forced to 0 on this local copy, so the Items background stays transparent
        // whatever colour is passed.
        BackgroundColor.a = 0;
        mItemsParent.GetComponent<Image>().color = BackgroundColor;

        // With pValue 2 and the default maximum of 4, this adds two pOne then two pZero. Items
        // from earlier calls are not removed.
        for (int i = 0; i < pMaxValue; i++)
            CreateNoteItem(i < pValue ? pOne : pZero);
    }

    private void CreateNoteItem(Sprite pSprite)
    {
        GameObject item = new GameObject("Notation");
        item.AddComponent<Image>().sprite = pSprite;
        item.transform.SetParent(mItemsParent);
    }
}
