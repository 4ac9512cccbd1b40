/*
 * Sets a VideoPlayer on the same object to play silently, looping, from a URL. Once preparation
 * completes, it starts playback and shows the video texture in the required RawImage. Init must
 * run first; ResetVideo then clears the image to black.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(RawImage))]
public class HTMLUIVideoPlayer : MonoBehaviour
{
    private RawImage mImage;
    private double mPreviousTime;
    public VideoPlayer Player { get; private set; }
    
    public void ResetVideo()
    {
        if (mImage != null)
        {
            mImage.texture = null;
            mImage.color = Color.black;
        }
    }

    public void Init()
    {
        mImage = GetComponent<RawImage>();
        Player = gameObject.GetComponent<VideoPlayer>();

        // Make sure there's no audio
        Player.audioOutputMode = VideoAudioOutputMode.None;
        Player.playOnAwake = true;

        Player.isLooping = true;
        Player.source = VideoSource.Url;
        Player.waitForFirstFrame = false;
        Player.prepareCompleted += WhenPrepareCompleted;
    }

    private void WhenPrepareCompleted(VideoPlayer source)
    {
        Player.Play();
        mImage.texture = Player.texture;
    }
}
