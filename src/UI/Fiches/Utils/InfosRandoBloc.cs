/*
 * Shows hiking figures (distance with unit, time and elevation) in two columns and collapses the
 * layout around missing values. SetInfos must run first: it resolves every child by path, writes
 * uppercased localized titles, fills the values and hides empty blocks or columns. SetColor then
 * relies on the references SetInfos stored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfosRandoBloc : MonoBehaviour
{
    private const string cRandoBlocPrefab = "InfosRandoBloc";

    private Text mDistanceText;
    private Text mTimeText;
    private Text mDeniveleText;

    private RectTransform mColonne1;
    private RectTransform mColonne2;

    private RectTransform mDistanceBloc;
    private RectTransform mTimeBloc;
    private RectTransform mDeniveleBloc;



    public static InfosRandoBloc CreateBloc()
    {
        return Utils.CreateObjectWithComponent<InfosRandoBloc>(cRandoBlocPrefab);
    }

    private void FindAndLinkObjects()
    {
        mDistanceText = transform.Find("Colonne1/DistanceBloc/DistanceContent").GetComponent<Text>();
        mTimeText = transform.Find("Colonne2/TimeBloc/TimeContent").GetComponent<Text>();
        mDeniveleText = transform.Find("Colonne2/DeniveleBloc/DeniveleContent").GetComponent<Text>();

        mColonne1 = transform.Find("Colonne1").GetComponent<RectTransform>();
        mColonne2 = transform.Find("Colonne2").GetComponent<RectTransform>();

        mDistanceBloc = transform.Find("Colonne1/DistanceBloc").GetComponent<RectTransform>();
        mTimeBloc = transform.Find("Colonne2/TimeBloc").GetComponent<RectTransform>();
        mDeniveleBloc = transform.Find("Colonne2/DeniveleBloc").GetComponent<RectTransform>();
    }

    public void SetInfos(string pDistance, string pDistanceUnit, string pTime, string pDenivele)
    {
        FindAndLinkObjects();
        UpdateLanguage();

        // The unit is wrapped in a rich-text size tag, so "12" and "km" give
        // "12<size=40>km</size>". The unit is appended even when the distance is empty.
        mDistanceText.text = pDistance;
        mDistanceText.text += "<size=40>" + pDistanceUnit + "</size>";
        mTimeText.text = pTime;
        mDeniveleText.text = pDenivele;

        // Trim is called on the raw arguments, so pDistance, pTime and pDenivele must not be null.
        // Values made only of whitespace count as missing.
        bool hasDistance = !(string.IsNullOrEmpty(pDistance.Trim()));
        bool hasTime = !(string.IsNullOrEmpty(pTime.Trim()));
        bool hasDenivele = !(string.IsNullOrEmpty(pDenivele.Trim()));

        // With no distance but both other values, time moves into column 1 beside the hidden
        // distance block, leaving elevation alone in column 2. With no distance in any other case,
        // column 1 is hidden whole.
        if ((!hasDistance &&  hasTime && hasDenivele))
        {
            mTimeBloc.SetParent(mColonne1);
            mDistanceBloc.gameObject.SetActive(false);
        }
        else if(!hasDistance)
        {
            mColonne1.gameObject.SetActive(false);
        }

        if(!hasTime)
            mTimeBloc.gameObject.SetActive(false);

        if(!hasDenivele)
            mDeniveleBloc.gameObject.SetActive(false);

        // With neither time nor elevation, column 2 is hidden as well as its two blocks.
        if (!hasTime && !hasDenivele)
            mColonne2.gameObject.SetActive(false);
    }

    public void SetColor(Color pColor, Color txtColor)
    {
        mDistanceBloc.GetComponent<Image>().color = pColor;
        mTimeBloc.GetComponent<Image>().color = pColor;
        mDeniveleBloc.GetComponent<Image>().color = pColor;

        // The true argument includes inactive children, so hidden blocks are recoloured too.
        foreach (Text txt in GetComponentsInChildren<Text>(true))
            txt.color = txtColor;
    }

    private void UpdateLanguage()
    {
        transform.Find("Colonne1/DistanceBloc/DistanceTitle/Title1").GetComponent<Text>().text = LanguageManager.GetValue("FicheRando_Distance").ToUpper();
        transform.Find("Colonne2/DeniveleBloc/DeniveleTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheRando_Denivele").ToUpper();
        transform.Find("Colonne2/TimeBloc/TimeTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheRando_Time").ToUpper();
    }

}
