/*
 * Plays a video from a URL inside a RawImage, with play/pause and stop buttons, a seek slider and
 * a time label found as children of a prefab loaded from Resources. CreateVideoPlayer instantiates
 * and parents the prefab and calls Init, which adds the AudioSource and VideoPlayer and wires the
 * controls. SetVideo then loads a URL and prepares it. When preparation completes, the total
 * length is computed, the view is resized if keepRatio is set, and the image fades in. Update
 * refreshes the label and slider each frame while playing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Video;
using System;

[RequireComponent(typeof(RawImage))]
public class UIVideoPlayer : MonoBehaviour 
{
	#region Variables
	private const string		prefabPath = "VideoPlayer"; // Don't touch!

	private Sprite				playSprite;
	private Sprite				pauseSprite;

	public bool					keepRatio = false;

	/// <summary>
	/// Only read when keepRatio is true; both axes bound the fitted size in WhenPrepareCompleted.
	/// </summary>
	public Vector2				maxSize = Vector2.zero;

	private AudioSource			mAudio;
	private RawImage			mImage;
	private Slider				mTimeSlider;
	private Button				mPlayPauseButton;
	private Button				mStopButton;
	private Text				mTimeTxt;
	private string				mTimeTotalTxt;
	private Image				mControlBackground;
	private TimeSpan			mTotal;
	/// <summary>
	/// Set around every slider assignment made by code, so TimeSliderValueChanged does not treat
	/// that assignment as a user seek.
	/// </summary>
	private bool				mChangeSliderFromCode;
    /// <summary>
    /// Player.time from the previous SetTime call; an unchanged time is what makes SetTime check
    /// for the last frame.
    /// </summary>
    private double mPreviousTime;

	public static UIVideoPlayer CreateVideoPlayer( RectTransform pParent )
	{
		// The Resources prefab must carry a UIVideoPlayer; Init already runs here, so the returned
		// player only needs SetVideo.
		UIVideoPlayer lPlayer 		= Instantiate<GameObject>( Resources.Load<GameObject>(prefabPath) ).GetComponent<UIVideoPlayer>();
		RectTransform lRect 		= lPlayer.GetComponent<RectTransform>();
		lRect.SetParent( pParent );
		lRect.anchoredPosition 		= Vector2.zero;
		lRect.localScale 			= Vector3.one;
		lPlayer.Init();
		return lPlayer;		
	}
	#endregion

	#region Get/Set
	public float VideoRatio { get; private set; }	
	public VideoPlayer Player { get; private set; }	
	#endregion

	#region Methods
	public void ResetVideo()
	{
		if( mImage != null )
		{			
			mImage.texture 	= null;
			mImage.color 	= Color.black;
		}
	}

	/// <summary>
	/// Must run once before any other method, because they all use Player and the controls found
	/// here. The prefab must have children named PlayPause, Stop and Background.
	/// </summary>
	public void Init()
	{
		playSprite 			= Resources.Load<Sprite>("VideoPlayer_Play");
		pauseSprite 		= Resources.Load<Sprite>("VideoPlayer_Pause");

		mAudio 				= gameObject.AddComponent<AudioSource>();
		mAudio.playOnAwake 	= false;

		Player 				= gameObject.AddComponent<VideoPlayer>();
		Player.playOnAwake 	= false;
		Player.source 		= VideoSource.Url;
		Player.waitForFirstFrame = false;
		Player.prepareCompleted += WhenPrepareCompleted;
		

		mImage 						= GetComponent<RawImage>();
		mTimeSlider 				= GetComponentInChildren<Slider>();
		mPlayPauseButton 			= transform.Find("PlayPause").GetComponent<Button>();
		mStopButton 				= transform.Find("Stop").GetComponent<Button>();		
		mControlBackground 			= transform.Find("Background").GetComponent<Image>();
		mTimeTxt 					= GetComponentInChildren<Text>();

		mTimeSlider.minValue 		= 0;
		mTimeSlider.maxValue 		= 1;
		mTimeSlider.value 			= 0;

		mTimeSlider.onValueChanged.AddListener( (float a) => 
			{
				TimeSliderValueChanged();
			});

		mPlayPauseButton.onClick.AddListener( () => 
			{
				PlayPause(true);
			});

		mStopButton.onClick.AddListener( () => 
			{
				Stop(true);
			});

		VideoRatio 					= 1;
	}

	void Update()
	{
		if( Player.isPlaying )
			SetTime();
	}

	#endregion

	#region Private Methods	
	private WaitForSeconds waiter = new WaitForSeconds(0.2f);
	/// <summary>
	/// Waits 0.2 s, binds the player's texture to the image, then fades the tint from black to
	/// white over 0.25 s. lTime passes 1 before the loop ends, and Color.Lerp clamps it.
	/// </summary>
	IEnumerator ChangeColor()
	{
        yield return waiter;

		mImage.texture 				= Player.texture;

		float lStartTime 			= Time.time;
		float lTime 				= 0;

		while(lTime<=1)
		{
            lTime = (Time.time - lStartTime) / 0.25f;
            mImage.color            = Color.Lerp (Color.black, Color.white, lTime);
            yield return null;
		}
	}
	#endregion


	#region 	
	private void WhenPrepareCompleted ( VideoPlayer source )
	{
		// Length in whole seconds: 300 frames at 30 fps gives 10 s, shown as 00:00:10.
		// mTimeTotalTxt is cleared so SetTime rebuilds the total text for this video.
		mTotal 						= new TimeSpan( 0, 0, Mathf.RoundToInt ((float)Player.frameCount / Player.frameRate ));
		mTimeTotalTxt				= null;
		SetFrame(10);
		VideoRatio					= (float)Player.texture.width / Player.texture.height;

		// Fits the width first, then the height. With maxSize 400x300, a 1920x1080 texture becomes
		// 400x225. A 1080x1920 texture first gives 400x711, which exceeds 300, so it is redone as
		// 168.75x300.
		if( keepRatio == true )
		{
			float lX				= Mathf.Min( maxSize.x, Player.texture.width );
			float lY				= lX * Player.texture.height / Player.texture.width;

			if( lY > maxSize.y )
			{
				lY					= Mathf.Min( maxSize.y, Player.texture.height );
				lX					= lY * Player.texture.width / Player.texture.height;
			}

			GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, lX );
			GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, lY );
		}

		
		StartCoroutine( ChangeColor() );
	}

	private void TimeSliderValueChanged()
	{
		if( mChangeSliderFromCode == false )
		{
			// The slider value is the played fraction, so 0.5 of 300 frames seeks to frame 150.
			int lFrame = Mathf.RoundToInt( Player.frameCount * mTimeSlider.value );			
			SetFrame( lFrame );
		}
	}

	public void SetVideo( string pFilename )
	{
		// Stops a fade still running from an earlier video before the new one is prepared.
		StopAllCoroutines();

		mChangeSliderFromCode		= true;
		mTimeSlider.value			= 0;
		mChangeSliderFromCode		= false;

		Player.url					= pFilename;
		Player.audioOutputMode 		= VideoAudioOutputMode.AudioSource;
		Player.EnableAudioTrack( 0, true );
		Player.SetTargetAudioSource( 0, mAudio );

		mPlayPauseButton.GetComponent<Image>().sprite = playSprite;

		Player.Prepare();

	}

	public void SetFrame( int pFrame )
	{ 
		bool lPlaying 				= Player.isPlaying;
		// Play is called before frame is assigned, and Pause then restores the earlier state, so a
		// seek while paused leaves the video paused on the new frame.
		Player.Play();
		Player.frame 				= pFrame;

		if( lPlaying == false )
			Player.Pause();

		SetTime();
	}

	public void SetActiveButtons( bool pActive )
	{		
		mPlayPauseButton.gameObject.SetActive( pActive );
		mStopButton.gameObject.SetActive( pActive );
		mTimeSlider.gameObject.SetActive( pActive );
		mTimeTxt.gameObject.SetActive( pActive );
		mControlBackground.gameObject.SetActive( pActive );
	}

	public void PlayPause( bool pFromUser = false )
	{
		if (Player.isPlaying) 
		{
			Player.Pause();
			mPlayPauseButton.GetComponent<Image>().sprite = playSprite;
		}

		else
		{
			Player.Play();
			mPlayPauseButton.GetComponent<Image>().sprite = pauseSprite;				
		}
	}

	public void Stop( bool pFromUser = false )
	{
		mPlayPauseButton.GetComponent<Image>().sprite = playSprite;
		Player.Stop();
	}

	private void SetTime()
	{
		// Whole seconds only: 3725.4 s gives 01:02:05.
		TimeSpan lTime 		= new TimeSpan( 0, 0, (int)Player.time );

		string lTimeTxtStr	= "00:00:00";

        if (mPreviousTime != Player.time)
        {
            lTimeTxtStr = lTime.Hours.ToString ("00");
            lTimeTxtStr = lTimeTxtStr + ":" + Mathf.Floor (lTime.Minutes).ToString ("00");
            lTimeTxtStr = lTimeTxtStr + ":" + Mathf.Floor (lTime.Seconds).ToString ("00");

            if (mTimeTotalTxt == "00:00:00" || mTimeTotalTxt == null) 
            {
                mTimeTotalTxt = "00:00:00";
                mTimeTotalTxt = " / " + mTotal.Hours.ToString ("00");
                mTimeTotalTxt = mTimeTotalTxt + ":" + mTotal.Minutes.ToString ("00");
                mTimeTotalTxt = mTimeTotalTxt + ":" + mTotal.Seconds.ToString ("00");
            }

            mTimeTxt.text = lTimeTxtStr + mTimeTotalTxt;

        }
         else 
         {
            // Time has not moved since the last call. If the frame equals frameCount, the label,
            // slider and play icon are reset and the player seeks to frame 0.
            if (Player.frame == (long)Player.frameCount) 
            {
                mTimeTxt.text = "00:00:00";
                mChangeSliderFromCode = true;
                mTimeSlider.value = 0;
                mChangeSliderFromCode = false;

                SetFrame (0);
                mPlayPauseButton.GetComponent<Image> ().sprite = playSprite;
            }
        }

            // Moves the slider to frame/frameCount only while playing, inside the guard so the
            // move does not seek.
            if (Player.isPlaying) 
            {
                mChangeSliderFromCode = true;
                mTimeSlider.value = ((float)Player.frame) / ((float)Player.frameCount);
                mChangeSliderFromCode = false;
            }
        mPreviousTime = Player.time;
	}
	#endregion
}
