/*
 * Wraps a SimulationModuleV2 component that Setup adds to the same object. Mode, activation and
 * playback go to that component, and each frame its isPlaying and walker are copied into public
 * fields. Setup waits for the inner setup, then builds the control panel under the main canvas,
 * wires Play, Pause and Stop to the inner simulation, hides the panel and labels its buttons.
 * SetTrack and UnsetTrack show or hide the profile for one current track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simulation de parcours des fiches rando : le marcheur et la caméra de SimulationModuleV2, avec un panneau (profil, lecture, pause, stop)
/// </summary>
public class SimulationModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Copies of the inner simulation's state, refreshed by UpdateModule each frame.
    /// </summary>
    public bool isPlaying = false;
    public Transform walker;
    public Chart mProfil;

    private SimulationModuleV2 mSimulation;
    private DataNode mCurrentData;
    private Style mStyle;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        mStyle = pStyle;
        // Every other member uses mSimulation or mProfil, so Setup must have run first.
        mSimulation = gameObject.AddComponent<SimulationModuleV2>();
        yield return StartCoroutine(mSimulation.Setup(pStyle, pNode, pLanguage));

        mProfil = Instantiate(Resources.Load<GameObject>("SimulationModule")).GetComponent<Chart>();
        mProfil.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        // The panel's buttons are found by child name and call the inner simulation directly.
        mProfil.transform.Find("Play").GetComponent<Button>().onClick.AddListener(mSimulation.Play);
        mProfil.transform.Find("Pause").GetComponent<Button>().onClick.AddListener(mSimulation.Pause);
        mProfil.transform.Find("Stop").GetComponent<Button>().onClick.AddListener(mSimulation.Stop);
        mProfil.gameObject.SetActive(false);
        UpdateLanguage();
    }

    public bool SetMode(int pMode) => mSimulation.SetMode(pMode);

    private void Update()
    {
        UpdateModule();
    }

    public void UpdateModule()
    {
        isPlaying = mSimulation.isPlaying;
        walker = mSimulation.walker;
    }

    public void Activate() => mSimulation.Activate();

    public void Deactivate() => mSimulation.Deactivate();

    public void UpdateLanguage()
    {
        // Each label is a child named Text under its button; Setup calls this once the panel
        // exists.
        mProfil.transform.Find("Play/Text").GetComponent<Text>().text = LanguageManager.GetValue("Simulation_start");
        mProfil.transform.Find("Pause/Text").GetComponent<Text>().text = LanguageManager.GetValue("Simulation_pause");
        mProfil.transform.Find("Stop/Text").GetComponent<Text>().text = LanguageManager.GetValue("Simulation_stop");
    }

    /// <summary>
    /// Prépare la simulation d'une trace simulable et montre son profil
    /// </summary>
    public void SetTrack(DataNode pNode)
    {
        // The inner simulation gets every node, but the panel is shown only for a Track marked
        // Simulable.
        mSimulation.SetTrack(pNode);
        if (!(pNode.MapObject is Track) || !(pNode.MapObject as Track).Simulable)
            return;

        mCurrentData = pNode;
        mProfil.gameObject.SetActive(true);
        mProfil.SetProfile(mStyle, new TrackUtils((pNode.MapObject as Track).Points).track);
    }

    /// <summary>
    /// Arrête la simulation de la trace et cache le panneau
    /// </summary>
    public void UnsetTrack(DataNode pNode)
    {
        // Only the node last accepted by SetTrack can be unset; any other node is ignored and the
        // inner simulation is left untouched.
        if (mCurrentData != pNode)
            return;

        mSimulation.UnsetTrack(pNode);
        // Refreshes the copied fields at once instead of waiting for the next Update.
        UpdateModule();
        mProfil.gameObject.SetActive(false);
        mCurrentData = null;
    }
}
