/*
 * Shows one breadcrumb entry for a DataNode. Init fills an existing prefab from a Style (icon,
 * colours, label text, text style and padding), parents it at zero scale, and wires its button to
 * navigate to the node's Url. The IMenu OnOpen coroutine then scales it from 0 to 1 over 0.15 s.
 * The explicitly implemented interface OnClose scales it back to 0 over 0.1 s and destroys the
 * GameObject. Init must run before either coroutine, because both use RectTr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EvlalinBreadcrumb : MonoBehaviour, IMenu<EvlalinBreadcrumbStyle, EvlalinBreadcrumbData>
{
    public RectTransform RectTr { get; set; }

    public DataNode CurrentData { get; set; }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        CurrentData = pDesc;
        RectTr = GetComponent<RectTransform>();

        // Requires a direct child named "Icon" carrying an Image, plus a Text and a Button
        // somewhere below the root.
        RectTr.transform.Find("Icon").GetComponent<Image>().sprite = pStyle.GetSprite(EvlalinBreadcrumbStyle.Icon);
        RectTr.transform.Find("Icon").GetComponent<Image>().color = pStyle.GetColor(EvlalinBreadcrumbStyle.IconColor);

        Text lText = RectTr.GetComponentInChildren<Text>();
        lText.text = CurrentData.Name;
        lText.color = pStyle.GetColor(EvlalinBreadcrumbStyle.TextColor);

        // The breadcrumb style stores only a style name, which Style.GetStyle resolves. When that
        // lookup gives null, the label keeps its prefab text settings.
        Style lTextStyle = Style.GetStyle(pStyle.GetString(EvlalinBreadcrumbStyle.TextStyle));
        if (lTextStyle != null)
        {
            lTextStyle.ApplyOnText(lText, false);
        }

        // Padding is read as left, top, right, bottom. For example, (10, 5, 20, 8) gives offsetMin
        // (10, 8) and offsetMax (-20, -5).
        Vector4 lPadding = pStyle.GetVec4(EvlalinBreadcrumbStyle.TextPadding);
        lText.rectTransform.offsetMin = new Vector2(lPadding.x, lPadding.w);
        lText.rectTransform.offsetMax = new Vector2(-lPadding.z, -lPadding.y);

        RectTr.SetParent(pParent);
        RectTr.anchoredPosition = Vector3.zero;
        // Zero scale keeps the entry invisible until OnOpen animates it in.
        RectTr.localScale = Vector3.zero;

        // The lambda reads CurrentData at click time, so replacing CurrentData later changes the
        // navigation target.
        GetComponentInChildren<Button>().onClick.AddListener(() => { BaseApplication.GetInstance().MenuMgr.NavigateTo(CurrentData.Url); });
        GetComponent<Image>().color = pStyle.GetColor(EvlalinBreadcrumbStyle.BackgroundColor);
    }

    public bool IsSelected { get; set; }

    public bool IsPopup
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// This public OnClose does nothing. The animated close is the explicit interface method below,
    /// which is reachable only through an IMenu reference.
    /// </summary>
    public void OnClose()
    {
    }

    public IEnumerator OnOpen()
    {
        RectTr.localScale = Vector3.zero;
        float lStartTime = Time.time;
        float lTime = 0;
        float duration = 0.15f;

        // lTime is normalised progress and passes 1 on the last frame, so the scale is pinned to
        // exactly one after the loop.
        while (lTime <= 1)
        {
            lTime = (Time.time - lStartTime) / duration;
            RectTr.localScale = Mathfx.Hermite(Vector3.zero, Vector3.one, lTime);
            yield return null;
        }

        RectTr.localScale = Vector3.one;
    }

    IEnumerator IMenu<EvlalinBreadcrumbStyle, EvlalinBreadcrumbData>.OnClose()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        float duration = 0.1f;

        while (lTime <= 1)
        {
            lTime = (Time.time - lStartTime) / duration;
            RectTr.localScale = Mathfx.Hermite(Vector3.one, Vector3.zero, lTime);
            yield return null;
        }
        RectTr.localScale = Vector3.zero;
        if (this.gameObject != null)
            Destroy(this.gameObject);
    }

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {

    }
}
