/*
 * Builds a horizontal strip of thumbnails inside itemsFather, which scrolls through a ScrollRect;
 * videos come first, then images. Each thumbnail is a Button that opens a FullScreenImages view at
 * that item. Because mItems is filled in the same order as mVideos followed by mImages, a button's
 * position in mItems equals its index in the full-screen list. SetItems wires the hold-to-scroll
 * arrows and clears the previous items. It lays items out left to right with 10-unit gaps and
 * sizes the strip. Finally it starts SetVideos, which loads each thumbnail player and seeks it to
 * a preview frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ImageViewer : MonoBehaviour
{
    private const string cResourcesPath = "ImageViewer";

	public FullScreenImages associatedFullscreen;

    public Button rightButton;
    public Button leftButton;
    public RectTransform itemsFather;
	public Font descriptionFont;
	public int fontSize;
	public bool showDescription;

	/// <summary>
	/// Its height sets thumbnail height, so SetItems assigns it before any Create call.
	/// </summary>
	private RectTransform mRT;
	private ScrollRect mScrollRect;
	 
	private List<Button> mItems = new List<Button>();
	private List<string> mVideos = new List<string>();
	private List<Texture2D> mImages = new List<Texture2D>();
	/// <summary>
	/// Filled by CreateMovie with each thumbnail player and its file path, then read by SetVideos
	/// to load and seek them.
	/// </summary>
	private Dictionary<UIVideoPlayer, string> mPlayersAndFile = new Dictionary<UIVideoPlayer, string>();

    public static ImageViewer CreateImageViewer()
    {
        GameObject lPrefab = Resources.Load<GameObject>(cResourcesPath);
        GameObject lObject = GameObject.Instantiate(lPrefab);
        return lObject.GetComponent<ImageViewer>();
    }

	private void LeftClicked(object sender, EventArgs e)
	{
		// Moves about 200 units per second of content width, converted into normalized scroll
		// units: with content 2000 wide and smoothDeltaTime 0.02, the step is 0.002 per frame.
		mScrollRect.normalizedPosition -= new Vector2(Time.smoothDeltaTime / mScrollRect.content.sizeDelta.x * 200, 0);
	}

	private void RightClicked(object sender, EventArgs e)
	{
		mScrollRect.normalizedPosition += new Vector2(Time.smoothDeltaTime / mScrollRect.content.sizeDelta.x * 200, 0);
	}

    public void SetItems(List<Texture2D> pImageItems, List<string> pVideoItems, Style pStyle)
    {
		mRT = GetComponent<RectTransform>();
		rightButton.gameObject.AddComponent<RepeatButton>().Clicked += new EventHandler<EventArgs>(RightClicked);
		leftButton.gameObject.AddComponent<RepeatButton>().Clicked += new EventHandler<EventArgs>(LeftClicked);
		mScrollRect = GetComponentInChildren<ScrollRect>();

		transform.localRotation = Quaternion.identity;
        // The background colour comes from the supplied style, while the strip behind the items is
        // black.
        GetComponent<Image>().color = pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor);
		itemsFather.GetComponent<Image>().color = Color.black;

        ClearItems();

        // A running x position, which each Create call advances by the item width. Two images 300
        // and 200 wide sit at x 0 and 310, and the strip ends up 510 wide once the trailing gap is
        // removed.
        float lTotalWidth = 0;
		foreach(string lMedia in pVideoItems)
        {
			Button lBut = null;
			lBut = CreateMovie(lMedia, itemsFather, ref lTotalWidth);
			if (lBut != null)
			{
				mItems.Add(lBut);
				lBut.onClick.AddListener(() => OnImageClicked(lBut));
				mVideos.Add(lMedia);
				lTotalWidth += 10;
			}
        }

		foreach (Texture2D lImage in pImageItems)
		{
			Button lBut = null;
			lBut = CreateButton(lImage, itemsFather, ref lTotalWidth);
			if (lBut != null)
			{
				mItems.Add(lBut);
				lBut.onClick.AddListener(() => OnImageClicked(lBut));
				mImages.Add(lImage);
				lTotalWidth += 10;
			}
		}
		lTotalWidth -= 10;
		itemsFather.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lTotalWidth);

		// Video loading runs on the shared CoroutineObject, not on this component.
		CoroutineObject.GetInstance().StartCoroutine(SetVideos());
	}

	/// <summary>
	/// Creates the full-screen view on first use. It activates the view before SetItems, because
	/// SetItems only starts the switch when the object is active.
	/// </summary>
	void OnImageClicked(Button pButton)
	{
		if(associatedFullscreen == null)
			associatedFullscreen = FullScreenImages.CreateFullScreenImages();

		associatedFullscreen.gameObject.SetActive(true);
		associatedFullscreen.SetItems(mVideos, mImages, mItems.IndexOf(pButton));
	}

	/// <summary>
	/// For items whose Button has an Image with a sprite, the sprite and its texture are destroyed
	/// along with the object.
	/// </summary>
	private void ClearItems()
	{
		mPlayersAndFile.Clear();
        foreach (Button lButton in mItems)
        {
            Sprite lSprite = lButton.image != null ? lButton.image.sprite : null;
            GameObject.Destroy(lButton.gameObject);
            if (lSprite != null)
            {
                GameObject.Destroy(lSprite);
                GameObject.Destroy(lSprite.texture);
            }
        }
        mItems.Clear();
        mVideos.Clear();
        mImages.Clear();
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Waits for the end of the frame after the strip is built, then gives each player its file.
	/// Every frame after that, it seeks each prepared player to frame 300, until all report
	/// prepared.
	/// </summary>
	IEnumerator SetVideos()
	{
		WaitForEndOfFrame lWait = new WaitForEndOfFrame();

		yield return lWait;

		foreach(KeyValuePair<UIVideoPlayer, string> lKVP in mPlayersAndFile)
		{
			lKVP.Key.SetVideo(lKVP.Value);
		}

		bool lAllPrepared = false;
		while(lAllPrepared == false)
		{
			lAllPrepared = true;
			bool lThisIsPrepared = true;
			foreach (KeyValuePair<UIVideoPlayer, string> lKVP in mPlayersAndFile)
			{
				lThisIsPrepared = lKVP.Key.Player.isPrepared;
				lAllPrepared &= lThisIsPrepared;
				if (lThisIsPrepared)
					lKVP.Key.SetFrame(300);
			}
			yield return lWait;
		}
	}

    /// <summary>
    /// Anchors the thumbnail to the strip's left edge and stretches it vertically. Its height is
    /// the smaller of the viewer height and the image height, and its width keeps the aspect: a
    /// viewer 200 high and an 800x400 image give 400x200.
    /// </summary>
    private Button CreateButton(Texture2D lImage, RectTransform pParent, ref float pTotalWidth)
    {
        GameObject lObject = new GameObject(lImage.name);
        RectTransform lRT = lObject.AddComponent<RectTransform>();
        lRT.SetParent(pParent);
        lRT.localRotation = Quaternion.identity;
        RawImage lRawImage = lObject.AddComponent<RawImage>();
        lRawImage.texture = lImage;
        Button lBut = lObject.AddComponent<Button>();
        lRT.anchorMin = new Vector2(0, 0);
        lRT.anchorMax = new Vector2(0, 1);
        lRT.pivot = new Vector2(0, 0.5f);
        lRT.offsetMin = Vector2.zero;
        lRT.offsetMax = Vector2.zero;

        float lHeight = Mathf.Min(Mathf.Abs(mRT.sizeDelta.y), lImage.height);
        float lWidth = lHeight * lImage.width / lImage.height;

        lRT.anchoredPosition3D = new Vector3(pTotalWidth, 0, 0);
        lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lWidth);
        lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
        lRT.localScale = Vector3.one;

		// The caption fills the bottom 15% of the item, inset 10% on each side, with an outline.
		if(showDescription)
		{
			GameObject lTextObject = new GameObject("Text_" + lImage.name);
			Text lText = lTextObject.AddComponent<Text>();
			lText.alignment = TextAnchor.LowerCenter;
			lText.text = lImage.name;
			lText.font = descriptionFont;
			lText.fontSize = fontSize;
			lText.transform.SetParent(lRT);
			lText.transform.localRotation = Quaternion.identity;
			lText.rectTransform.anchorMin = new Vector2(0.1f, 0);
			lText.rectTransform.anchorMax = new Vector2(0.9f, 0.15f);
			lText.rectTransform.anchoredPosition3D = Vector3.zero;
			lText.rectTransform.offsetMin = Vector2.zero;
			lText.rectTransform.offsetMax = Vector2.zero;
			lText.gameObject.AddComponent<Outline>();
			lText.transform.localScale = Vector3.one;
		}

        pTotalWidth += lWidth;

        return lBut;
	}

	/// <summary>
	/// Video thumbnails get a fixed 16:10 width, so a viewer 200 high gives 320 wide. Their height
	/// comes from the stretched anchors with zero offsets. A centred 60x60 play icon from the
	/// "ImageViewer" style is laid over each one.
	/// </summary>
	private Button CreateMovie(string lMedia, RectTransform pParent, ref float pTotalWidth)
	{
		UIVideoPlayer lPlayer = UIVideoPlayer.CreateVideoPlayer(pParent);
		lPlayer.SetActiveButtons(false);

		mPlayersAndFile.Add(lPlayer, lMedia);

		RectTransform lRT = lPlayer.GetComponent<RectTransform>();
		lRT.localRotation = Quaternion.identity;
		Button lBut = lPlayer.gameObject.AddComponent<Button>();
		lRT.anchorMin = new Vector2(0, 0);
		lRT.anchorMax = new Vector2(0, 1);
		lRT.pivot = new Vector2(0, 0.5f);
		lRT.offsetMin = Vector2.zero;
		lRT.offsetMax = Vector2.zero;

		float lHeight = Mathf.Abs(mRT.sizeDelta.y);
		float lWidth = lHeight * 16 / 10;

		lRT.anchoredPosition3D = new Vector3(pTotalWidth, 0, 0);
		lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lWidth);
		lRT.localScale = Vector3.one;

		if (showDescription)
		{
			string lVideoName = Path.GetFileNameWithoutExtension(lMedia);
			GameObject lTextObject = new GameObject("Text_" + lVideoName);
			Text lText = lTextObject.AddComponent<Text>();
			lText.alignment = TextAnchor.LowerCenter;
			lText.text = lVideoName;
			lText.font = descriptionFont;
			lText.fontSize = fontSize;
			lText.transform.SetParent(lRT);
			lText.transform.localRotation = Quaternion.identity;
			lText.rectTransform.anchorMin = new Vector2(0.1f, 0);
			lText.rectTransform.anchorMax = new Vector2(0.9f, 0.15f);
			lText.rectTransform.anchoredPosition3D = Vector3.zero;
			lText.rectTransform.offsetMin = Vector2.zero;
			lText.rectTransform.offsetMax = Vector2.zero;
			lText.gameObject.AddComponent<Outline>();
			lText.transform.localScale = Vector3.one;
		}

		GameObject lPlay = new GameObject("Play");
		lPlay.transform.SetParent(lRT);
		Image lImage = lPlay.AddComponent<Image>();
		var lStyle = Style.GetStyle(cResourcesPath);
		lImage.sprite = lStyle.GetSprite(ImageViewerStyle.playButton);

		RectTransform lImageRT = lImage.rectTransform;
		lImageRT.anchorMin = new Vector2(0.5f, 0.5f);
		lImageRT.anchorMax = new Vector2(0.5f, 0.5f);
		lImageRT.pivot = new Vector2(0.5f, 0.5f);
		lImageRT.offsetMin = new Vector2(0, 0);
		lImageRT.offsetMax = new Vector2(0, 0);
		lImageRT.anchoredPosition3D = Vector3.zero;
		lImageRT.localScale = Vector3.one;
		lImageRT.localRotation = Quaternion.identity;
		lImageRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
		lImageRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

		pTotalWidth += lWidth;

		return lBut;
	}
}
