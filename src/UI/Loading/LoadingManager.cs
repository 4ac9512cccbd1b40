/*
 * Drives a static loading screen. SetInfo, SetMainCompletion and SetSecondCompletion each go
 * through Show, which builds the canvas on first use and activates it, then update one widget.
 * Close only deactivates the canvas, so the same objects come back on the next setter call.
 */
using UnityEngine;
using UnityEngine.UI;

// Ecran de chargement : fond (Splash), logo, texte d'information et deux barres de progression, au-dessus de tout.
public class LoadingManager
{
    public static bool isDownloading;

    /// <summary>
    /// This stays null until the first Show. Unity also reports a destroyed object as null, and
    /// Show then builds a new screen.
    /// </summary>
    private static GameObject mCanvas;
    private static Text mInfo;
    private static Slider mMainCompletion;
    private static Slider mSecondCompletion;

    public static void SetInfo(string pMessage)
    {
        Show();
        mInfo.text = pMessage;
    }

    public static void SetMainCompletion(float pCompletion)
    {
        Show();
        mMainCompletion.value = pCompletion;
    }

    public static void SetSecondCompletion(float pCompletion)
    {
        Show();
        mSecondCompletion.value = pCompletion;
    }

    public static void Close()
    {
        // Calling Close before any setter does nothing and creates no canvas.
        if (mCanvas != null)
        {
            mCanvas.SetActive(false);
        }
    }

    private static void Show()
    {
        if (mCanvas == null)
        {
            Create();
        }
        mCanvas.SetActive(true);
    }

    private static void Create()
    {
        mCanvas = new GameObject("LoadingManager");
        Canvas lCanvas = mCanvas.AddComponent<Canvas>();
        lCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // Order 1000 draws this canvas over overlay canvases that have a lower sorting order.
        lCanvas.sortingOrder = 1000;
        Object.DontDestroyOnLoad(mCanvas);

        CreateImage(LoadingManagerStyle.Splash, Vector2.zero, Vector2.one);
        CreateImage(LoadingManagerStyle.LogoLoading, new Vector2(0.4f, 0.5f), new Vector2(0.6f, 0.8f));

        mInfo = CreateChild("Info", new Vector2(0.1f, 0.35f), new Vector2(0.9f, 0.45f)).AddComponent<Text>();
        mInfo.alignment = TextAnchor.MiddleCenter;
        mInfo.fontSize = 32;
        mMainCompletion = CreateSlider("MainCompletion", new Vector2(0.2f, 0.28f), new Vector2(0.8f, 0.3f));
        // The bars sit at 28-30 % and 24-26 % of the screen height, both spanning 20 % to 80 % of
        // its width.
        mSecondCompletion = CreateSlider("SecondCompletion", new Vector2(0.2f, 0.24f), new Vector2(0.8f, 0.26f));
    }

    private static Slider CreateSlider(string pName, Vector2 pAnchorMin, Vector2 pAnchorMax)
    {
        Slider lSlider = CreateChild(pName, pAnchorMin, pAnchorMax).AddComponent<Slider>();
        GameObject lFill = new GameObject("Fill", typeof(RectTransform));
        RectTransform lFillRT = lFill.GetComponent<RectTransform>();
        lFillRT.SetParent(lSlider.transform, false);
        // The Slider places its fill through the fill's anchors, from value over its default 0 to
        // 1 range; for example, 0.5 fills half. The zero size makes the fill match those anchors.
        lFillRT.sizeDelta = Vector2.zero;
        lFill.AddComponent<Image>();
        lSlider.fillRect = lFillRT;
        return lSlider;
    }

    // Les images doivent porter le nom donné par le style (Splash.png, LoadingLogo.png) dans le dossier des médias.
    private static void CreateImage(LoadingManagerStyle pStyle, Vector2 pAnchorMin, Vector2 pAnchorMax)
    {
        Image lImage = CreateChild(pStyle.Value, pAnchorMin, pAnchorMax).AddComponent<Image>();
        // The path is MediaFolder and the style value joined with no separator, so MediaFolder
        // must end with one.
        lImage.sprite = TexturesUtils.SpriteFromFile(MediaManager.GetInstance().MediaFolder + pStyle.Value);
    }

    private static GameObject CreateChild(string pName, Vector2 pAnchorMin, Vector2 pAnchorMax)
    {
        GameObject lGo = new GameObject(pName, typeof(RectTransform));
        RectTransform lRT = lGo.GetComponent<RectTransform>();
        lRT.SetParent(mCanvas.transform, false);
        lRT.anchorMin = pAnchorMin;
        lRT.anchorMax = pAnchorMax;
        // Zero offsets make the child fill exactly its anchor rectangle, so each position is a
        // fraction of the screen.
        lRT.offsetMin = Vector2.zero;
        lRT.offsetMax = Vector2.zero;
        return lGo;
    }
}
