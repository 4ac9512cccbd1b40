/*
 * Shows a media gallery made of a large main view and a grid of up to twelve thumbnails. The first
 * loaded image fills the main view, and clicking a thumbnail shows its texture there. Init must
 * run first, since it finds the main view and the grid and starts loading. Resize switches between
 * a wide layout, chosen when the target width equals 1000 times the screen scale, and a narrow
 * stacked layout whose height shrinks with the number of thumbnail rows. It also recomputes grid
 * parameters and moves every thumbnail to its new cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrarimexMediaViewer : MonoBehaviour, IResizable
{
    /// <summary>
    /// Cap on the number of thumbnails created; images beyond it are ignored.
    /// </summary>
    int itemMaxCount = 12;
    RectTransform MainMedia;
    RectTransform GridPart;

    RawImage MainMediaRaw;

    /// <summary>
    /// Cell size, spacing and column count shared by SettingImages and Resize, and written only by
    /// UpdateGridParameters.
    /// </summary>
    GridUtils.GridParameters gridParam;


    public void Init(List<string> images, List<string> videos, bool fullSize)
    {
        UpdateGridParameters(fullSize);

        MainMedia = transform.Find("Full").GetComponent<RectTransform>();
        MainMediaRaw = MainMedia.GetComponentInChildren<RawImage>();

        GridPart = transform.Find("GridPart").GetComponent<RectTransform>();
        StartCoroutine(SettingImages(images, videos));
    }

    IEnumerator SettingImages(List<string> images, List<string> videos)
    {
        //Position des images dans la grille
        List<Vector2> lPositions = GridUtils.GetPositionForItems(images.Count, gridParam);

        //Instantiation des items
        GameObject lItemRes = Resources.Load<GameObject>("MediaViewerItem");
        List<(RawImage, RectTransform)> lRaws = new List<(RawImage, RectTransform)>();
        // Positions were computed for every image, but only the first itemMaxCount are used. All
        // cells are created and placed before any texture loads, so the grid layout is complete
        // from the start.
        for (int i = 0; i < images.Count && i < itemMaxCount; i++)
        {
            var lInst = Instantiate(lItemRes);
            RectTransform lInstRect = lInst.GetComponent<RectTransform>();
            lInstRect.SetParent(GridPart);
            lInstRect.anchoredPosition = lPositions[i];
            lInstRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, gridParam.cellSize.x);
            lInstRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gridParam.cellSize.y);

            lRaws.Add((lInstRect.GetComponentInChildren<RawImage>(), lInstRect));
        }

        //Chargement des images du carrousel
        for (int i = 0; i < images.Count && i < itemMaxCount; i++)
        {
            RawImage lRaw = lRaws[i].Item1;
            RectTransform lItem = lRaws[i].Item2;

            var lPath = MediaManager.GetInstance().GetTextureFilePath(images[i]);
            // Textures load one after another, each waiting for the previous one to finish.
            yield return TexturesUtils.TextureFromFile_Coroutine(lPath, lRaw);

            Utils.FitRectTr(lRaw, lItem);

            //Mise à jour du media principal avec le premier élément de la grille
            if (i == 0)
            {
                SetImage(lRaw.texture as Texture2D);
            }

            // lRaw is declared inside the loop body, so each listener captures its own thumbnail
            // and shows that texture when clicked.
            lItem.GetComponent<Button>().onClick.AddListener(delegate
            {
                SetImage(lRaw.texture as Texture2D);
            });

            // Waits one frame, then fades the thumbnail in over 0.1 seconds in a separate
            // coroutine, so the next load does not wait for the fade.
            yield return null;
            UIAnim_Group lGrp = new UIAnim_Group();
            lGrp.AddAnimation(new UIAnim_ChangeAlphaGroup(lItem, 0.1f, 1f, false));
            StartCoroutine(lGrp.DoAnimation());
        }
    }

    void SetImage(Texture2D lTex)
    {
        MainMediaRaw.texture = lTex;
        Utils.FitRectTr(MainMediaRaw, MainMedia);
    }

    void UpdateGridParameters(bool bigSize)
    {
        float lScreenScale = DepartementalMenuManager.ScreenScale;
        // Wide layout uses 4 columns of 105x68 cells with 15 spacing. Narrow uses 3 columns of
        // 90x60 with 10 spacing. All values are multiplied by ScreenScale.
        if (bigSize)
        {
            gridParam.cellSize = new Vector2(105, 68) * lScreenScale;
            gridParam.spacing = new Vector2(15, 15) * lScreenScale;
            gridParam.columnCount = 4;
            gridParam.padding = Vector4.zero * lScreenScale;
            return;
        }

        gridParam.cellSize = new Vector2(90, 60) * lScreenScale;
        gridParam.spacing = new Vector2(10, 10) * lScreenScale;
        gridParam.columnCount = 3;
        gridParam.padding = Vector4.zero * lScreenScale;
    }

    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lGrp = new UIAnim_Group();
        // Refits the main image every frame while MainMedia's size animates, so it keeps its
        // proportions during the transition.
        lGrp.AddAnimation(new UIAnim_CallCoroutine(callFitRect(animDuration, MainMedia)));
        
        float lScreenScale = DepartementalMenuManager.ScreenScale;
        
        
        UpdateGridParameters(targetSize.x == 1000 * lScreenScale);
        if (targetSize.x == 1000 * lScreenScale)
        {
            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, transform as RectTransform, new Vector2(960, 270) * lScreenScale));

            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, MainMedia, new Vector2(480, 270) * lScreenScale));
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, MainMedia, new Vector2(0, 0) * lScreenScale));

            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, GridPart, new Vector2(470, 270) * lScreenScale));
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, GridPart, new Vector2(500, 0) * lScreenScale));
        }
        else
        {
            // The narrow height follows the rows actually used. With ScreenScale 1 and 7
            // thumbnails there are 3 rows, so one of four rows is missing. That removes 60 plus no
            // spacing, giving a height of 382, and the main view sits at y 110.
            int lChildCount = Mathf.CeilToInt((GridPart as RectTransform).childCount / 3f);
            float lMissedRects = 4 - lChildCount;
            lMissedRects = lMissedRects * (gridParam.cellSize.y) + (lMissedRects - 1) * gridParam.spacing.y;

            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, transform as RectTransform, new Vector2(288, 442 - lMissedRects) * lScreenScale));

            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, MainMedia, new Vector2(288, 162) * lScreenScale));
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, MainMedia, new Vector2(0, 140 - lMissedRects / 2f) * lScreenScale));

            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, GridPart, new Vector2(290, 270) * lScreenScale));
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, GridPart, new Vector2(0, -170) * lScreenScale));
        }

        // Each existing thumbnail is resized and moved to its cell under the new grid parameters,
        // within the same animation group.
        List<Vector2> lPositions = GridUtils.GetPositionForItems(GridPart.childCount, gridParam);
        for (int i = 0; i < GridPart.childCount && i < GridPart.childCount; i++)
        {
            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, GridPart.GetChild(i) as RectTransform, gridParam.cellSize));
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, GridPart.GetChild(i) as RectTransform, lPositions[i]));
        }

        yield return lGrp.DoAnimation();
        // One last fit once all sizes have settled.
        Utils.FitRectTr(MainMediaRaw, MainMedia);
    }

    IEnumerator callFitRect(float animDuration, RectTransform rectFit)
    {
        float lStartTime = Time.time;
        float lTime      = 0;

        RawImage raw = rectFit.GetComponentInChildren<RawImage>();
        
        // Refits each frame for animDuration seconds, then fits once more after the loop.
        while (lTime < 1f)
        {
            lTime = (Time.time - lStartTime) / animDuration;
            Utils.FitRectTr(raw, rectFit);
            yield return null;
        }
        
        Utils.FitRectTr(raw, rectFit);
    }
}
