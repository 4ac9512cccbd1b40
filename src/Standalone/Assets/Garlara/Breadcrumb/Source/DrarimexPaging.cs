/*
 * Builds a row of numbered page buttons along the bottom edge of a view and keeps their sizes in
 * step with a ScrollRect's vertical position. SetPages clears old children, creates one "Page"
 * button per page and, past 11 pages, two "Dots" markers, then sets isInit so Update resizes the
 * buttons every frame. UpdatePageView turns normalizedPosition.y into a page index, resizes each
 * button, then calls UpdateDotWhenTooMuchPages to hide buttons and place the markers. GoToPage
 * calls BeforeGoto, then starts a coroutine that moves the scroll position over about 0.2 s and
 * calls AfterGoto when it ends; isAnimated blocks overlapping moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrarimexPaging : MonoBehaviour
{
    public RectTransform View;
    public ScrollRect Scroll;

    /// <summary>
    /// Height of the button strip; sizes below are width and height of a normal and of the current
    /// page button.
    /// </summary>
    int mButtonsZoneHeight = 80;
    Vector2 mButtonsSize = new Vector2(20, 40);
    Vector2 mButtonsSize_selected = new Vector2(30, 60);

    List<Button> mButtons = new List<Button>();
    bool isInit = false;
    public Action<int> BeforeGoto;
    public Action AfterGoto;

    private Transform dot1;
    private Transform dot2;

    int nbPages;

    public void SetPages(RectTransform pView, ScrollRect pScroll, int pagesCount, Sprite pChip, Color pChipColor)
    {
        View = pView;
        Scroll = pScroll;
        // Stretches the strip across the bottom edge of the view with a bottom-centre pivot, then
        // fixes its height to mButtonsZoneHeight.
        transform.SetParent(pView);
        RectTransform lRectTr = (RectTransform)transform;
        lRectTr.anchorMin = Vector2.zero;
        lRectTr.anchorMax = new Vector2(1, 0);
        lRectTr.pivot = new Vector2(0.5f, 0);
        lRectTr.anchoredPosition3D = Vector3.zero;
        lRectTr.offsetMax = Vector2.zero;
        lRectTr.offsetMin = Vector2.zero;
        lRectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mButtonsZoneHeight);

        nbPages = pagesCount;

        //Clear
        List<GameObject> lTodestroy = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
        {
            lTodestroy.Add(transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < lTodestroy.Count; i++)
        {
            Destroy(lTodestroy[i]);
        }
        lTodestroy.Clear();
        mButtons.Clear();

        // With zero or one page the strip is deactivated, so Update does not run; returning here
        // also keeps the nbPages - 1 divisions below from seeing zero.
        gameObject.SetActive(nbPages > 1);
        if (nbPages < 2)
            return;

        for (int i = 0; i < nbPages; i++)
        {
            GameObject lPage = Instantiate(Resources.Load<GameObject>("Page"));
            GameObject lChip = lPage.transform.Find("Deco").GetComponent<Image>().gameObject;
            lChip.GetComponent<Image>().sprite = pChip;
            lChip.GetComponent<Image>().color = pChipColor;
            lPage.GetComponentInChildren<Text>().text = (i + 1).ToString();
            lPage.transform.SetParent(transform);
            Button lBtn = lPage.GetComponent<Button>();
            mButtons.Add(lBtn);
            // A per-iteration copy, so each listener keeps its own 1-based page number instead of
            // the shared loop variable.
            int lPageNum = i + 1;
            lBtn.onClick.AddListener(() => { GoToPage(lPageNum); });
            // Past 11 pages every button starts hidden and UpdateDotWhenTooMuchPages chooses which
            // ones to show.
            lPage.SetActive(nbPages <= 11);
        }
        isInit = true;

        if (mButtons.Count > 11)
        {
            dot1 = Instantiate(Resources.Load<GameObject>("Dots")).transform;
            dot1.gameObject.SetActive(false);
            dot1.SetParent(transform);

            dot2 = Instantiate(Resources.Load<GameObject>("Dots")).transform;
            dot2.gameObject.SetActive(false);
            dot2.SetParent(transform);
        }

        UpdatePageView();
    }

    private void Update()
    {
        if (isInit)
        {
            UpdatePageView();
        }
    }

    void UpdatePageView()
    {
        // normalizedPosition.y is 1 at the top, so lValue runs from 0 on the first page to 1 on
        // the last; with 5 pages and y = 0.25, lValue = 0.75 and the index is round(0.75 * 4) = 3,
        // the fourth page.
        float lValue = 1 - Scroll.normalizedPosition.y;
        int lNumPage = Mathf.RoundToInt(lValue * (nbPages - 1));

        for (int i = 0; i < mButtons.Count; i++)
        {
            var lButtonsSizeTmp = mButtonsSize;
            float lIndex = i + 1;
            // lIndex is a float, so these are real divisions: this button's position, the next
            // page's (inf) and the previous page's (sup), each on the 0 to 1 scale.
            float lValue_current = (lIndex - 1) / (nbPages - 1);
            float lValue_inf = (lIndex - 1 + 1) / (nbPages - 1);
            float lValue_sup = (lIndex - 1 - 1) / (nbPages - 1);
            if (mButtons.Count <= 11)
            {
                // Sizes blend between neighbours; Vector2.Lerp clamps its factor, so far pages
                // stay normal. With 5 pages and lValue 0.125, button 0 gets x = (0.125 - 0.25) /
                // (0 - 0.25) = 0.5 and button 1 gets the same, so both are (25, 50).
                if (lValue > lValue_current)
                {
                    float x = (lValue - lValue_inf) / (lValue_current - lValue_inf);
                    lButtonsSizeTmp = Vector2.Lerp(mButtonsSize, mButtonsSize_selected, x);
                }
                else
                {
                    float x = (lValue - lValue_current) / (lValue_sup - lValue_current);
                    lButtonsSizeTmp = Vector2.Lerp(mButtonsSize_selected, mButtonsSize, x);
                }
            }
            else
            {
                // Past 11 pages there is no blending; only the rounded page gets the selected
                // size.
                if ((int)(lIndex - 1) == lNumPage)
                {
                    lButtonsSizeTmp = mButtonsSize_selected;
                }
                else
                {
                    lButtonsSizeTmp = mButtonsSize;
                }
            }

            mButtons[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lButtonsSizeTmp.x);
            mButtons[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lButtonsSizeTmp.y);
        }

        UpdateDotWhenTooMuchPages();
    }

    /// <summary>
    /// Shows a short window of buttons when there are more than 11 pages, with dot markers standing
    /// for the hidden ones.
    /// </summary>
    void UpdateDotWhenTooMuchPages()
    {
        if(mButtons.Count > 11)
        {
            float normalizedValue = 1 - Scroll.normalizedPosition.y;
            int lNumPage = Mathf.RoundToInt(normalizedValue * (nbPages - 1));

            // Within three pages of either end, the first four and last four buttons show (i >
            // nbPages - 5 keeps the last four); sibling index 5 puts dot1 just past the first
            // group.
            if(lNumPage < 3)
            {
                for (int i = 0; i < mButtons.Count; i++)
                {
                    mButtons[i].gameObject.SetActive(i < 4 || i > nbPages -5);
                }
                
                dot1.gameObject.SetActive(true);
                dot2.gameObject.SetActive(false);
                dot1.SetSiblingIndex(5);
            }
            else if(lNumPage > nbPages - 4)
            {
                for (int i = 0; i < mButtons.Count; i++)
                {
                    mButtons[i].gameObject.SetActive( i < 4 || i > nbPages - 5);
                }

                dot1.gameObject.SetActive(true);
                dot2.gameObject.SetActive(false);
                dot1.SetSiblingIndex(5);
            }
            else
            {
                // Otherwise the first, the last and the current page plus two on each side show;
                // with 20 pages at index 10 that is buttons 0, 8 to 12 and 19, with dot2 near the
                // start and dot1 near the end.
                for (int i = 0; i < mButtons.Count; i++)
                {
                    mButtons[i].gameObject.SetActive(i == 0 || i == nbPages - 1 || (i >= lNumPage - 2 && i <= lNumPage + 2));
                }

                dot1.gameObject.SetActive(true);
                dot1.SetSiblingIndex(transform.childCount - 3);
                dot2.gameObject.SetActive(true);
                dot2.SetSiblingIndex(2);
            }
        }
    }

    /// <summary>
    /// pPage is 1-based; page 3 of 5 targets y = 1 - 2/4 = 0.5. Calls made while a move is running
    /// are dropped.
    /// </summary>
    public void GoToPage(float pPage, bool goInstant = false)
    {
        if(isAnimated)
        {
            return;
        }

        // BeforeGoto receives the zero-based index.
        BeforeGoto((int)pPage - 1);

        isAnimated = true;
        StartCoroutine(GotoAnimation(new Vector2(0, 1 - ((pPage - 1) / (nbPages - 1))), goInstant));
        UpdatePageView();
    }

    bool isAnimated = false;
    /// <summary>
    /// Waits one frame before reading the start position, even when instant. The loop runs until
    /// the 0.2 s ratio reaches 1, then the position is set exactly to target, isAnimated is cleared
    /// and AfterGoto is called.
    /// </summary>
    IEnumerator GotoAnimation(Vector2 target, bool instant = false)
    {
        yield return null;

        Vector2 start = Scroll.normalizedPosition;

        if (!instant) {
            float startTime = Time.time;

            float time = 0;
            while (time < 1.0f)
            {
                time = (Time.time - startTime) / 0.2f;

                Scroll.normalizedPosition = Vector2.Lerp(start, target, time);
                yield return null;
            }
        }
        
        Scroll.normalizedPosition = target;
        isAnimated = false;
        AfterGoto.Invoke();
    }
}
