/*
 * Shows one image, downloaded from a URL in the node's content, in a popup over the main canvas,
 * and animates it between a windowed layout and a full-screen layout. Init wires a click anywhere
 * on the popup to Close and calls SetPano. SetPano snaps the layout to windowed and starts the
 * download, which builds a sprite and records the image's aspect ratio for later resizes. The
 * mIsLoading and mIsSwitching flags refuse new loads and toggles while a download or resize is
 * running. Close stops this component's coroutines, and OnClose frees the sprite, hides the popup
 * and puts it back to windowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;
using UnityEngine.Networking;

public class WebcamPopup : MonoBehaviour, IMenu<WebcamPopupStyle, WebcamPopupData>
{
	/// <summary>
	/// Kept disabled from Init until a load finishes, and disabled again on close.
	/// </summary>
	public Image PanoImg;

	/// <summary>
	/// Target layout that SwitchSize animates toward; false means windowed.
	/// </summary>
	private bool mIsFullScreen = false;

	private RectTransform mBackground;

	/// <summary>
	/// Set by SetPano and cleared when SettingPano ends; OnClose also clears it, because Close
	/// stops SettingPano before it can.
	/// </summary>
	private bool mIsLoading = false;

	/// <summary>
	/// Set by SwitchFullScreen and cleared only at the end of SwitchSize.
	/// </summary>
	private bool mIsSwitching = false;

	public DataNode CurrentData { get; set; }

	public bool IsPopup { get { return true; } }

	public bool IsSelected { get; set; }
	public void Init(DataNode pDesc, Transform pParent, Style pStyle)
	{
		CurrentData = pDesc;
		RectTr = GetComponent<RectTransform>();
		// Parenting under the main canvas and zeroing both offsets stretches the popup to fill its
		// anchors there.
		RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
		RectTr.offsetMin = Vector3.zero;
		RectTr.offsetMax = Vector3.zero;
		PanoImg.enabled = false;
		// The third child is the panel whose position and size SwitchSize animates.
		mBackground = transform.GetChild(2) as RectTransform;
		GetComponent<Button>().onClick.AddListener(() =>
		{
			Close();
		});
		// The image URL is the content value under the key named by WebcamPopupData.URL.
		SetPano(CurrentData.Name, CurrentData.ContentNode[WebcamPopupData.URL.Value].Value);
	}

	public void SetPano(string pName, string pFilePath)
	{
		// A call made while an image is still downloading is ignored outright, so neither the
		// title nor the image changes.
		if (!mIsLoading)
		{
			mIsLoading = true;
			gameObject.SetActive(true);
			GetComponentInChildren<Text>().text = pName;
			mIsFullScreen = false;
			// The tiny duration applies the windowed layout almost at once. It uses the ratio of
			// the previous image, because the new ratio is only known once the download completes.
			StartCoroutine(SwitchSize(0.00001f));
			StartCoroutine(SettingPano(pFilePath)); 
		}
	} 

	IEnumerator SettingPano(string pFilepath)
	{
		// Continues once the download coroutine ends, whether it set a sprite or stopped early on
		// an error.
		yield return StartCoroutine(SpriteFromFile_Coroutine(pFilepath, PanoImg));

		PanoImg.enabled = true;
		mIsLoading = false; 
	} 
	/// <summary>
	/// Downloads a texture with UnityWebRequest and turns it into a centred sprite on pImage. It
	/// also stores the image's width-to-height ratio and sizes pImage to the windowed width.
	/// </summary>
	public IEnumerator SpriteFromFile_Coroutine(string pFilePath, Image pImage)
	{
		Debug.Log("load : " + pFilePath);
		UnityWebRequest lRequest = UnityWebRequestTexture.GetTexture(pFilePath);
		yield return lRequest.SendWebRequest();
		// The texture is read only when the request reports no error. Otherwise the sprite, the
		// ratio and the size are all left as they were.
		Texture2D lSpriteTexture = string.IsNullOrEmpty(lRequest.error) ? DownloadHandlerTexture.GetContent(lRequest) : null;
		if (lSpriteTexture == null)
		{
			yield break;
		}

		lSpriteTexture.filterMode = FilterMode.Bilinear;
		Sprite lNewSprite = Sprite.Create(lSpriteTexture, new Rect(0, 0, lSpriteTexture.width, lSpriteTexture.height), new Vector2(0.5f, 0.5f));
		lNewSprite.name = Path.GetFileNameWithoutExtension(pFilePath);
		pImage.sprite = lNewSprite;
		// The float cast keeps the ratio from being integer-divided. A 1280x720 image gives
		// 1.777…, so the windowed width is 576 × 1.777 = 1024.
		mCurrentRatio = (lSpriteTexture.width / (float)lSpriteTexture.height);
		pImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 576 * mCurrentRatio);
	}

	/// <summary>
	/// Width divided by height of the last loaded image; 1 until the first load succeeds.
	/// </summary>
	private float mCurrentRatio = 1f;

	public void Close()
	{
		// Stops a pending download or a resize wait that was started on this component, so neither
		// one finishes after teardown.
		StopAllCoroutines();
		StartCoroutine(OnClose());
	}

	public RectTransform RectTr { get; set; }

	public void SwitchFullScreen()
	{
		// The toggle is refused while an image loads or a resize is still animating.
		if (mIsSwitching || mIsLoading)
		{
			return;
		}

		mIsSwitching = true;
		mIsFullScreen = !mIsFullScreen;
		StartCoroutine(SwitchSize(0.3f));
	}

	/// <summary>
	/// Builds a group of four parallel animations: the panel's position, the panel's size, the
	/// image's width (its height is kept) and the image's x offset. It then waits for the group on
	/// the CoroutineObject instance.
	/// </summary>
	public IEnumerator SwitchSize(float pDuration = 0.00001f)
	{
		UIAnim_Group lAnim = new UIAnim_Group(false);
		if (mIsFullScreen)
		{
			lAnim.AddAnimation(new UIAnim_GoToPosition(pDuration, mBackground, new Vector3(0, 0, 0), InterpolationType.Lerp, delay: 0));
			lAnim.AddAnimation(new UIAnim_ChangeSize(pDuration, mBackground, new Vector2(1920, 1080), InterpolationType.Lerp, delay: 0));
			lAnim.AddAnimation(new UIAnim_ChangeSize(pDuration, PanoImg.rectTransform, new Vector2(1080 * mCurrentRatio, PanoImg.rectTransform.sizeDelta.y), InterpolationType.Lerp, delay: 0));
			// Rescales the x offset so the same fraction of the image stays in view. With ratio
			// 1.5, the width goes from 864 to 1620, so x = -300 becomes -300 / 864 × 1620 =
			// -562.5.
			float lNewX = (PanoImg.rectTransform.anchoredPosition3D.x / (576 * mCurrentRatio)) * (1080 * mCurrentRatio);
			lAnim.AddAnimation(new UIAnim_GoToPosition(pDuration, PanoImg.rectTransform, new Vector3(lNewX, 0, 0), InterpolationType.Lerp, delay: 0));

		}
		else
		{
			lAnim.AddAnimation(new UIAnim_GoToPosition(pDuration, mBackground, new Vector3(200, 0, 0), InterpolationType.Lerp, delay: 0));
			lAnim.AddAnimation(new UIAnim_ChangeSize(pDuration, mBackground, new Vector2(1024, 576), InterpolationType.Lerp, delay: 0));
			lAnim.AddAnimation(new UIAnim_ChangeSize(pDuration, PanoImg.rectTransform, new Vector2(576 * mCurrentRatio, PanoImg.rectTransform.sizeDelta.y), InterpolationType.Lerp, delay: 0));
			// This is the inverse mapping back to the windowed width. With ratio 1.5, x = -562.5
			// returns to -300.
			float lNewX = (PanoImg.rectTransform.anchoredPosition3D.x / (1080 * mCurrentRatio)) * (576 * mCurrentRatio);
			lAnim.AddAnimation(new UIAnim_GoToPosition(pDuration, PanoImg.rectTransform, new Vector3(lNewX, 0, 0), InterpolationType.Lerp, delay: 0));
		}
		// The animation runs on the CoroutineObject instance rather than on this component.
		yield return CoroutineObject.GetInstance().StartCoroutine(lAnim.DoAnimation());
		mIsSwitching = false;
	}

	public IEnumerator OnOpen()
	{
		yield return null;
	}

	public IEnumerator OnClose()
	{
		Sprite bckp_sprite = PanoImg.sprite;
		// The sprite is detached from the image before it and its texture are destroyed. Each load
		// creates a fresh texture and sprite, so they are freed here.
		PanoImg.sprite = null;
		if (bckp_sprite != null)
		{
			Destroy(bckp_sprite.texture);
		}
		Destroy(bckp_sprite);
		PanoImg.enabled = false;
		// Clears any horizontal offset left from full-screen panning.
		PanoImg.rectTransform.anchoredPosition3D = Vector3.zero;
		gameObject.SetActive(false);
		mIsLoading = false;
		mIsFullScreen = false;
		// Started on CoroutineObject because this GameObject has just been deactivated, and Unity
		// cannot start coroutines on an inactive object. The default near-zero duration restores
		// the windowed layout for the next open.
		CoroutineObject.GetInstance().StartCoroutine(SwitchSize());
		yield return null;
	}

	/// <summary>
	/// A popup keeps no selection, so Select and Deselect do nothing.
	/// </summary>
	public void Select(DataNode pNode)
	{
	}

	public void Deselect(DataNode pNode)
	{
	}
}
