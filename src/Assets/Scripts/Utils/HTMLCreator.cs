/*
 * Builds a Unity UI page from an HTML-like string. HTMLParser turns the text into an HTMLNode
 * tree, and a coroutine then walks the tree, instantiating a prefab for each recognised node under
 * the table and styling and sizing it from its attributes. Rows and cells recurse through
 * RecursiveHTML. Text folds its children into rich text, and slideshows build their children
 * directly. While building, image textures and video URLs are collected next to the indices given
 * to their FullScreenSlideshowScript, and at the end they are handed to a FullScreenImages viewer.
 * Create must run before Init, because Init reads the RectTransform that Create stores.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine;
using TMPro;

public class HTMLCreator : MonoBehaviour
{
    [Header("Table")]
    public GameObject table;

    [Header("Prefabs")]
    public GameObject tr;
    public GameObject td;
    public GameObject p;
    public GameObject img;
    public GameObject video;
    public GameObject slideshow;

    [Header("Objects")]
    public RectTransform closeButton;
    public GameObject scrollbarHandle, scrollbarBackground;
    /// <summary>
    /// Holds the progress bar that CreateHTMLPage finds by path, and is destroyed once the page is
    /// built.
    /// </summary>
    public GameObject Loading;

    [HideInInspector]
    public FullScreenImages fullScreenSlideshow;
    [HideInInspector]
    public int nbOfVideos;
    /// <summary>
    /// Next index handed to an image's or a video's FullScreenSlideshowScript; ApplyNoslideshow
    /// decrements it when it takes the item back out of images or videos.
    /// </summary>
    private int index, indexVideo;
    /// <summary>
    /// Media handed to the full-screen viewer at the end of CreateHTMLPage; an image that fails to
    /// load still adds a white texture, so its entry is kept.
    /// </summary>
    private List<Texture2D> images = new List<Texture2D>();
    private List<string> videos = new List<string>();
    /// <summary>
    /// Progress counters: actualChildren starts at 1 to match the parser's count, which includes
    /// the root, and rises once for each node built by RecursiveHTML.
    /// </summary>
    private int actualChildren = 1, nbChildren;
    private Image mainBar;
    /// <summary>
    /// Tags rendered as text; InstantiatePrefab matches them as substrings of the node's tag.
    /// </summary>
    private string[] textTags = { "p", "h1", "h2", "h3", "h4", "h5", "h6" };

    /// <summary>
    /// Loads the HTMLCreator prefab from Resources and places it under the same parent as the given
    /// zone. It copies the zone's anchors, offsets and position, so the page covers the same area.
    /// </summary>
    public static HTMLCreator Create(RectTransform pZoneToDisplay)
    {
        HTMLCreator lCreatorObj = Instantiate(Resources.Load<GameObject>("HTMLCreator")).GetComponent<HTMLCreator>();
        lCreatorObj.RectTr = lCreatorObj.GetComponent<RectTransform>();
        lCreatorObj.RectTr.SetParent(pZoneToDisplay.parent);

        lCreatorObj.RectTr.anchorMin = pZoneToDisplay.anchorMin;
        lCreatorObj.RectTr.anchorMax = pZoneToDisplay.anchorMax;
        lCreatorObj.RectTr.offsetMin = pZoneToDisplay.offsetMin;
        lCreatorObj.RectTr.offsetMax = pZoneToDisplay.offsetMax;
        lCreatorObj.RectTr.anchoredPosition3D = pZoneToDisplay.anchoredPosition3D;

        return lCreatorObj;
    }

    /// <summary>
    /// Set only by Create; Init reads its width to place the close button.
    /// </summary>
    private RectTransform RectTr = null;
    public event System.EventHandler<System.EventArgs> OnClose;
    /// <summary>
    /// Builds the page, then shows or hides the close button and moves it right by the page width
    /// minus 50 units; a click raises OnClose with null arguments.
    /// </summary>
    public IEnumerator Init(string html, bool activeCloseButton)
    {
        yield return CreateHTMLPage(html);

        closeButton.gameObject.SetActive(activeCloseButton);
        closeButton.position += Vector3.right * (RectTr.sizeDelta.x - 50);
        closeButton.GetComponent<Button>().onClick.AddListener(delegate { OnClose?.Invoke(this, null); });
    }

    /// <summary>
    /// Parses the HTML and styles the table from the root node, then builds each top-level child in
    /// turn, waiting for one subtree's coroutine to finish before starting the next.
    /// </summary>
    public IEnumerator CreateHTMLPage(string html)
    {
        HTMLNode root = null;
        using (StringReader file = new StringReader(html))
        {
            root = HTMLParser.Parse(file, out nbChildren);
        }
        // On a failed parse the coroutine stops before the loading bar is looked up, so Loading
        // stays and nothing is built.
        if (root == null)
        {
            Debug.LogError("HTML Parse failed, root is null.");
            yield break;
        }

        mainBar = Loading.transform.Find("MainBar/MainBarCompletion").GetComponent<Image>();
        // The table takes this object's size first, so the percentage widths of its children
        // resolve against it.
        table.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
        ApplyStyle(root, table);
        ApplyWidth(root, table);
        ApplyPadding(root, table);
        ApplySpacing(root, table);

        foreach (HTMLNode child in root.children)
        {
            yield return StartCoroutine(RecursiveHTML(child, table));
        }

        // The table's vertical layout is switched on only after every child exists.
        table.GetComponent<VerticalLayoutGroup>().enabled = true;

        // The viewer receives images and videos in the order they were built.
        fullScreenSlideshow = FullScreenImages.CreateFullScreenImages();
        fullScreenSlideshow.SetItems(videos, images);
        fullScreenSlideshow.gameObject.SetActive(false);

        Destroy(Loading);

        table.transform.position += Vector3.right * 1920f;

        yield break;
    }

    /// <summary>
    /// Builds one node, and for rows and cells only its children as well, depth-first, advancing
    /// the loading bar once per node. Example: with nbChildren 11, the first node built takes
    /// actualChildren to 2 and the bar to 2/11.
    /// </summary>
    IEnumerator RecursiveHTML(HTMLNode node, GameObject parent)
    {
        GameObject g = InstantiatePrefab(node, parent);
        actualChildren++;
        mainBar.fillAmount = (float)actualChildren / nbChildren;

        if (node.tag == "tr" || node.tag == "td")
        {
            foreach (HTMLNode child in node.children)
            {
                yield return StartCoroutine(RecursiveHTML(child, g));
            }
        }

        // One frame passes after the subtree is built before a row's horizontal layout is turned
        // on.
        yield return null;

        if (node.tag == "tr")
        {
            g.GetComponent<HorizontalLayoutGroup>().enabled = true;
        }
    }

    /// <summary>
    /// Chooses the builder by tag. The text test is a substring match, so any tag containing p or
    /// h1 to h6, such as span or pre, becomes text. Unknown tags return null and build nothing.
    /// </summary>
    GameObject InstantiatePrefab(HTMLNode node, GameObject parent)
    {
        if (node.tag == "tr")
        {
            return InstantiateTr(node, parent);
        }
        else if (node.tag == "td")
        {
            return InstantiateTd(node, parent);
        }
        else if (textTags.Any(node.tag.Contains))
        {
            return InstantiateText(node, parent);
        }
        else if (node.tag == "img")
        {
            return InstantiateImg(node, parent);
        }
        else if (node.tag == "video")
        {
            return InstantiateVideo(node, parent);
        }
        else if (node.tag == "qr")
        {
            return InstantiateQR(node, parent);
        }
        else if (node.tag == "slideshow")
        {
            return InstantiateSlideshow(node, parent);
        }

        return null;
    }

    /// <summary>
    /// Builds a slideshow container, then builds each child directly through InstantiatePrefab,
    /// which leaves the loading bar unchanged. Each child needs a RawImage with a texture on its
    /// first child, as img and qr have. The child is sized to that texture, then centred and given
    /// the slideshow's own size.
    /// </summary>
    GameObject InstantiateSlideshow(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(slideshow, parent.transform);

        HorizontalOrVerticalLayoutGroup parentHorizontalOrVerticalLayout = g.transform.parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
        // Stops the parent layout from driving child size, so the width and height set below are
        // kept; the image, video and QR builders do the same.
        if (parentHorizontalOrVerticalLayout != null)
        {
            parentHorizontalOrVerticalLayout.childControlHeight = false;
            parentHorizontalOrVerticalLayout.childControlWidth = false;
        }

        ApplyStyle(node, g);
        ApplyWidth(node, g);
        ApplyHeight(node, g);

        GameObject childGo;
        foreach (HTMLNode child in node.children)
        {
            childGo = InstantiatePrefab(child, g);
            ComputeImgSize(childGo, childGo.transform.GetChild(0).GetComponent<RawImage>().texture.width, childGo.transform.GetChild(0).GetComponent<RawImage>().texture.height);
            childGo.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            childGo.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            childGo.GetComponent<RectTransform>().sizeDelta = g.GetComponent<RectTransform>().sizeDelta;
        }

        return g;
    }

    /// <summary>
    /// A row fills its parent's inner width unless it has a width. SetTdRatios fills in its cells'
    /// missing widths before RecursiveHTML builds those cells.
    /// </summary>
    GameObject InstantiateTr(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(tr, parent.transform);
        ApplyStyle(node, g);
        ApplyWidth(node, g, true);
        ApplyPadding(node, g);
        ApplySpacing(node, g);
        ApplyHref(node, g);
        SetTdRatios(node);
        return g;
    }
    GameObject InstantiateTd(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(td, parent.transform);
        ApplyStyle(node, g);
        ApplyWidth(node, g);
        ApplyPadding(node, g);
        ApplySpacing(node, g);
        ApplyHref(node, g);

        return g;
    }
    /// <summary>
    /// Draws a QR code for the link attribute into the image prefab; without a link, the prefab's
    /// own texture is kept. The prefab's button is removed and raycasts are turned off, so the code
    /// has no click behaviour unless href adds a button.
    /// </summary>
    GameObject InstantiateQR(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(img, parent.transform);

        string link;
        if (node.parameters.TryGetValue("link", out link))
        {
            g.transform.GetChild(0).GetComponent<RawImage>().texture = Utils.StringToQRCode(link, Color.white, Color.black).texture;
        }

        HorizontalOrVerticalLayoutGroup parentHorizontalOrVerticalLayout = g.transform.parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (parentHorizontalOrVerticalLayout != null)
        {
            parentHorizontalOrVerticalLayout.childControlHeight = false;
            parentHorizontalOrVerticalLayout.childControlWidth = false;
        }

        try
        {
            Destroy(g.GetComponentInChildren<Button>());
        }
        catch (NullReferenceException)
        { }

        g.GetComponentInChildren<RawImage>().raycastTarget = false;

        ApplyStyle(node, g);
        ApplyWidth(node, g);
        ApplyHeight(node, g);
        ApplyHref(node, g);
        // Sizing runs last because it reads the width and height set just above.
        ComputeImgSize(g, g.transform.GetChild(0).GetComponent<RawImage>().texture.width, g.transform.GetChild(0).GetComponent<RawImage>().texture.height);

        return g;
    }
    /// <summary>
    /// Gives the video the next video index and styles it with htmlvideo unless a style is given.
    /// It is sized from dimensions read from its URL, falling back to 1280x720.
    /// </summary>
    GameObject InstantiateVideo(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(video, parent.transform);

        FullScreenSlideshowScript fss = g.GetComponent<FullScreenSlideshowScript>();
        if (fss != null)
        {
            fss.index = indexVideo;
            fss.daddy = this;
            indexVideo++;
        }

        HorizontalOrVerticalLayoutGroup parentHorizontalOrVerticalLayout = parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (parentHorizontalOrVerticalLayout != null)
        {
            parentHorizontalOrVerticalLayout.childControlHeight = false;
            parentHorizontalOrVerticalLayout.childControlWidth = false;
        }

        ApplyStyle(node, g, "htmlvideo");
        // Loading must come before ApplyNoslideshow, which removes the URL this call adds.
        ApplySrcVid(node, g);
        ApplyNoslideshow(node, g);
        ApplyAlt(node, g);
        ApplyWidth(node, g);
        ApplyHeight(node, g);
        ApplyHref(node, g);
        var videoSize = GetVideoSize(g.GetComponentInChildren<VideoPlayer>().url);
        ComputeImgSize(g, videoSize.x, videoSize.y, true);

        return g;
    }
    /// <summary>
    /// The texture is loaded and registered before noslideshow can unregister it, and
    /// ComputeImgSize runs last, on the texture's pixel size.
    /// </summary>
    GameObject InstantiateImg(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(img, parent.transform);

        // Example: images A, B with noslideshow, and C get indices 0, 1 and 1, and images ends as
        // A, C, so C's index still matches its position.
        FullScreenSlideshowScript fss = g.transform.GetChild(0).GetComponent<FullScreenSlideshowScript>();
        if (fss != null)
        {
            fss.index = index;
            fss.daddy = this;
            index++;
        }

        HorizontalOrVerticalLayoutGroup parentHorizontalOrVerticalLayout = parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (parentHorizontalOrVerticalLayout != null)
        {
            parentHorizontalOrVerticalLayout.childControlHeight = false;
            parentHorizontalOrVerticalLayout.childControlWidth = false;
        }

        ApplyStyle(node, g);
        ApplySrcImg(node, g);
        ApplyNoslideshow(node, g);
        ApplyAlt(node, g);
        ApplyWidth(node, g);
        ApplyHeight(node, g);
        ApplyHref(node, g);
        ComputeImgSize(g, g.transform.GetChild(0).GetComponent<RawImage>().texture.width, g.transform.GetChild(0).GetComponent<RawImage>().texture.height);

        return g;
    }
    /// <summary>
    /// Fills a text prefab with the node's inner text, keeping nested tags as rich-text tags.
    /// </summary>
    GameObject InstantiateText(HTMLNode node, GameObject parent)
    {
        GameObject g = Instantiate(p, parent.transform);
        ApplyStyle(node, g);
        ApplyWidth(node, g);
        ApplyHref(node, g);

        g.GetComponent<TextMeshProUGUI>().text = GetContentText(node);
        return g;
    }

    /// <summary>
    /// A style attribute wins; otherwise the style is looked up by tagName when one is given, else
    /// by the node's tag.
    /// </summary>
    void ApplyStyle(HTMLNode node, GameObject pGameObj, string tagName = null)
    {
        Style style;

        string styleName;
        if (node.parameters.TryGetValue("style", out styleName))
            style = Style.GetStyle(styleName);
        else
            style = Style.GetStyle(tagName ?? node.tag);

        style.Apply(pGameObj, false);
    }

    /// <summary>
    /// compute the width of the component (in pixels or percentage)
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplyWidth(HTMLNode node, GameObject o, bool ApplyParentByDefault = false)
    {
        string value;
        if (node.parameters.TryGetValue("width", out value))
        {
            // A value ending in % is a share of the parent's inner size from GetParentSize; any
            // other value is pixels. Example: width="50%" under a 1000-wide parent with horizontal
            // padding 40 and a horizontal layout of three children spaced 10 gives (1000 - 40 -
            // 20) * 0.5 = 470.
            float w = float.Parse(value.Replace("%", ""));
            if (value.Contains("%"))
            {
                o.GetComponent<RectTransform>().sizeDelta = new Vector2((w / 100) * GetParentSize(node, o).x, o.GetComponent<RectTransform>().sizeDelta.y);
            }
            else
            {
                o.GetComponent<RectTransform>().sizeDelta = new Vector2(w, o.GetComponent<RectTransform>().sizeDelta.y);
            }
        }
        else
        {
            // Without a width, a caller asking for the parent default gets the parent's inner
            // width and a height of 0.
            if (ApplyParentByDefault)
                o.GetComponent<RectTransform>().sizeDelta = new Vector2(GetParentSize(node, o).x, 0);
        }
    }

    /// <summary>
    /// Compute the height of the component (in pixels only)
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplyHeight(HTMLNode node, GameObject o)
    {
        string value;
        if (node.parameters.ContainsKey("height") && node.parameters.TryGetValue("height", out value))
        {
            // Pixels only: a value containing % makes float.Parse throw.
            float h = float.Parse(value);
            o.GetComponent<RectTransform>().sizeDelta = new Vector2(o.GetComponent<RectTransform>().sizeDelta.x, h);
        }
    }

    /// <summary>
    /// Add an image to the scene from a .png
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplySrcImg(HTMLNode node, GameObject o)
    {
        string value;
        if (node.parameters.TryGetValue("src", out value))
        {
            // The image sits on the prefab's first child.
            RawImage img = o.transform.GetChild(0).GetComponent<RawImage>();
            try
            {
                // Get Texture

                img.texture = MediaManager.GetInstance().GetTexture(value, FilterMode.Bilinear);
                if (img.texture == null) throw new FileNotFoundException(value);
                images.Add((Texture2D)img.texture);
            }
            catch
            {
                // Any load failure falls back to a white texture, which is still added to images,
                // so it keeps a slot in the viewer.
                Debug.Log("HTMLCreator : Couldn't load sprite " + value + ".");
                img.texture = Texture2D.whiteTexture;
                images.Add((Texture2D)img.texture);
                
            }
            
        }
    }

    /// <summary>
    /// Add a video to the scene from a .mp4
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplySrcVid(HTMLNode node, GameObject o)
    {
        string value;
        if (node.parameters.TryGetValue("src", out value))
        {
            // A loaded URL is added to videos and counted in nbOfVideos. On failure neither
            // happens, and the player shows the white sprite instead.
            VideoPlayer videoPlayer = o.transform.GetChild(0).GetComponent<VideoPlayer>();
            try
            {
                //Get URL
                videoPlayer.url = MediaManager.GetInstance().GetVideo(value);
                // Sets the player up for looping, silent playback and hooks the prepare callback.
                videoPlayer.GetComponent<HTMLUIVideoPlayer>().Init();
                videos.Add(videoPlayer.url);
                nbOfVideos++;
            }
            catch
            {
                Debug.Log("HTMLCreator : Couldn't load video " + value + ".");
                videoPlayer.GetComponent<RawImage>().texture = Resources.Load<Sprite>("WhiteSprite").texture;
            }
            
        }
    }

    /// <summary>
    /// sets the alt of an image or a video
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplyAlt(HTMLNode node, GameObject o)
    {
        string value;
        // The alt text goes to the FullScreenSlideshowScript under the widget, with the altstyle
        // style when one is given, else null.
        if (node.parameters.TryGetValue("alt", out value))
        {
            string styleName;
            if (node.parameters.TryGetValue("altstyle", out styleName))
            {
                o.GetComponentInChildren<FullScreenSlideshowScript>().setAlt(value, Style.GetStyle(styleName));
            }
            else
            {
                o.GetComponentInChildren<FullScreenSlideshowScript>().setAlt(value, null);
            }


        }
    }

    /// <summary>
    /// Set the padding of the component. Only 2 or 4 values valids (top right bottom left), one value for the 2 first padding
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    void ApplyPadding(HTMLNode node, GameObject o)
    {
        string value;
        if (node.parameters.TryGetValue("padding", out value))
        {
            HorizontalOrVerticalLayoutGroup layoutGroup = o.GetComponent<HorizontalOrVerticalLayoutGroup>();
            List<int> p = GetPadding(value);
            // Two values are horizontal, then vertical. Four values follow CSS order (top, right,
            // bottom, left) and are mapped onto RectOffset's left, right, top, bottom. Example:
            // "10 20" gives left and right 10, top and bottom 20. Other counts are ignored.
            if (p.Count == 2)
            {
                layoutGroup.padding = new RectOffset(p[0], p[0], p[1], p[1]);
            }
            else if (p.Count == 4)
            {
                layoutGroup.padding = new RectOffset(p[3], p[1], p[0], p[2]);
            }
        }
    }

    /// <summary>
    /// Sets the space between children of the component (when the component is a list)
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplySpacing(HTMLNode node, GameObject o)
    {
        string value;
        if (node.parameters.TryGetValue("spacing", out value))
        {
            // Spacing applies along the layout group's axis; GetParentSize subtracts it when
            // sizing children by percentage.
            o.GetComponent<HorizontalOrVerticalLayoutGroup>().spacing = float.Parse(value);
        }
    }
    /// <summary>
    /// Adds a button behaviour to the component
    /// </summary>
    /// <param name="node"></param>
    /// <param name="o"></param>
    void ApplyHref(HTMLNode node, GameObject o)
    {
        // Replaces any button under the object, such as the image prefab's, with one that
        // navigates to the href value through the menu manager. It then makes the object's own
        // RawImage, or failing that its text, receive raycasts so clicks land.
        string value;
        if (node.parameters.TryGetValue("href", out value))
        {
            try
            {
                Destroy(o.GetComponentInChildren<Button>());
            }
            catch (NullReferenceException)
            { }

            // The delegate captures value, so each widget navigates to its own href.
            o.AddComponent<Button>().onClick.AddListener(delegate { BaseApplication.GetInstance().MenuMgr.NavigateTo(value); });

            RawImage image = o.GetComponent<RawImage>();
            if (image != null)
            {
                image.raycastTarget = true;
                return;
            }

            TextMeshProUGUI text = o.GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                text.raycastTarget = true;
            }
        }
    }

    /// <summary>
    /// Only the attribute's presence counts. It removes the button and the raycast so clicks no
    /// longer reach the widget, then undoes the registration made while loading. The item leaves
    /// images or videos, and the next index steps back so the following item reuses it.
    /// </summary>
    void ApplyNoslideshow(HTMLNode node, GameObject o)
    {
        string value;
        if (node.parameters.TryGetValue("noslideshow", out value))
        {
            try
            {
                Destroy(o.GetComponentInChildren<Button>());
            }
            catch (NullReferenceException)
            { }

            o.GetComponentInChildren<RawImage>().raycastTarget = false;

            if (node.tag == "img")
            {
                images.Remove((Texture2D)o.transform.GetChild(0).GetComponent<RawImage>().texture);
                index--;
            }
            else if (node.tag == "video")
            {
                nbOfVideos--;
                videos.Remove(o.transform.GetChild(0).GetComponent<VideoPlayer>().url);
                indexVideo--;
            }
        }
    }

    /// <summary>
    /// Sizes a media widget and its first child, the image or video surface, from the source's
    /// pixel size and any width or height already set, then centres the child.
    /// </summary>
    void ComputeImgSize(GameObject g, float imageWidth, float imageHeight, bool isVideo = false)
    {
        RectTransform gRectTransform = g.GetComponent<RectTransform>();
        RectTransform childRectTransform = g.transform.GetChild(0).GetComponent<RectTransform>();
        float gWidth = gRectTransform.sizeDelta.x, gHeight = gRectTransform.sizeDelta.y;

        childRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        childRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        // No width and no height set: both the widget and its image take the source's pixel size.
        if (gWidth == 0 && gHeight == 0)
        {
            childRectTransform.sizeDelta = new Vector2(imageWidth, imageHeight);
            gRectTransform.sizeDelta = childRectTransform.sizeDelta;
        }
        else if (gWidth == 0 || gHeight == 0)
        {
            // Only one side set: the other side comes from the aspect ratio, and in each sum one
            // of the two terms is zero. Example: width 400, height 0 and an 800x600 image give
            // ratio 0.75 and a size of (400, 300).
            float ratio = imageHeight / imageWidth;
            float gRatio = 1 / ratio;

            if (gWidth < imageWidth || gHeight < imageHeight)
            {
                gRectTransform.sizeDelta = new Vector2(gWidth + (gHeight * gRatio), (gWidth * ratio) + gHeight);
            }
            else
            {
                gRectTransform.sizeDelta = new Vector2(imageWidth + (imageHeight * gRatio), (imageWidth * ratio) + imageHeight);
            }
            childRectTransform.sizeDelta = gRectTransform.sizeDelta;
        }
        else
        {
            // Both sides set: the image keeps its pixel size unless it is larger than the box on
            // both axes, in which case it is divided by the smaller of the two overflow ratios.
            // Example: a 400x300 box and an 800x900 image give ratios 2 and 3 and a size of
            // 400x450.
            childRectTransform.sizeDelta = new Vector2(imageWidth, imageHeight);
            if (childRectTransform.sizeDelta.x > gWidth && childRectTransform.sizeDelta.y > gHeight)
            {
                float ratioW = childRectTransform.sizeDelta.x / gWidth;
                float ratioH = childRectTransform.sizeDelta.y / gHeight;
                if (ratioW < ratioH)
                {
                    childRectTransform.sizeDelta = new Vector2(childRectTransform.sizeDelta.x / ratioW, childRectTransform.sizeDelta.y / ratioW);
                }
                else
                {
                    childRectTransform.sizeDelta = new Vector2(childRectTransform.sizeDelta.x / ratioH, childRectTransform.sizeDelta.y / ratioH);
                }
            }
        }

        // The alt text is resized once the final size is known.
        if (g.GetComponentInChildren<FullScreenSlideshowScript>() != null)
        {
            g.GetComponentInChildren<FullScreenSlideshowScript>().setAltSize(isVideo);
        }
    }

    /// <summary>
    /// Reads width and height from the part of the URL after the first "__", up to ".mp4"; for
    /// instance "clip__1920x1080.mp4" gives (1920, 1080). Any parse failure returns 1280x720.
    /// </summary>
    Vector2 GetVideoSize(string url)
    {
        try
        {
            //std__540x960.mp4
            string sizes = url.Split(new string[] { "__" }, StringSplitOptions.None)[1];
            var size     = sizes.Split('x');
            int width    = int.Parse(size[0]);
            int height   = int.Parse(size[1].Replace(".mp4", ""));
            return new Vector2(width, height);
        }
        catch (Exception)
        {
            return new Vector2(1280, 720);
        }
    }

    /// <summary>
    /// Inner size of the object's parent. Padding is removed on both axes, and the spacing between
    /// the node's siblings along the layout axis. Only an exact VerticalLayoutGroup counts as
    /// vertical; any other layout group has spacing taken from the width.
    /// </summary>
    Vector2 GetParentSize(HTMLNode node, GameObject o)
    {
        Vector2 parentSize = o.transform.parent.GetComponent<RectTransform>().sizeDelta;
        HorizontalOrVerticalLayoutGroup horVerAux = o.transform.parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (horVerAux != null)
        {
            parentSize.x -= horVerAux.padding.horizontal;
            parentSize.y -= horVerAux.padding.vertical;
            if (horVerAux.GetType() == typeof(VerticalLayoutGroup))
            {
                parentSize.y -= horVerAux.spacing * (node.parent.children.Count - 1);
            }
            else
            {
                parentSize.x -= horVerAux.spacing * (node.parent.children.Count - 1);
            }
        }
        return parentSize;
    }

    List<int> GetPadding(string value)
    {
        List<int> p = new List<int>();
        // Quotes are stripped and values must be separated by single spaces; an empty piece from a
        // double space makes int.Parse throw.
        string[] values = value.Replace("\"", "").Split(' ');
        foreach (string v in values)
        {
            p.Add(int.Parse(v));
        }
        return p;
    }

    /// <summary>
    /// Rebuilds a node's inner text for TextMeshPro. content holds the text before the first child,
    /// then the text after each child, so content[i + 1] follows children[i]; whitespace-only
    /// pieces are dropped. Nested tags are written back as bare tags without attributes, br becomes
    /// a newline, and the two-character sequences \t and \n become a real tab and newline. Example:
    /// &lt;p&gt;Hi &lt;b&gt;you&lt;/b&gt;!&lt;/p&gt; gives "Hi &lt;b&gt;you&lt;/b&gt;!".
    /// </summary>
    string GetContentText(HTMLNode node, bool tagName = false)
    {
        string res = "";
        if (node.tag == "br")
        {
            res += "\n";
        }
        else
        {
            if (tagName)
            {
                res += TagName(node);
            }
            res += (string.IsNullOrWhiteSpace(node.content[0]) ? "" : node.content[0]);
            for (int i = 0; i < node.children.Count; i++)
            {
                res += GetContentText(node.children[i], true);
                res += (string.IsNullOrWhiteSpace(node.content[i + 1]) ? "" : node.content[i + 1]);
            }
            if (tagName)
            {
                res += TagName(node, true);
            }
        }
        res = res.Replace("\\t", "\t");
        res = res.Replace("\\n", "\n");
        return res;
    }

    /// <summary>
    /// Returns "&lt;tag&gt;", or "&lt;/tag&gt;" when closed is true.
    /// </summary>
    string TagName(HTMLNode node, bool closed = false)
    {
        string res1 = "";
        string res2 = "<";
        if (closed)
        {
            res2 += "/";
        }
        res1 += res2 + node.tag + ">";
        return res1;
    }

    /// <summary>
    /// Shares the width left over by cells with an explicit width equally among the cells without
    /// one, writing it into their parameters before they are built. Example: three cells, one at
    /// 40%, leave 60 for two cells, which each get "30%". When every cell has a width nothing is
    /// added, so no division happens.
    /// </summary>
    void SetTdRatios(HTMLNode tr)
    {
        double division = 100f;
        double counter = tr.children.Count;
        string w;
        foreach (var td in tr.children)
        {
            if (td.parameters.ContainsKey("width") && td.parameters.TryGetValue("width", out w))
            {
                counter--;
                division -= double.Parse(w.Replace("%", ""));
            }
        }
        foreach (var td in tr.children)
        {
            if (!td.parameters.ContainsKey("width"))
            {
                td.parameters.Add("width", ((division / counter).ToString() + "%"));
            }
        }
    }
}
