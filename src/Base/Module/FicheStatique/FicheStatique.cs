/*
 * Shows static HTML content as a card docked over its whole parent. Init places and sizes the
 * RectTransform and creates an HTMLCreator under it; OnOpen puts the linked map object in mode 1
 * and waits until the HTML stored under the html data key has been built. OnClose slides the card
 * 500 units left over 0.2 s, returns the map object to mode 0, and destroys both the HTML object
 * and the card. Init must run first, because the other two methods read CurrentData, RectTr and
 * htmlCreator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FicheStatique : MonoBehaviour, IMenu<FicheStatiqueStyle, FicheStatiqueData>
{
    private HTMLCreator htmlCreator;

    public DataNode CurrentData { get; set; }

    public RectTransform RectTr { get; set; }
    public bool IsPopup { get { return false; } }
    public bool IsSelected { get; set; }

    public void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        // Calling Init again with the node already shown returns at once, so no second HTMLCreator
        // is made.
        if (pData == CurrentData)
            return;
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        RectTr.offsetMin = Vector3.zero;
        RectTr.offsetMax = Vector3.zero;
        RectTr.localScale = Vector3.one;

        // Zero offsets stretch the card to the parent's anchors; the height is then forced to 920
        // units on the vertical axis.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 920);

        htmlCreator = HTMLCreator.Create(RectTr);
    }

    public IEnumerator OnOpen()
    {
        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(1);
        }
        yield return htmlCreator.Init(CurrentData.ContentNode[FicheStatiqueData.HTML.Value], false);
    }

    public IEnumerator OnClose()
    {
        float startTime = Time.time;
        float time = 0;
        while (time < 1)
        {
            time = (Time.time - startTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), time);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), time);
            yield return null;
        }
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);

        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(0);
        }

        if (htmlCreator != null)
            GameObject.Destroy(htmlCreator.gameObject);
        if (gameObject != null)
            GameObject.Destroy(gameObject);
        yield return null;
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
