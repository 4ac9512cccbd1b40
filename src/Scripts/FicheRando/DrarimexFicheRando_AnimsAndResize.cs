/*
 * Animates the card's layout. NavigateToTab cross-fades the two tabs, hides or restores the
 * journey objects and moves the border outline to the chosen button. Resize moves and resizes
 * every element between the full (1000 wide) and narrow (308 wide) layouts, using two helpers that
 * build each tab's sub-animations. Animations are collected into groups and sequences and awaited
 * as coroutines. currentTab and tabSwitching are shared state: one lets NavigateToTab skip repeat
 * or overlapping requests, the other tells Resize which tab button stays visible when narrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class DrarimexFicheRando : MonoBehaviour
{
    /// <summary>
    /// Tab last navigated to; NavigateToTab skips a request for it, and in the narrow layout Resize
    /// keeps only its button visible.
    /// </summary>
    private RectTransform currentTab;
    /// <summary>
    /// True while a tab animation runs, so a second click is dropped rather than queued.
    /// </summary>
    private bool tabSwitching;

    #region Tab animation
    /// <summary>
    /// Default time is float.MinValue, which is turned into 0.3 seconds; callers can still pass 0
    /// for an instant switch.
    /// </summary>
    private IEnumerator NavigateToTab(RectTransform tab, int index, float time = float.MinValue)
    {
        if (tabSwitching || tab == currentTab)
        {
            yield break;
        }

        tabSwitching = true;

        // Journey objects show on the map only while the go-to tab is displayed; when that tab is
        // shown again, only the object matching selectedJourney is reactivated.
        if (GotoTab != null)
        {
            if (GotoTab != tab)
            {
                carJourney.gameObject?.SetActive(false);
                cycleJourney.gameObject?.SetActive(false);
                walkJourney.gameObject?.SetActive(false);
            }
            else
            {
                carJourney.gameObject?.SetActive(selectedJourney.gameObject == carJourney.gameObject);
                cycleJourney.gameObject?.SetActive(selectedJourney.gameObject == cycleJourney.gameObject);
                walkJourney.gameObject?.SetActive(selectedJourney.gameObject == walkJourney.gameObject);
            }
        }

        currentTab = tab;
        UIAnim_Group lGlobalGroup = new UIAnim_Group();

        if (time == float.MinValue)
        {
            time = 0.3f;
        }

        RectTransform lBtnContainer = ((RectTransform)RectTr.Find("Tabs/Buttons"));
        // Each visible button gets an equal share of 960 scaled units. Example: two buttons at
        // scale 1 give 480 each, so index 1 places the left border at 480 and the right border at
        // container width minus 960.
        int tabWidth = Mathf.RoundToInt(960 * DepartementalMenuManager.ScreenScale / tabCount);

        // Each tab fades to 1 if it is the target and to 0 otherwise, at the same time as the
        // border sequence below.
        lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(DescriptionTab, time, DescriptionTab == tab ? 1 : 0));
        lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(GotoTab, time, GotoTab == tab ? 1 : 0));

        UIAnim_Sequence lSequence = new UIAnim_Sequence();

        // Border redraw in three steps: the vertical sides shrink to height 0 over a third of the
        // time, the top, left and right pieces jump with duration 0 to the new tab's span, then
        // the sides grow back.
        UIAnim_Group lGroup1 = new UIAnim_Group();
        lGroup1.AddAnimation(new UIAnim_ChangeSize(time / 3, verticalLeftBorder, new Vector2(1, 0)));
        lGroup1.AddAnimation(new UIAnim_ChangeSize(time / 3, verticalRightBorder, new Vector2(1, 0)));
        lSequence.AddAnimation(lGroup1);
        UIAnim_Group lGroup2 = new UIAnim_Group();
        lGroup2.AddAnimation(new UIAnim_ChangeSize(0, topBorder, new Vector2(tabWidth, 1)));
        lGroup2.AddAnimation(new UIAnim_ChangeSize(0, leftBorder, new Vector2(tabWidth * index, 1)));
        lGroup2.AddAnimation(new UIAnim_ChangeSize(0, rightBorder, new Vector2(lBtnContainer.rect.size.x - (tabWidth * (index + 1)), 1)));
        lSequence.AddAnimation(lGroup2);


        UIAnim_Group lGroup3 = new UIAnim_Group();
        // The sides grow back to 44 only in the full layout; in the narrow one they stay at 0,
        // since the other tab button is hidden.
        lGroup3.AddAnimation(new UIAnim_ChangeSize(time / 3, verticalLeftBorder, new Vector2(1, fullSize ? 44 : 0)));
        lGroup3.AddAnimation(new UIAnim_ChangeSize(time / 3, verticalRightBorder, new Vector2(1, fullSize ? 44 : 0)));
        lSequence.AddAnimation(lGroup3);

        lGlobalGroup.AddAnimation(lSequence);
        yield return lGlobalGroup.DoAnimation();

        tabSwitching = false;
    }
    #endregion

    #region Resize animation
    /// <summary>
    /// Builds one group for the target layout and forwards the resize to the media viewer while it
    /// is active. It sets grid parameters, moves and resizes the title, tabs, elevation profile and
    /// tab contents, fades the tab buttons, and moves each info block to its grid slot. After one
    /// extra frame, it forces layout rebuilds.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lGlobalGroup = new UIAnim_Group();

        GameObject mediaViewerObject = DescriptionTab.Find("Viewport/DescriptionTabContent").Find("MediaViewer").gameObject;

        if (mediaViewerObject.activeSelf)
        {
            DrarimexMediaViewer lMediaViewer = mediaViewerObject.GetComponent<DrarimexMediaViewer>();
            lGlobalGroup.AddAnimation(new UIAnim_CallCoroutine(lMediaViewer.Resize(targetSize, animDuration)));
        }

        float scale = DepartementalMenuManager.ScreenScale;
        // Exact comparison: any width other than 1000 scaled units, not only 308, gives the narrow
        // layout.
        fullSize = targetSize.x == 1000 * DepartementalMenuManager.ScreenScale;
        UpdateGridParameters(fullSize);
        RectTransform tabsTr = ((RectTransform)RectTr.Find("Tabs"));
        RectTransform titleTr = ((RectTransform)RectTr.Find("Title"));
        RectTransform elevationProfileTr = ((RectTransform)RectTr.Find("ElevationProfil"));
        if (fullSize)
        {
            lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, elevationProfileTr, new Vector2(0, 0) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(1000, 840) * scale));

            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, titleTr, new Vector2(940, 48) * scale));

            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, tabsTr, new Vector2(1000, 560) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, tabsTr, new Vector2(0, 210) * scale));

            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(980, 515) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(980, 515) * scale));
            // Full layout fades in every available button; the narrow layout below fades out every
            // button except the one of currentTab.
            if (descriptionAvailable)
            {
                lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(descriptionButton.GetComponent<RectTransform>(), animDuration / 2, 1));
            }
            if (gotoAvailable)
            {
                lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(gotoButton.GetComponent<RectTransform>(), animDuration / 2, 1));
            }
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 44) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 44) * scale));
        }
        else
        {
            // Narrow layout drops the elevation profile 210 units and gives the tabs 770 of height
            // starting at the top.
            lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, elevationProfileTr, new Vector2(0, -210) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(308, 840) * scale));

            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, titleTr, new Vector2(298, 48) * scale));

            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, tabsTr, new Vector2(308, 770) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, tabsTr, new Vector2(0, 0) * scale));

            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(300, 725) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(300, 725) * scale));
            if (descriptionAvailable && currentTab != DescriptionTab)
            {
                lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(descriptionButton.GetComponent<RectTransform>(), animDuration / 2, 0));
            }
            if (gotoAvailable && currentTab != GotoTab)
            {
                lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(gotoButton.GetComponent<RectTransform>(), animDuration / 2, 0));
            }
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 0) * scale));
            lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 0) * scale));
        }

        lGlobalGroup.AddAnimation(GetAnimChangeSize_TabDescription(targetSize, animDuration));
        lGlobalGroup.AddAnimation(GetAnimChangeSize_TabGoto(targetSize, animDuration));

        // Grid slots are computed for the current child count, which is why blocks without data
        // are removed with DestroyImmediate beforehand.
        List<Vector2> rDPositions = GridUtils.GetPositionForItems(Description_IconGrid.childCount, infosGridParam);
        for (int i = 0; i < Description_IconGrid.childCount; i++)
        {
            lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)Description_IconGrid.GetChild(i), rDPositions[i]));
        }

        yield return lGlobalGroup.DoAnimation();
        yield return null;
        //Force rebuild des layouts une fois l'animation de redimensionnement finie
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent"));
        LayoutRebuilder.ForceRebuildLayoutImmediate(GotoTab);
        LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
    }

    /// <summary>
    /// Description tab sizes: text width 960 or 280 scaled, download buttons 260×270. Full width
    /// puts the download buttons beside the grid at x 345; narrow width stacks them under the
    /// single grid column.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabDescription(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lGroup = new UIAnim_Group();

        RectTransform content = DescriptionTab.Find("Viewport/DescriptionTabContent").GetComponent<RectTransform>();
        float scale = DepartementalMenuManager.ScreenScale;

        RectTransform descriptionTr = ((RectTransform)content.Find("Description"));
        RectTransform infosLineTr = ((RectTransform)content.Find("InfosLine"));
        RectTransform downloadButtonsTr = ((RectTransform)infosLineTr.Find("DownloadButtons"));

        // Assigns fullSize again with the same test Resize just used, so both values agree.
        fullSize = targetSize.x == 1000 * scale;
        if (fullSize)
        {
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, descriptionTr, new Vector2(960, 0) * scale, InterpolationType.Lerp, 0, true, false));
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, infosLineTr, new Vector2(960, 320) * scale));
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, downloadButtonsTr, new Vector2(260, 270) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, downloadButtonsTr, new Vector2(345, 0) * scale));
        }
        else
        {
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, descriptionTr, new Vector2(280, 0) * scale, InterpolationType.Lerp, 0, true, false));

            // One row per block in the single narrow column. Example with 4 blocks: (150 + 10) × 4
            // = 640, so the info line becomes 195 × 910 and the buttons move to y −320, both times
            // scale.
            float infoLineSize = (infosGridParam.cellSize.y + infosGridParam.spacing.y) * infosLineTr.Find("IconesGrid").childCount;
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, infosLineTr, new Vector2(195, infoLineSize + 270) * scale));
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, downloadButtonsTr, new Vector2(260, 270) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, downloadButtonsTr, new Vector2(0, -infoLineSize / 2) * scale));
        }

        return lGroup;
    }

    /// <summary>
    /// Go-to tab layout. Full width sets the distance, walk, cycle and car columns in one row at x
    /// 180, 480, 680 and 880, with two 172-high vertical separators and the other three collapsed
    /// to 0. Narrow width stacks the columns at y 0, −210, −420 and −630, and all five separators
    /// become 230-wide lines.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabGoto(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lGroup = new UIAnim_Group();

        float scale = DepartementalMenuManager.ScreenScale;

        Transform gotoContent = GotoTab.Find("Viewport/GotoTabContent");
        RectTransform textTr = ((RectTransform)gotoContent.Find("Text"));
        RectTransform addressTr = ((RectTransform)gotoContent.Find("Adresse/IconAddress"));
        RectTransform addressTextTr = ((RectTransform)gotoContent.Find("Adresse/AddressText"));
        RectTransform distanceTr = ((RectTransform)gotoContent.Find("Distances"));
        RectTransform sepLeftTr = ((RectTransform)distanceTr.Find("SeparatorLeft"));
        RectTransform sepRightTr = ((RectTransform)distanceTr.Find("SeparatorRight"));
        RectTransform sep2Tr = ((RectTransform)distanceTr.Find("Separator2"));
        RectTransform sep3Tr = ((RectTransform)distanceTr.Find("Separator3"));
        RectTransform sep4Tr = ((RectTransform)distanceTr.Find("Separator4"));
        RectTransform lDistanceTr = ((RectTransform)distanceTr.Find("Distance"));
        RectTransform lWalkTr = ((RectTransform)distanceTr.Find("Walk"));
        RectTransform lCycleTr = ((RectTransform)distanceTr.Find("Cycle"));
        RectTransform lCarTr = ((RectTransform)distanceTr.Find("Car"));

        // Unlike the description helper, this compares targetSize directly and leaves fullSize
        // unchanged.
        if (targetSize.x == 1000 * scale)
        {
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, textTr, new Vector2(960, 170) * scale, InterpolationType.Lerp, 0, true, false));

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressTr, new Vector2(334, -20) * scale));

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressTextTr, new Vector2(460, 0) * scale));
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, addressTextTr, new Vector2(460, 250) * scale));

            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, distanceTr, new Vector2(960, 170) * scale));

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration / 2, sepLeftTr, new Vector2(35, -85) * scale));
            // The left separator first collapses to 1×1 and then grows to its new shape, so it
            // never stretches across both shapes; the right one below does the same.
            UIAnim_Sequence lSequence = new UIAnim_Sequence();
            lSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepLeftTr, new Vector2(1, 1) * scale));
            lSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepLeftTr, new Vector2(1, 172) * scale));
            lGroup.AddAnimation(lSequence);

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sepRightTr, new Vector2(330, -85) * scale));
            UIAnim_Sequence lSequence1 = new UIAnim_Sequence();
            lSequence1.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepRightTr, new Vector2(1, 1) * scale));
            lSequence1.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepRightTr, new Vector2(1, 172) * scale));
            lGroup.AddAnimation(lSequence1);



            // In the full layout these three separators are collapsed to zero size at the origin,
            // leaving only the two vertical ones visible.
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, sep2Tr, new Vector2(0, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sep2Tr, new Vector2(0, 0) * scale));

            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, sep3Tr, new Vector2(0, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sep3Tr, new Vector2(0, 0) * scale));

            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, sep4Tr, new Vector2(0, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sep4Tr, new Vector2(0, 0) * scale));


            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lDistanceTr, new Vector2(180, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lWalkTr, new Vector2(480, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lCycleTr, new Vector2(680, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lCarTr, new Vector2(880, 0) * scale));
        }
        else
        {
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, textTr, new Vector2(260, 170) * scale, InterpolationType.Lerp, 0, true, false));

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressTr, new Vector2(360, -20) * scale));

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressTextTr, new Vector2(390, -30) * scale));
            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, addressTextTr, new Vector2(231, 250) * scale));

            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, distanceTr, new Vector2(300, 820) * scale));

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sepLeftTr, new Vector2(150, 20) * scale));
            UIAnim_Sequence lSequence = new UIAnim_Sequence();
            lSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepLeftTr, new Vector2(1, 1) * scale));
            lSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepLeftTr, new Vector2(230, 1) * scale));
            lGroup.AddAnimation(lSequence);

            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sepRightTr, new Vector2(150, -190) * scale));
            UIAnim_Sequence lSequence1 = new UIAnim_Sequence();
            lSequence1.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepRightTr, new Vector2(1, 1) * scale));
            lSequence1.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, sepRightTr, new Vector2(230, 1) * scale));
            lGroup.AddAnimation(lSequence1);


            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, sep2Tr, new Vector2(230, 1) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sep2Tr, new Vector2(35, 430) * scale));

            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, sep3Tr, new Vector2(230, 1) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sep3Tr, new Vector2(35, 220) * scale));

            lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, sep4Tr, new Vector2(230, 1) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, sep4Tr, new Vector2(35, 0) * scale));


            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lDistanceTr, new Vector2(150, 0) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lWalkTr, new Vector2(150, -210) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lCycleTr, new Vector2(150, -420) * scale));
            lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lCarTr, new Vector2(150, -630) * scale));
        }

        return lGroup;
    }

    /// <summary>
    /// Renvoi une valeur de hauteur de texte
    /// </summary>
    /// <param name="txt">Texte à analyser</param>
    /// <param name="pWidth">Largeur du texte</param>
    /// <returns></returns>
    private int GetTextHeight(Text txt, float pWidth)
    {
        // Uses the Text's own generation settings with a forced width, so the result is the height
        // the text needs when wrapped at pWidth, rounded up to whole units.
        TextGenerator lTextGen = new TextGenerator();

        Vector2 extents = txt.rectTransform.rect.size;
        extents.x = pWidth;

        var settings = txt.GetGenerationSettings(extents);

        return Mathf.CeilToInt(lTextGen.GetPreferredHeight(txt.text, settings));
    }

    /// <summary>
    /// Calcul la hauteur du block des première informations
    /// </summary>
    /// <param name="fullWidth">Largeur pleine ou réduite</param>
    /// <returns></returns>
    private float GetFirstInfoHeight(bool fullWidth)
    {
        float rValue;

        float infoLineScale = DepartementalMenuManager.ScreenScale;

        // Full width places both columns side by side, so the taller one wins. Narrow width stacks
        // them, so both heights add up with 70 of spacing. Example at scale 1 with a text 100
        // high: 110 + 150 + 70 = 330.
        RectTransform firstInfosTr = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos");
        if (fullWidth)
        {
            float lDesiredTxtSizeCol1 = 110 * infoLineScale; //hauteur de l"image + margin

            //Si le texte a une hauteur plus grande, on remplace la valeur de hauteur,
            //sinon on conserve les 110 de base pour l"image
            float lDesiredTxtSizeCol2 = 50 * infoLineScale + GetTextHeight(firstInfosTr.Find("Column2/OpeningText").GetComponent<Text>(), 480 * infoLineScale);

            rValue = Mathf.Max(lDesiredTxtSizeCol1, lDesiredTxtSizeCol2);
        }
        else
        {
            float lDesiredTxtSizeCol1 = 110 * infoLineScale; //hauteur de l"image + margin
            float lDesiredTxtSizeCol2 = 50 * infoLineScale + GetTextHeight(firstInfosTr.Find("Column2/OpeningText").GetComponent<Text>(), 280 * infoLineScale);

            float spacing = 70 * infoLineScale;

            rValue = lDesiredTxtSizeCol1 + lDesiredTxtSizeCol2 + spacing;
        }
        return rValue;
    }

    /// <summary>
    /// Calcul la hauteur du block des dernièrs informations
    /// </summary>
    /// <param name="fullWidth">Largeur pleine ou réduite</param>
    /// <returns></returns>
    private float GetSecondInfoHeight(bool fullWidth)
    {
        float rValue;

        float infoLineScale = DepartementalMenuManager.ScreenScale;

        // Same scheme for the prices and language texts: each column is 120 plus its text height.
        // Full width takes the larger one (texts measured 400 and 420 wide); narrow width sums
        // both at 230 wide and adds 60.
        RectTransform secondInfosTr = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/SecondInfos");
        if (fullWidth)
        {
            float lDesiredTxtSizeCol1 = 120 * infoLineScale + GetTextHeight(secondInfosTr.Find("Column1/PricesText").GetComponent<Text>(), 400 * infoLineScale);
            float lDesiredTxtSizeCol2 = 120 * infoLineScale + GetTextHeight(secondInfosTr.Find("Column2/LanguageValue").GetComponent<Text>(), 420 * infoLineScale);

            rValue = Mathf.Max(lDesiredTxtSizeCol1, lDesiredTxtSizeCol2);
        }
        else
        {
            float lDesiredTxtSizeCol1 = 120 * infoLineScale + GetTextHeight(secondInfosTr.Find("Column1/PricesText").GetComponent<Text>(), 230 * infoLineScale);
            float lDesiredTxtSizeCol2 = 120 * infoLineScale + GetTextHeight(secondInfosTr.Find("Column2/LanguageValue").GetComponent<Text>(), 230 * infoLineScale);


            float spacing = 60 * infoLineScale;

            rValue = lDesiredTxtSizeCol1 + lDesiredTxtSizeCol2 + spacing;
        }

        return rValue;
    }
    #endregion Resize animation
}
