/*
 * Builds one tile of a record list. It shows the record's name and a pin square tinted from the
 * style, then loads a thumbnail in the background and fades it in, or falls back to the style's
 * no-image texture. Init stores the data and the style before starting the image coroutine,
 * because that coroutine reads both after Init returns. Resize animates between an expanded tile,
 * chosen when the target height equals 210 times the screen scale, and a compact row. OnOpen
 * applies the layout for the current size with zero duration.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrarimexFicheListItem : MonoBehaviour, IMenu<DrarimexFicheListItemStyle, DrarimexFicheListItemData>, IResizable {
    /// <summary>
    /// Style passed to Init, kept so SetImage can fetch the no-image texture after Init has
    /// returned.
    /// </summary>
    private Style currentStyle;

    public RectTransform RectTr { get; set; }
    public DataNode      CurrentData { get; set; }
    public bool          IsSelected { get; set; }
    public bool          IsPopup => false;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr        = GetComponent<RectTransform>();
        CurrentData   = pDesc;
        this.currentStyle = pStyle;
        
        //Fond image blanche
        RawImage lFond = RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>();
        // Cleared so the tile shows no stale texture while the thumbnail loads across later
        // frames.
        lFond.texture = null;

        RectTr.Find("PinSquare").GetComponent<Image>().color = currentStyle.GetColor(DrarimexFicheListItemStyle.Color);
        RectTr.SetParent(pParent);

        transform.Find("Text").GetComponent<Text>().text = CurrentData.Name;

        StartCoroutine(SetImage());
    }

    IEnumerator SetImage() {
        // On cherche les images
        JSONNode lImageNode = null;

        // First pass takes the first entry of the images list that MediaManager does not report as
        // a video.
        if (CurrentData.ContentNode[DrarimexFicheListItemData.Images.Value] != null) {
            for (int i = 0; i < CurrentData.ContentNode[DrarimexFicheListItemData.Images.Value].Count; i++) {
                JSONNode lImage = CurrentData.ContentNode[DrarimexFicheListItemData.Images.Value][i];
                if (!MediaManager.GetInstance().IsVideo(lImage)) {
                    lImageNode = lImage;
                    break;
                }
            }
        }

        // The media list is searched only when the images list gave nothing. It reads each media
        // entry's URL field, and because this loop has no break it keeps the last non-video entry
        // rather than the first.
        if (lImageNode == null && CurrentData.ContentNode[DrarimexFicheListItemData.Medias.Value] != null) {
            for (int i = 0; i < CurrentData.ContentNode[DrarimexFicheListItemData.Medias.Value].Count; i++) {
                JSONNode lImage = CurrentData.ContentNode[DrarimexFicheListItemData.Medias.Value][i][DrarimexFicheListItemData.Medias_URL.Value];
                if (!MediaManager.GetInstance().IsVideo(lImage)) {
                    lImageNode = lImage;
                }
            }
        }

        RawImage lImg = RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>();

        if (lImageNode != null) {
            // animation alpha
            lImg.color = new Color(1, 1, 1, 0);
            // The alpha was just set to zero so the texture can fade in; this waits until the
            // thumbnail file has loaded into lImg.
            yield return TexturesUtils.TextureFromFile_Coroutine(MediaManager.GetInstance().GetThumbnailPath(lImageNode), lImg);
            
            // The fit runs after the load finishes, so it uses the loaded texture's proportions.
            Utils.FitRectTr(RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>(), RectTr.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());

            float    lStartTime = Time.time;
            float    lTime      = 0;

            Color lStartColor = lImg.color;
            WaitForEndOfFrame lWait = new WaitForEndOfFrame();
            while(lTime < 1f) {
                // Time is normalised over 0.3 seconds. After 0.15 seconds lTime is 0.5, halfway
                // from the post-load color to opaque white, and the loop ends once lTime reaches
                // 1.
                lTime = (Time.time - lStartTime) / 0.3f;
                lImg.color = Color.Lerp(lStartColor, Color.white, lTime);
                yield return lWait;
            }
        }
        else {
            // With no usable image, the style's no-image texture is shown at once, without a fade.
            lImg.texture = currentStyle.GetTexture2D(DrarimexFicheListItemStyle.NoImage, FilterMode.Trilinear, TextureWrapMode.Clamp);

            Utils.FitRectTr(RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>(), RectTr.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());
        }        
    }

    public IEnumerator OnOpen() {
        // Zero duration applies the layout matching the current size immediately.
        yield return Resize(RectTr.rect.size, 0);
    }

    public IEnumerator OnClose()
    {
        try {
            // Any exception from Destroy is swallowed, and the coroutine finishes in the same
            // frame.
            Destroy(this.gameObject);
        }
        catch { }

        yield break;
    }

    public void Select(DataNode pNode)
    {
    }
    public void Deselect(DataNode pNode)
    {
    }

    public IEnumerator Resize(Vector2 targetSize, float animDuration) {
        UIAnim_Group lGrp = new UIAnim_Group();
        // This is an exact float comparison. With ScreenScale 1, a height of 210 fades the white
        // background in, puts a 215x210 pin square at the origin and 200x50 text at (0,-70). Any
        // other height hides the background, shrinks the pin to 48x48 at (-83,0) and sets 160x50
        // text at (31,0).
        if (targetSize.y == 210 * DepartementalMenuManager.ScreenScale) {//si step 1
            //positionne le carré et le resize
            lGrp.AddAnimation(new UIAnim_ChangeAlphaGroup(RectTr.Find("WhiteBackground") as RectTransform, animDuration, 1, false));
            
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration,RectTr.Find("PinSquare") as RectTransform, new Vector2(0,0)*DepartementalMenuManager.ScreenScale));
            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration,RectTr.Find("PinSquare") as RectTransform,new Vector2(215,210)*DepartementalMenuManager.ScreenScale));

            //poisitionne et resize texte
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration,RectTr.Find("Text") as RectTransform, new Vector2(0, -70)*DepartementalMenuManager.ScreenScale ));
            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration,RectTr.Find("Text") as RectTransform, new Vector2(200, 50)*DepartementalMenuManager.ScreenScale));   
        }
        else //sinon fait l'inverse
        {
            lGrp.AddAnimation(new UIAnim_ChangeAlphaGroup(RectTr.Find("WhiteBackground") as RectTransform, animDuration, 0, false));
            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration,RectTr.Find("PinSquare") as RectTransform, new Vector2(-83, 0)*DepartementalMenuManager.ScreenScale ));
            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration,RectTr.Find("PinSquare") as RectTransform, new Vector2(48, 48)*DepartementalMenuManager.ScreenScale));

            lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration,RectTr.Find("Text") as RectTransform, new Vector2(31,0)*DepartementalMenuManager.ScreenScale));
            lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration,RectTr.Find("Text") as RectTransform, new Vector2(160, 50)*DepartementalMenuManager.ScreenScale));  
        }
        
        // Every animation in the group uses the same duration and runs together.
        yield return lGrp.DoAnimation();
    }
}
