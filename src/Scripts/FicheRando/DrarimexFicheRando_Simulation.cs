/*
 * Connects the card to the route simulation. InitSimulation caches the control and graph-pointer
 * references and sets localized labels; SetElevationProfil draws the elevation chart and registers
 * the track with SimulationModuleV2, but only for a Track. Play, Pause and Stop drive the module,
 * while SwitchSimulationPlay and SwitchSimulationStop animate the controls. Update moves a pointer
 * along the chart while the simulation plays and camera alignment is complete. simuAnimating
 * blocks the buttons during a control animation, and the simulationEnded subscription made here is
 * removed in OnClose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public partial class DrarimexFicheRando : MonoBehaviour
{
	RectTransform simuDecoBar;
	RectTransform simuDecoPlay;
	RectTransform simuPlayAndSpeed;
	RectTransform simuPause;
	RectTransform simuStop;
	
	Text simuSpeedText;
	Text simuPlayText;
	Text simuPauseText;
	Text simuStopText;
	/// <summary>
	/// True while SwitchSimulationPlay or SwitchSimulationStop runs; the button handlers return
	/// early during that time.
	/// </summary>
	bool simuAnimating = false;

	Text simuAltiText;
	Text simuDistText;

    /// <summary>
    /// Stays null when the data is not a Track, which keeps Update from touching the pointer.
    /// </summary>
    Chart mChart;
    RectTransform mGraphPointer;


    /// <summary>
    /// Instancie les références et met à jour les textes
    /// </summary>
    private void InitSimulation()
	{
		Transform buttonZoneTr = RectTr.Find("ElevationProfil/ButtonZone");
		simuDecoBar = ((RectTransform)buttonZoneTr.Find("Deco"));
		simuDecoPlay = ((RectTransform)buttonZoneTr.Find("DecoPlay"));
		simuPlayAndSpeed = ((RectTransform)buttonZoneTr.Find("Play"));
		simuPause = ((RectTransform)buttonZoneTr.Find("Deco/Pause"));
		simuStop = ((RectTransform)buttonZoneTr.Find("Deco/Stop"));
		
		simuSpeedText = (buttonZoneTr.Find("SpeedText").GetComponent<Text>());
		simuPlayText = (buttonZoneTr.Find("Play/PlayText").GetComponent<Text>());
		simuPauseText = (buttonZoneTr.Find("Deco/PauseText").GetComponent<Text>());
		simuStopText = (buttonZoneTr.Find("Deco/StopText").GetComponent<Text>());

		simuPlayText.text = LanguageManager.GetValue("Profil_Start");
		simuPauseText.text = LanguageManager.GetValue("Simulation_pause");
		simuStopText.text = LanguageManager.GetValue("Simulation_stop");


        mGraphPointer = (RectTransform)RectTr.Find("ElevationProfil/GraphZone/GraphPointer");
		simuAltiText = mGraphPointer.Find("Altitude").GetComponent<Text>();
		simuDistText = mGraphPointer.Find("Distance").GetComponent<Text>();
        
    }

    /// <summary>
    /// Instancie le rendu du Profil et paramètre le SimMod
    /// </summary>
    private void SetElevationProfil()
	{
		Transform lElevationProfilTr = RectTr.Find("ElevationProfil");

		// The profile and its buttons show only when the map object is a Track.
		if ((CurrentData.MapObject != null && (CurrentData.MapObject as Track) == null) || CurrentData.MapObject == null)
		{
			lElevationProfilTr.gameObject.SetActive(false);
			RectTr.Find("ElevationProfil/ButtonZone").gameObject.SetActive(false);
		}
		else
		{
			mChart = lElevationProfilTr.Find("Chart").GetComponent<Chart>();
			TrackUtils lUtils = new TrackUtils((CurrentData.MapObject as Track).Points);
            mChart.SetProfile(currentStyle, lUtils.track);


            SimulationModuleV2 lMod;
            if (BaseApplication.GetModule<SimulationModuleV2>(out lMod))
            {
                lMod.SetTrack(CurrentData);
                lMod.simulationEnded += SimMod_simulationEnded;

                // Speed is shown as a whole multiplier: a factor of 2.7 displays "x2".
                simuSpeedText.text = "x" + ((int)lMod.speedFactor).ToString("0");
            }
			
		}
	}

	/// <summary>
	/// Stop la simulation
	/// </summary>
	private void SimMod_simulationEnded(object sender, System.EventArgs e)
	{
		StopAllCoroutines();
		StartCoroutine(SwitchSimulationStop());
	}

    /// <summary>
    /// Play la simu
    /// </summary>
    private void PlayClick()
	{
		SimulationModuleV2 lMod;
		if (BaseApplication.GetModule(out lMod))
		{
			if (simuAnimating || !BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
			{
				return;
			}

			if (!lMod.isPlaying || lMod.Paused)
			{
                StartCoroutine(SwitchSimulationPlay());
				lMod.Play();
                simuSpeedText.text = "x" + ((int)lMod.speedFactor).ToString("0");
            }
            else
			{
                float neWSpeedFactor = lMod.speedFactor * 2;
                // The int cast drops fractions before the test, so only a factor of 17 or more
                // wraps.
                if((int)neWSpeedFactor > 16)
                {
                    neWSpeedFactor = 1;
                }

				lMod.SetSpeedFactor(neWSpeedFactor);
				simuSpeedText.text = "x" + ((int)lMod.speedFactor).ToString("0");
			}
		} 
	}

    /// <summary>
    /// Stop la simu
    /// </summary>
    private void StopClick()
	{
		if (simuAnimating || !BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
		{
			return;
		}

        SimulationModuleV2 lMod;
        if (BaseApplication.GetModule(out lMod))
        {
            StartCoroutine(SwitchSimulationStop());
            lMod.Stop();
        }
    }

    /// <summary>
    /// Pause la simu
    /// </summary>
    private void PauseClick()
	{
		if (simuAnimating || !BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
		{
			return;
		}

		SimulationModuleV2 lMod;
		if (BaseApplication.GetModule(out lMod))
		{
			if (lMod.Paused)
			{
				lMod.Play();
			}
			else
			{
				lMod.Pause();
			}
		}
	}

    /// <summary>
    /// Montre le pointeur sur le profil selon la position de la simu
    /// </summary>
	private void Update()
	{
        SimulationModuleV2 lMod;
        if (BaseApplication.GetModule(out lMod))
        {
            if (mChart != null && CurrentData.MapObject != null && CurrentData.MapObject is Track)
            {
                bool camAligned = BaseApplication.GetInstance().CameraMgr.alignmentCompleted;
                if (lMod.isPlaying && camAligned)
                {
                    SetGraphPointer(lMod);
                }
                else
                {
                    mGraphPointer.gameObject.SetActive(false);
                }
            }
        }
	}

    /// <summary>
    /// Place le pointeur sur le profil selon la position de la simu
    /// </summary>
    private void SetGraphPointer(SimulationModuleV2 simMod)
	{
		// A zero position from the chart counts as no point and hides the pointer. Altitude shows
		// in whole metres; distance shows with one decimal in the invariant culture.
		Vector2 poins = mChart.GetPointPositionOnCurve(simMod.animationFrac);

		mGraphPointer.gameObject.SetActive(poins != Vector2.zero);
		mGraphPointer.anchoredPosition3D = poins;

		simuAltiText.text = simMod.CurrentElevation.ToString("0 m");
		simuDistText.text = simMod.CoveredDistanceInKilometers.ToString("0.0 km", CultureInfo.InvariantCulture);
	}

    /// <summary>
    /// Applique la couleur à la simulation
    /// </summary>
    void SetSimulationStyles()
    {
		Color lColor1 = currentStyle.GetColor(DrarimexFicheRandoStyle.simu_color1);
		Color lColor2 = currentStyle.GetColor(DrarimexFicheRandoStyle.simu_color2);
		Color lColor3 = currentStyle.GetColor(DrarimexFicheRandoStyle.simu_color3);

		simuDecoBar.GetComponent<Image>().color = lColor3;

		simuDecoPlay.GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.simu_decoIcon);
		simuDecoPlay.GetComponent<Image>().color = lColor1;

		simuPlayAndSpeed.GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.simu_playIcon);
		simuPlayAndSpeed.GetComponent<Image>().color = lColor1;

		simuPause.GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.simu_pauseIcon);
		simuPause.GetComponent<Image>().color = lColor1;

		simuStop.GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.simu_stopIcon);
		simuStop.GetComponent<Image>().color = lColor2;

        mGraphPointer.GetComponent<Image>().sprite = currentStyle.GetSprite(DrarimexFicheRandoStyle.simu_graphPointer);
        mGraphPointer.GetComponent<Image>().color = lColor1;

        RectTransform lRT = ((RectTransform)RectTr.Find("ElevationProfil/Separator"));
        lRT.GetComponent<Image>().color = lColor1;
    }

    /// <summary>
    /// Animation de passage en play
    /// </summary>
    IEnumerator SwitchSimulationPlay()
	{
		// Over 0.3 seconds, the deco bar widens to 490 scaled units and fades in, the play label
		// gives way to the speed label, and the play button slides to x −255 unscaled.
		simuAnimating = true;

		float lDuration = 0.3f;

		float lScale = DepartementalMenuManager.ScreenScale;

		UIAnim_Group lGlobalGroup = new UIAnim_Group();

		lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(lDuration, simuDecoBar, new Vector2(490, 0) * lScale, InterpolationType.Lerp, 0, true, false));
		lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(simuDecoBar, lDuration, 1));
		lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(simuPlayText.rectTransform, lDuration, 0));
		lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(simuSpeedText.rectTransform, lDuration, 1));

		lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(lDuration, simuPlayAndSpeed, new Vector2(-255, 0)));

		yield return lGlobalGroup.DoAnimation();

		simuAnimating = false;
	}

    /// <summary>
    /// Animation de passage en stop
    /// </summary>
    IEnumerator SwitchSimulationStop()
	{
		// Reverse of SwitchSimulationPlay: the bar collapses to 0 and fades out, the play label
		// returns, and the button slides to x −275 unscaled.
		simuAnimating = true;

		float lDuration = 0.3f;
		
		float lScale = DepartementalMenuManager.ScreenScale;

		UIAnim_Group lGlobalGroup = new UIAnim_Group();

		lGlobalGroup.AddAnimation(new UIAnim_ChangeSize(lDuration, simuDecoBar, new Vector2(0, 0) * lScale, InterpolationType.Lerp, 0, true, false));
		lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(simuDecoBar, lDuration, 0));
		lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(simuPlayText.rectTransform, lDuration, 1));
		lGlobalGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(simuSpeedText.rectTransform, lDuration, 0));

		lGlobalGroup.AddAnimation(new UIAnim_GoToPosition(lDuration, simuPlayAndSpeed, new Vector2(-275, 0)));

		yield return lGlobalGroup.DoAnimation();

		simuAnimating = false;
	}
}
