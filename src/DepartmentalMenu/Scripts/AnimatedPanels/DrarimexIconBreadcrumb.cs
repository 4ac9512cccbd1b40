/*
 * Displays one breadcrumb entry: a colored icon, the node's name and an arrow button that goes to
 * the parent URL when the arrow is turned 180 degrees. Init styles it from the given Style, and in
 * a parent 308 × ScreenScale wide it turns the arrow and wraps the text. Resize animates the text,
 * arrow and icon sizes, the layout spacing and the arrow rotation. It picks the layout from the
 * target width, and the wrapping and arrow direction from the sign of the target height. OnOpen
 * fades the entry in; OnClose fades it out and then destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DrarimexIconBreadcrumb : MonoBehaviour, IMenu<DrarimexIconBreadcrumbStyle, DrarimexIconBreadcrumbData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    private Text nameTxt;
    private RectTransform iconBg;
    private RectTransform arrow;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);

        // SetParent has already run, so the arrow is hidden only when this entry is the parent's
        // first and only child; every later entry shows one.
        RectTr.Find("Arrow").gameObject.SetActive(pParent.childCount != 1);

        nameTxt = GetComponentInChildren<Text>();
        nameTxt.text = CurrentData.Name;
        nameTxt.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, nameTxt.preferredWidth + 5);

        iconBg = RectTr.Find("IconBg").GetComponent<RectTransform>();
        iconBg.GetComponent<Image>().color = pStyle.GetColor(DrarimexIconBreadcrumbStyle.color);
        RectTr.Find("IconBg/Icon").GetComponent<Image>().sprite = pStyle.GetSprite(DrarimexIconBreadcrumbStyle.icon);
        arrow = RectTr.Find("Arrow").GetComponent<RectTransform>();
        arrow.GetComponent<Image>().sprite = pStyle.GetSprite(DrarimexIconBreadcrumbStyle.arrow);
        arrow.GetComponent<Button>().onClick.AddListener(OnArrowClicked);

        // If is capitale : ICon is on the rigth of the text
        if (pParent is RectTransform)
        {
            // The turned arrow is what enables navigation in OnArrowClicked.
            if ((pParent as RectTransform).rect.size.x == 308 * DepartementalMenuManager.ScreenScale)
            {
                // Inverse icon
                arrow.eulerAngles = new Vector3(0, 0, 180);

                // Nothing overlap for large text (hack but Text.HorizontalWrapMode.Overflow doesn't work)
                nameTxt.horizontalOverflow = HorizontalWrapMode.Wrap;
                nameTxt.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 200 * DepartementalMenuManager.ScreenScale);
            }
        }
    }

    private void OnArrowClicked()
    {
        // Acts only while the arrow is turned. It drops the last URL segment, so "a/b/c" leads to
        // "a/b".
        if (arrow.eulerAngles.z != 0)
        {
            string name = CurrentData.Url;
            name = name.Substring(0, name.LastIndexOf('/'));
            BaseApplication.GetInstance().MenuMgr.NavigateTo(name);
        }
    }

    #region Animations

    /// <summary>
    /// Fades in to full alpha over 0.15 s.
    /// </summary>
    public IEnumerator OnOpen()
    {
        UIAnim_Group lGroup = new UIAnim_Group();
        lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(RectTr, 0.15f, 1, false));

        yield return lGroup.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        UIAnim_Group lGroup = new UIAnim_Group();
        lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(RectTr, 0.15f, 0, false));

        yield return lGroup.DoAnimation();

        try
        {
            Destroy(gameObject);
        }
        catch { }
    }

    public void Select(DataNode pNode) { }
    public void Deselect(DataNode pNode) { }

    #endregion

    #region Dynamic Ui

    /// <summary>
    /// A negative targetSize.y wraps the text and turns the arrow to 180; zero or positive lets the
    /// text overflow and sets the arrow to 0. Width 57 × ScreenScale shrinks the text width to 0
    /// but keeps the icon and arrow. Width 0 shrinks all three widths and the spacing to 0. Any
    /// other width shows the text at its preferred width plus 5, or at 200 × ScreenScale when y is
    /// not positive.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lGroup = new UIAnim_Group();
        RectTr.gameObject.SetActive(true);

        // Text height used in every case below.
        var textHeight = Mathf.RoundToInt(60 * DepartementalMenuManager.ScreenScale);
        lGroup.AddAnimation(new UIAnim_CallAction(() =>
        {
            if (targetSize.y < 0)
            {
                nameTxt.horizontalOverflow = HorizontalWrapMode.Wrap;
            }
            else
            {
                nameTxt.horizontalOverflow = HorizontalWrapMode.Overflow;
            }
        }, false, 0.075f));

        // Normal size, update text, icon and arrow position and size
        if (targetSize.x == 57 * DepartementalMenuManager.ScreenScale)
        {
            // Only the text collapses; the icon stays 57 × 57 and the arrow 24 × 24.
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, nameTxt.rectTransform, new Vector2(0, textHeight), InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, arrow, new Vector2(24, 24) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, iconBg, new Vector2(57, 57) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_CallAction(() => GetComponent<HorizontalLayoutGroup>().spacing = 5, false, 0.075f));
            lGroup.AddAnimation(new UIAnim_Rotation(0.15f, arrow, new Vector3(0f, 0f, targetSize.y < 0 ? 180 : 0), InterpolationType.Lerp, 0));
        }
        // Small size, hidden
        else if (targetSize.x == 0)
        {
            // Widths go to 0 but heights are kept, so the entry takes no horizontal room.
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, nameTxt.rectTransform, new Vector2(0, textHeight), InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, arrow, new Vector2(0, 24) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, iconBg, new Vector2(0, 57) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_CallAction(() => GetComponent<HorizontalLayoutGroup>().spacing = 0, false, 0.075f));
            lGroup.AddAnimation(new UIAnim_Rotation(0.15f, arrow, new Vector3(0f, 0f, targetSize.y < 0 ? 180 : 0), InterpolationType.Lerp, 0));
        }
        // Dépliable, update text, icon and arrow position and size
        else
        {
            if (targetSize.y > 0)
            {
                lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, nameTxt.rectTransform, new Vector2(nameTxt.preferredWidth + 5, textHeight), InterpolationType.Lerp, 0, true, true));
            }
            else
            {
                // Same 200 × ScreenScale width that Init uses for wrapped text in a 308-wide
                // parent.
                lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, nameTxt.rectTransform, new Vector2(200 * DepartementalMenuManager.ScreenScale, textHeight), InterpolationType.Lerp, 0, true, true));
            }
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, arrow, new Vector2(24, 24) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_ChangeSize(0.15f, iconBg, new Vector2(57, 57) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroup.AddAnimation(new UIAnim_CallAction(() => GetComponent<HorizontalLayoutGroup>().spacing = 5, false, 0.075f));
            lGroup.AddAnimation(new UIAnim_Rotation(0.15f, arrow, new Vector3(0f, 0f, targetSize.y < 0 ? 180 : 0), InterpolationType.Lerp, 0));
        }

        yield return lGroup.DoAnimation();
    }

    #endregion
}
