/*
 * Shows a PDF as a pre-rendered JPEG sprite in a popup. Init takes the data node's "pdf" entry,
 * replaces '%' with '_' and ".pdf" with ".jpg" (e.g. "a%20b.pdf" becomes "a_20b.jpg"), and loads
 * that name through MediaManager. If no sprite comes back, it logs and destroys itself. Otherwise
 * it wires a hidden close button and collapses to zero, so OnOpen can grow it to a fixed 1920 x
 * 1080 with Hermite easing over 0.3 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class PDFViewerStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "PDFViewer";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Breadcrumb;
    }

    public PDFViewerStyle(string name, InfosType type, string desc) :
        base(name, type, desc, null)
    {
    }
}

public class PDFViewerData : InfosEnum
{
    /// <summary>
    /// Data key naming the PDF path that PDFViewer.Init reads.
    /// </summary>
    public static PDFViewerData pdf = new PDFViewerData("pdf", InfosType.String, "Pdf à afficher" );

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "PDFViewer";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public PDFViewerData(string name, InfosType type, string desc) :
        base(name, type, desc, null)
    {
    }
   
}

public class PDFViewer : MonoBehaviour, IMenu< PDFViewerStyle , PDFViewerData>
{
    public RectTransform RectTr { get; set; }

    const float openDuration = 0.3f;

    /// <summary>
    /// Fixed target size for OnOpen, independent of the screen size.
    /// </summary>
    Vector2 size = new Vector2( 1920 , 1080);

    public DataNode CurrentData { get; set; }


    public bool IsPopup { get { return true; } }

    public bool IsSelected { get; set; }

    private Texture2D m_Texture;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {


        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTr.offsetMax = RectTr.offsetMin = Vector3.zero;

        CurrentData = pDesc;

        // The cast assumes the "pdf" entry holds a string.
        Sprite media = MediaManager.GetInstance().GetSprite(((string)(pDesc.ContentNode[PDFViewerData.pdf.Value])).Replace('%' , '_').Replace(".pdf" ,".jpg"), FilterMode.Bilinear, TextureWrapMode.Clamp);

        if (media == null)
        {
            Debug.LogError("FileNotFound" + (string)(pDesc.ContentNode[PDFViewerData.pdf.Value]));
            // OnClose destroys the object, so the viewer must not be used after a failed Init.
            StartCoroutine(OnClose());
            return;
        }

        (transform.Find("Viewer/Content")).GetComponent<Image>().sprite = media;

        (transform.Find("HiddenCloseButton")).GetComponent<Button>().onClick.AddListener(delegate
        {
            Destroy(gameObject);
        });

        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0.0f);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);

    }

    public IEnumerator OnOpen()
    {
        float startTime = Time.time;
        float elapsedTime = 0.0f;
        while (elapsedTime < 1.0f)
        {
            // Elapsed time as a fraction of openDuration. The final frame can exceed 1, so the
            // size is snapped afterwards.
            elapsedTime = (Time.time - startTime) / openDuration;
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathfx.Hermite(0.0f, size.x, elapsedTime));
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathfx.Hermite(0.0f, size.y, elapsedTime));
            yield return null;
        }
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }

    public IEnumerator OnClose()
    {
        GameObject.Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Select and Deselect do nothing here.
    /// </summary>
    public void Select(DataNode pNode )
    {
    }


    public void Deselect(DataNode pNode )
    {
    }
}
