/*
 * Animates an on/off switch whose state is the value of a child Slider between 0 and 1, and tints
 * the texts, handle, background and two images by that value. CreateOnOffToggle only instantiates
 * and colors the prefab. Init must be called to hook the child Button and Slider, and Update does
 * nothing until it has run. A click, SetValue or a released drag starts FixValue, which eases the
 * slider to an end over 0.2 s, sets IsOn and raises ValueChanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIOnOffToggle : MonoBehaviour 
{
	#region Variables

	// RESOURCES
	private const string	cResourcesPath = "ToggleOnOff"; // Don't touch!

	// BACKGROUND	
	public Image			background;
	public Image			fill;
	public Image			handle;
	public Image			onImage;
	public Image			offImage;

	public bool				IsOn;

	// TEXTS
	public	Text			OnTxt;
	public	Text			OffTxt;
	public	Color			OnColorTxt;
	public	Color			OffColorTxt;

	public	Color			OnHandleColor;
	public	Color			OffHandleColor;

	public	Color			OnBackgroundColor;
	public	Color			OffBackgroundColorTxt;


	public	Sprite			OnSprite;
	public	Sprite			OffSprite;

	public event System.EventHandler<System.EventArgs> ValueChanged = null;

	private UnityEngine.UI.Slider		mSlider;
	/// <summary>
	/// True when the slider last moved while the left mouse button was held, that is, during a
	/// drag.
	/// </summary>
	private bool				mValueChanged = false;
	private UnityEngine.UI.Button		mButton;
	private float				saveValue = 0;

	public static UIOnOffToggle CreateOnOffToggle( Color pBackground, Color pFill, Color pHandle )
	{
		UIOnOffToggle lToggle = Instantiate<GameObject>( Resources.Load<GameObject>(cResourcesPath) ).GetComponent<UIOnOffToggle>();
		lToggle.background.color	= pBackground;
		lToggle.fill.color			= pFill;
		lToggle.handle.color		= pHandle;
		return lToggle;
	}

	#endregion

	#region Methods	
	public void Init()
	{
		mButton 		= GetComponentInChildren<Button>();		

		mButton.onClick.AddListener(() => 
			{ 
				SetValue( !IsOn ); 
			});

		mSlider 		= GetComponentInChildren<Slider>();

		UpdateColors();

		onImage.sprite = OnSprite;
		offImage.sprite = OffSprite;
    }

	void Update ()
	{
		if( mSlider == null )
			return;

		// On release after a drag, FixValue(-1) snaps to the nearer end: a release at 0.7 goes to
		// 1, and one at 0.3 goes to 0.
		if (Input.GetMouseButtonUp (0) && mValueChanged )
		{
			StartCoroutine( FixValue(-1) );
		}

		if (saveValue != mSlider.value) 
		{
			UpdateColors ();
			saveValue = mSlider.value;
			mValueChanged = Input.GetMouseButton (0);
		}
	}

	#endregion

	#region Private Methods
	private void UpdateColors()
	{
		// At value 0 every color is its Off variant and onImage is fully transparent; at 1 the
		// reverse holds.
		OnTxt.color						= Color.Lerp( OffColorTxt, OnColorTxt, mSlider.value );
		OffTxt.color					= Color.Lerp( OnColorTxt, OffColorTxt, mSlider.value );
		handle.color					= Color.Lerp( OffHandleColor, OnHandleColor, mSlider.value );
		background.color				= Color.Lerp( OffBackgroundColorTxt, OnBackgroundColor, mSlider.value );

		Color lHideColor = new Color (1, 1, 1, 0);
		onImage.color 			= Color.Lerp (lHideColor, Color.white, mSlider.value);
		offImage.color 			= Color.Lerp (Color.white, lHideColor, mSlider.value);
    }

	public void SetValue( bool pValue )
	{
		// Setting the current value again does nothing, so no animation or event follows.
		if (IsOn != pValue) 
		{
			IsOn				= pValue;

			if( pValue )	StartCoroutine( FixValue( 1 ) );
			else			StartCoroutine( FixValue( 0 ) );
		}
	}

	#endregion

	#region Coroutine's
	IEnumerator FixValue( float lForceValue = -1 )
	{		
		float lTime				= 0;
		float lStartTime 		= Time.time;
		float lStartValue		= mSlider.value;
		float lTargetValue 		= (mSlider.value > 0.5f)? 1 : 0;

		if( lForceValue >= 0 )
			lTargetValue 		= lForceValue;

		while (lTime < 1) 
		{
			lTime 				= (Time.time - lStartTime) / 0.2f;
			mSlider.value 		= Mathfx.Berp( lStartValue, lTargetValue, lTime );
			UpdateColors();
			yield return null;
		}

		UpdateColors();
		mValueChanged			= false;
		// IsOn is recomputed from the final slider value, and ValueChanged is raised with null
		// event arguments.
		IsOn					= (mSlider.value > 0.5f);

		if( ValueChanged != null )
			ValueChanged( this, null );
	}
	#endregion
}
