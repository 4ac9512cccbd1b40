/*
 * Plays a single video in a popup over the main canvas and removes the popup either when playback
 * reaches its end or when a hidden close button is clicked. Init does all the work: it fills the
 * canvas, wires the button, loads the video from MediaManager into the child UIVideoPlayer,
 * subscribes to the end-of-playback event, starts playback, and then places and sizes the player
 * from the style. OnOpen only yields a frame, while OnClose destroys the popup one frame later.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Video;
using Random = UnityEngine.Random;

/// <summary>
/// VideoPopup display
/// </summary>
public class VideoPopupStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "VideoPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public VideoPopupStyle(string name, InfosType type, string desc) : base(name, type, desc) { }

    /// <summary>
    /// Size gives the player's width and height in pixels, and Position gives its anchored
    /// position.
    /// </summary>
    public static VideoPopupStyle Size = new VideoPopupStyle("VideoPopup_Size", InfosType.Vector2, "Taille du lecteur vidéo");
    public static VideoPopupStyle Position = new VideoPopupStyle("VideoPopup_Position", InfosType.Vector2, "Position du lecteur vidéo");
}

public class VideoPopupData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "VideoPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public VideoPopupData(string name, InfosType type, string desc) : base(name, type, desc) { }

    /// <summary>
    /// Init passes the content string under this entry's Value to MediaManager.GetVideo.
    /// </summary>
    public static VideoPopupData Video = new VideoPopupData("video", InfosType.Video, "Référence de la vidéo");
}

public class VideoPopup : MonoBehaviour, IMenu<VideoPopupStyle, VideoPopupData>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        RectTr.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;

        CurrentData = pDesc;

        // Transform.Find returns null if no child has this name, and the GetComponent call would
        // then throw. The button destroys the popup at once instead of going through OnClose.
        RectTr.Find("HiddenCloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(this.gameObject);
        });

        UIVideoPlayer lPlayer = GetComponentInChildren<UIVideoPlayer>();
        lPlayer.Init();
        lPlayer.SetVideo(MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[VideoPopupData.Video.Value].Value));
        // VideoPlayer raises loopPointReached when playback reaches the end, which then closes the
        // popup.
        lPlayer.Player.loopPointReached += Player_loopPointReached;

        lPlayer.PlayPause(false);

        RectTransform lVideoRectTr = lPlayer.GetComponent<RectTransform>();
        // The Vector2 widens to a Vector3 with z set to 0, so a position of (200, 100) becomes
        // (200, 100, 0).
        lVideoRectTr.anchoredPosition3D = pStyle.GetVec2(VideoPopupStyle.Position);
        Vector2 lSize = pStyle.GetVec2(VideoPopupStyle.Size);
        lVideoRectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lSize.x);
        lVideoRectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lSize.y);
    }

    private void Player_loopPointReached(VideoPlayer source)
    {
        StartCoroutine(OnClose());
    }

    public IEnumerator OnOpen()
    {
        yield return null;
    }

    public IEnumerator OnClose()
    {
        // Waits one frame before destroying, so the popup is not removed inside the VideoPlayer
        // event callback.
        yield return null;

        try
        {
            Destroy(this.gameObject);
        }
        catch
        {

        }
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
