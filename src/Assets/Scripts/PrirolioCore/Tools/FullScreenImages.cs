/*
 * Shows one media list full screen, with videos first and images after them, so a single index
 * picks either one. CreateFullScreenImages builds the prefab under the main canvas and calls Init,
 * which wires the buttons and hides the object. A caller then activates it and calls SetItems or
 * SetIndex. After one frame, these run SwitchMedia on this component. Left and right wrap the
 * index and start SwitchMedia too, while the switching flag drops clicks until a transition ends.
 * For images, SwitchMedia animates the size and fades through black, then moves the arrow and
 * close buttons under whichever view is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FullScreenImages : MonoBehaviour
{
	public Button left;
	public Button right;
	public RawImage imageView;
	public UIVideoPlayer video;
	public Button close;

	private const string cPrefabPath = "FullScreenView";

	private List<string> mVideos = new List<string>();
	private List<Texture2D> mImages = new List<Texture2D>();
	private int mSelectedIndex;
	private bool switching;

	public static FullScreenImages CreateFullScreenImages()
	{
		GameObject lPrefab = Resources.Load<GameObject>(cPrefabPath);
		GameObject lObject = GameObject.Instantiate(lPrefab);

		// If BaseApplication's canvas lookup throws, it falls back to a scene object named
		// "MainCanvas".
		try
		{
			lObject.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
		}
		catch (Exception)
		{
			lObject.transform.SetParent(GameObject.Find("MainCanvas").transform);
		}
		
		lObject.transform.SetAsLastSibling();

		FullScreenImages instance = lObject.GetComponent<FullScreenImages>();
		// Init deactivates the object, so callers must SetActive(true) before the view shows
		// anything.
		instance.Init();

		// Zero offsets make the rect match its anchor rect exactly.
		instance.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		instance.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		return instance;
	}

	void Init()
	{
		left.onClick.AddListener(() => OnClickLeft());
		right.onClick.AddListener(() => OnClickRight());
		close.onClick.AddListener(() => OnClose());

		video.Init();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The index counts videos first: with 2 videos and 3 images, index 3 shows mImages[1]. The
	/// lists are copied, so later changes to the caller's lists don't affect the view. While
	/// inactive, nothing is shown until SetIndex is called on an active object.
	/// </summary>
	public void SetItems(List<string> pMedias, List<Texture2D> pImages, int pSelectedIndex = 0)
	{
		video.ResetVideo();
		transform.SetAsLastSibling();
		mVideos = new List<string>(pMedias);
		mImages = new List<Texture2D>(pImages);
		mSelectedIndex = pSelectedIndex;

		if (gameObject.activeInHierarchy)
		{
			// The wrapper runs on the shared CoroutineObject and waits one frame before starting
			// SwitchMedia on this component, which must be active by then.
			CoroutineObject.GetInstance().StartCoroutine(SetItems_hack());
		}
	}

	/// <summary>
	/// The default of -1 keeps the current index and only replays the switch.
	/// </summary>
	public void SetIndex(int SelectedIndex = -1)
	{
		if (SelectedIndex != -1)
			mSelectedIndex = SelectedIndex;
		if(gameObject.activeInHierarchy)
		{
			CoroutineObject.GetInstance().StartCoroutine(SetItems_hack());
		}
	}


	IEnumerator SetItems_hack()
	{
		yield return null;
		StartCoroutine(SwitchMedia());
	}

	void OnClickRight()
	{
		if (!switching)
		{
			mSelectedIndex++;

			// Wraps past the end: with 5 items, index 4 becomes 5 and then 0.
			if (mSelectedIndex >= mVideos.Count + mImages.Count)
				mSelectedIndex = 0;

			StartCoroutine(SwitchMedia());
		}
	}

	void OnClickLeft()
	{
		if (!switching)
		{
			mSelectedIndex--;

			if (mSelectedIndex < 0)
				mSelectedIndex = mVideos.Count + mImages.Count - 1;

			StartCoroutine(SwitchMedia());
		}
	}


	void OnClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Fits an image into a 1280x950 box while keeping its aspect: a 2000x1000 texture gets width
	/// 1280 and height 640.
	/// </summary>
	void SetMedia()
	{
		video.ResetVideo();
		imageView.texture = null;

		if(mSelectedIndex < mVideos.Count)
		{
			string lVideo = mVideos[mSelectedIndex];
			video.gameObject.SetActive(true);
			imageView.gameObject.SetActive(false);
			video.SetVideo(lVideo);
		}
		else
		{
			video.gameObject.SetActive(false);
			imageView.gameObject.SetActive(true);

			float lWidth = 1280;
			float lHeight = 950;
			imageView.texture = mImages[mSelectedIndex - mVideos.Count];

			imageView.rectTransform.sizeDelta = new Vector2(1280, 950);
			lWidth = Mathf.Min(1280, imageView.texture.width);
			lHeight = lWidth * imageView.texture.height / imageView.texture.width;

			if(lHeight > 950)
			{
				lHeight = 950;
				lWidth = lHeight * imageView.texture.width / imageView.texture.height;
			}
			imageView.rectTransform.sizeDelta = new Vector2(lWidth, lHeight);
		}
	}

	/// <summary>
	/// Passing false keeps the buttons' local layout, so they sit the same way relative to their
	/// new parent.
	/// </summary>
	void setParent(Transform parent)
	{
		left.transform.SetParent(parent, false);

		right.transform.SetParent(parent, false);

		close.transform.SetParent(parent, false);
	}

	IEnumerator SwitchMedia()
	{
		switching = true;
		video.ResetVideo();

		if (mSelectedIndex < mVideos.Count)
		{
			string lVideo = mVideos[mSelectedIndex];
			video.gameObject.SetActive(true);
			imageView.gameObject.SetActive(false);
			video.SetVideo(lVideo);

			setParent(video.transform);
		}
		else
		{
			video.gameObject.SetActive(false);
			imageView.gameObject.SetActive(true);

			// The resize animation starts from the size the view had before this switch.
			Vector2 saveSize = imageView.rectTransform.sizeDelta;

			float lWidth = 1600;
			float lHeight = 900;
			Texture2D lTexture = mImages[mSelectedIndex - mVideos.Count];
			imageView.rectTransform.sizeDelta = new Vector2(1600, 900);
			// Fits into 1600x900: a 1000x2000 texture first gives 1000x2000, and the height cap
			// then gives 450x900.
			lWidth = Mathf.Min(1600, lTexture.width);
			lHeight = lWidth * lTexture.height / lTexture.width;

			if (lHeight > 900)
			{
				lHeight = 900;
				lWidth = lHeight * lTexture.width / lTexture.height;
			}

			float lStartTime = Time.time;
			float lTime = 0;
			// Progress runs from 0 to 1 over 0.6 seconds. The view darkens to black during the
			// first 40%, takes the new texture in the middle, and brightens again after 60%.
			while(lTime < 1)
			{
				lTime = (Time.time - lStartTime) / 0.6f;
				imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(saveSize.x, lWidth, lTime));
				imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(saveSize.y, lHeight, lTime));
				
				if(lTime < 0.4f)
				{
					imageView.color = Color.Lerp(Color.white, Color.black, lTime / 0.4f);
				}
				else if (lTime> 0.6f)
				{
					imageView.color = Color.Lerp(Color.black, Color.white, (lTime - 0.6f) / 0.4f);
				}
				else
				{
					imageView.texture = mImages[mSelectedIndex - mVideos.Count];
				}

				yield return null;
			}
			// After the loop, the final colour, size and texture are set exactly, because the last
			// frame's progress can overshoot 1.
			imageView.color = Color.white;
			imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lWidth);
			imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
			imageView.texture = mImages[mSelectedIndex - mVideos.Count];
			imageView.rectTransform.sizeDelta = new Vector2(lWidth, lHeight);

			setParent(imageView.transform);
		}
		switching = false;
	}
}
