/*
 * Moves a marker along the selected simulable track and makes the camera follow it. SetTrack
 * stores the node and builds a TrackUtils from its points. The first Play starts FirstPlay, which
 * spawns the marker, picks a speed factor from the track length, aligns the camera and saves its
 * pose, then unpauses. Each frame Update calls UpdateModule, which advances animationFrac (0 at
 * the track start, 1 at its end) and feeds the camera its follow position and look target. When
 * animationFrac passes the end, simulationEnded is raised and Stop restores the saved camera pose
 * and destroys the marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This module simulates the progression on the selected track
/// </summary>
public class SimulationModuleV2 : MonoBehaviour, IModule
{
    /// <summary> If true simulation is playing </summary>
    public bool isPlaying = false;
    /// <summary>
    /// Created by CreateWalker on the first Play and destroyed by Stop, so it is null before the
    /// first Play and after each stop; Stop, MoveWalker, UpdateModule and UpdateWalkerScale check
    /// for that.
    /// </summary>
    public Transform walker;
    /// <summary>
    /// Empty object created once in Setup; MoveWalker places it ahead of the marker on the track,
    /// the camera follows it, and its direction from the marker orients the view.
    /// </summary>
    private Transform walker_camera;
    private ICoordinatesSystem coordSystem;
    private CameraManager cam;
    private TrackUtils mTrackUse;

    /// <summary> Cursor pos on track in 0-1 </summary>
    public float animationFrac = 0f;
    /// <summary>
    /// True while FirstPlay waits for the camera alignment; UpdateModule does nothing meanwhile.
    /// </summary>
    private bool cameraMoving;
    private DataNode mCurrentData;
    /// <summary>
    /// Camera pose taken right after the first alignment; Stop sends the camera back to it.
    /// </summary>
    private Vector3 savePos;
    private Quaternion saveRot;
    public bool Paused { get; private set; } = true;
    /// <summary>
    /// Reset by SetTrack and Stop so that the next Play goes through FirstPlay again and creates a
    /// new marker.
    /// </summary>
    private bool firstPlay = true;
    public float speedFactor { get; private set; } = 1f;
    public float baseSpeed = 140f;

    private Vector3 lSavePosition;
    /// <summary>
    /// Distance behind the marker at which the camera sits, and distance ahead of it that the
    /// camera looks at; both are set by SetSpeedFactor.
    /// </summary>
    private float viewDistance;
    private float lookAtDistance;

    /// <summary>
    /// Raised only by MoveWalker, just before Stop, when the marker runs past the end of the track.
    /// </summary>
    public event System.EventHandler<System.EventArgs> simulationEnded;

    public float CurrentElevation
    {
        get
        {
            Vector3 tangeant;
            // Track positions are in world units; dividing y by the coordinate system scale gives
            // meters, as CoveredDistanceInMeters does for length.
            Vector3 pos = mTrackUse.GetPosOnTrack(animationFrac, out tangeant);
            return pos.y / BaseApplication.GetInstance().CoordSystem.Scale;
        }
    }

    public float CoveredDistanceInKilometers { get { return CoveredDistanceInMeters * 0.001f;} }

    public float CoveredDistanceInMeters
    {
        get
        {
            // Fraction times total track length in world units, divided by the scale; e.g. 0.25 of
            // a 40000-unit track at scale 2 gives 5000 m.
            return ((animationFrac * mTrackUse.TotalLength) / coordSystem.Scale);
        }
    }

    private float speedInMeterPerSecond { get { return baseSpeed * speedFactor; } }

    /// <summary>
    /// Remove a node from the simulation
    /// </summary>
    /// <param name="pNode">The node to remove</param>
    public void UnsetTrack(DataNode pNode)
    {
        // Only the node currently simulated is affected; any other node is ignored.
        if (mCurrentData == pNode)
        {
            Stop();
            mCurrentData.MapObject.SetMode(ObjectStatus.Idle);
            Deactivate();
        }
    }

    /// <summary>
    /// Set the node to use in simulation
    /// </summary>
    /// <param name="data">The node to use</param>
    public void SetTrack(DataNode data)
    {
        // A node that is not a track, or not simulable, leaves the current simulation unchanged.
        if (!(data.MapObject is Track) || !(data.MapObject as Track).Simulable)
            return;

        mCurrentData = data;
        firstPlay = true;
        Paused = true;
        animationFrac = 0f;
        // Rebuilt on each call so that progress and lengths refer to the new track's points.
        mTrackUse = new TrackUtils((data.MapObject as Track).Points);
        mCurrentData.MapObject.SetMode(ObjectStatus.Hover);
        Activate();
        UpdateLanguage();

    }

    /// <summary>
    /// Activate the object
    /// </summary>
    public void Activate()
    {
        gameObject.SetActive(true);
        Paused = true;
    }

    /// <summary>
    /// Deactivate the object
    /// </summary>
    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Set the progression
    /// </summary>
    /// <param name="progression">The progression from 0 to 1</param>
    public void SetProgression(float progression)
    {
        // Clamped to [0,1]; e.g. 1.3 becomes 1 and -0.2 becomes 0. While paused, MoveWalker snaps
        // the marker to this position on the next frame.
        progression = Mathf.Min(Mathf.Max(progression, 0f), 1f);

        animationFrac = progression;
    }

    /// <summary>
    /// Play the simulation
    /// </summary>
    public void Play()
    {
        // Ignored while the camera is still aligning.
        if (!cam.alignmentCompleted)
            return;

        mCurrentData.MapObject.SetMode(ObjectStatus.Selected);
        // isPlaying becomes true only when FirstPlay completes and false in Stop, so this branch
        // resumes a paused run; on the very first call only the coroutine below runs.
        if (isPlaying)
        {
            Paused = false;
            cam.SetCamMode(CamMode.FollowTarget, walker_camera);
            isPlaying = true;
        }
        if (firstPlay)
            StartCoroutine(FirstPlay());
    }

    private IEnumerator FirstPlay()
    {
        cameraMoving = true;
        CreateWalker();
        // Track length in kilometers; e.g. 10 km is under 12 and gives factor 2, while 40 km gives
        // 16.
        float distance = mTrackUse.TotalLength / BaseApplication.GetInstance().CoordSystem.Scale * 0.001f;
        if (distance < 6)
            SetSpeedFactor(1);
        else if (distance < 12)
            SetSpeedFactor(2);
        else if (distance < 24)
            SetSpeedFactor(4);
        else if (distance < 36)
            SetSpeedFactor(8);
        else
            SetSpeedFactor(16);


        // force places and orients the marker although Paused is still true, and skips the
        // end-of-track check.
        MoveWalker(true);
        cam.AlignWithTrackBegining(walker_camera, true);
        savePos = cam.GetPos();
        saveRot = cam.GetRot();

        firstPlay = false;

        if (BaseApplication.GetModule(out StatisticModule statMod))
        {
            statMod.RegisterSimulation(mCurrentData.Url);
        }

        // Waits at least one frame before testing alignment, then keeps waiting until the camera
        // reports it is done; only then does playback start and UpdateModule run again.
        yield return null;
        while (!cam.alignmentCompleted)
        {
            yield return null;
        }
        Paused = false;
        cam.SetCamMode(CamMode.FollowTarget, walker_camera);
        isPlaying = true;
        cameraMoving = false;
    }

    /// <summary>
    /// Stop the simulation and reset the progression
    /// </summary>
    public void Stop()
    {
        // Does nothing unless a run has started and the camera is not mid-move.
        if (walker == null || !isPlaying || !cam.alignmentCompleted)
            return;

        isPlaying = false;
        mCurrentData.MapObject.SetMode(ObjectStatus.Hover);
        animationFrac = 0;
        // Marker and look-ahead point go back to the first track point before the marker is
        // destroyed below.
        walker.position = mTrackUse.track[0];
        walker_camera.position = mTrackUse.track[0];
        Paused = true;

        // Restores the camera pose saved by FirstPlay, together with the base view rectangle.
        cam.GoTo(savePos, saveRot, false, CamMode.Basic);
        cam.RectView = cam.BaseRect;

        firstPlay = true;
        if (walker != null && walker.gameObject != null)
            Destroy(walker.gameObject);
    }

    /// <summary>
    /// Put the simulation on Pause
    /// </summary>
    public void Pause()
    {
        if (!cam.alignmentCompleted)
            return;

        Paused = true;
        // While paused, the camera orbits instead of following.
        cam.SetCamMode(CamMode.RotateAround);
    }

    private void Update()
    {
        UpdateModule();
    }

    /// <summary>
    /// Called during module initialization, put at coroutine because of the surcharge of this function in other module
    /// </summary>
    /// <param name="pStyle"></param>
    /// <param name="pNode"></param>
    /// <param name="pLanguage"></param>
    /// <returns></returns>
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        cam = BaseApplication.GetInstance().CameraMgr;
        coordSystem = BaseApplication.GetInstance().CoordSystem;
        walker_camera = new GameObject("walker").transform;
        // 80 m/s at speed factor 1, expressed in world units through the scale.
        baseSpeed = 80 * coordSystem.Scale;
        animationFrac = 0f * coordSystem.Scale;

        yield break;
    }

    private void CreateWalker()
    {
        // Default model used when the track style has no simulationObject entry.
        string carModelName = "Arrow3D";

        if (mCurrentData != null && mCurrentData.Behaviour.MainStyle != null && mCurrentData.Behaviour.MainStyle.InfoExistAndNotNullOrEmpty(TrackStyle.simulationObject))
        {
            carModelName = mCurrentData.Behaviour.MainStyle.GetString(TrackStyle.simulationObject);
        }

        // Loaded by name from a Resources folder, then parented under this module as its first
        // child.
        walker = Instantiate(Resources.Load<GameObject>(carModelName)).transform;
        walker.localScale = Vector3.one;

        walker.SetParent(transform);
        walker.SetAsFirstSibling();
    }

    /// <summary>
    /// Set the module mode
    /// </summary>
    /// <param name="pMode"> 0 -> Activate, 1 -> Deactivate </param>
    /// <returns></returns>
    public bool SetMode(int pMode)
    {
        // 0 activates and 1 deactivates; any other value changes nothing, and the result is true
        // in every case.
        switch (pMode)
        {
            case (0):
                Activate();
                break;
            case (1):
                Deactivate();
                break;
        }

        return true;
    }

    /// <summary>
    /// Update the vehicle along the path
    /// </summary>
    public void UpdateModule()
    {
        // Frozen when no track is set and while FirstPlay aligns the camera.
        if (mCurrentData == null || cameraMoving)
            return;

        if (walker != null)
            MoveWalker();

        UpdateWalkerScale();
    }


    public void SetSpeedFactor(float speed)
    {
        speedFactor = speed;
        // Values above 16 wrap back to 1; e.g. 32 becomes 1.
        if (speedFactor > 16)
            speedFactor = 1;

        // Truncated to int for the camera follow speed and for the switch; e.g. 2.5 acts as 2.
        cam.SetFollowSpeed((int)speedFactor);

        float unitScale = BaseApplication.GetInstance().CoordSystem.Scale;

        // Default for factors not listed below; for those, viewDistance keeps its previous value.
        // Factors 1, 2, 4, 8 and 16 raise distance, look-ahead and camera smoothing together.
        lookAtDistance = 10 * unitScale;

        switch ((int)speedFactor)
        {
            case 1:
                viewDistance = 300 * unitScale;
                lookAtDistance = 15 * unitScale;
                cam.smoothFactor = 0.5f;
                break;
            case 2:
                viewDistance = 400 * unitScale;
                lookAtDistance = 20 * unitScale;
                cam.smoothFactor = 0.55f;
                break;
            case 4:
                viewDistance = 500 * unitScale;
                lookAtDistance = 30 * unitScale;
                cam.smoothFactor = 0.6f;
                break;
            case 8:
                viewDistance = 800 * unitScale;
                lookAtDistance = 60 * unitScale;
                cam.smoothFactor = 0.75f;
                break;
            case 16:
                viewDistance = 1400 * unitScale;
                lookAtDistance = 120 * unitScale;
                cam.smoothFactor = 1.1f;
                break;
        }
    }
    
    private void MoveWalker(bool force = false)
    {
        if (walker == null)
            return;

        Vector3 newLookAt = Vector3.zero;

        // Moving branch runs while playing, or once with force from FirstPlay.
        if (!Paused || force)
        {
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out newLookAt);

            Quaternion lastRotation;

            lastRotation = walker.rotation;
            walker.LookAt(walker.position + newLookAt);
            // Blends 30% toward the new heading each frame to soften turns.
            walker.rotation = Quaternion.Lerp(lastRotation, walker.rotation, 0.3f);

            // Point 240 frames' worth of advance ahead (60 * 4 times this frame's step); its
            // direction from the marker decides where the camera sits and looks.
            float nextAnimationFrac = animationFrac + speedInMeterPerSecond * 60 * 4 * (1 / mTrackUse.TotalLength) * Time.smoothDeltaTime; 

            walker_camera.position = mTrackUse.GetPosOnTrack(nextAnimationFrac, out newLookAt);

            if (lSavePosition == Vector3.zero)
                lSavePosition = walker.position;

            Vector3 p = walker_camera.position - walker.position;
            // Camera goes viewDistance behind the marker along that direction, then is raised by
            // tan(32°) ≈ 0.625 times viewDistance; e.g. 300 units back gives about 187 units up.
            Vector3 d = walker.position - p.normalized * viewDistance;

            float lookAtDif = Mathf.Tan(Mathf.Deg2Rad * 64f / 2) * viewDistance;
            d.y += lookAtDif;

            cam.follow_LookPosition = walker.position + (p.normalized * lookAtDistance);
            cam.follow_Position = d;

            // Advance per second is speed over total length; e.g. 160 units/s on an 8000-unit
            // track adds 0.02 per second, so the run lasts 50 s.
            animationFrac += speedInMeterPerSecond * (1 / mTrackUse.TotalLength) * Time.smoothDeltaTime;

            lSavePosition = walker_camera.position;
        }
        else
        {
            // Paused: the marker snaps to animationFrac, so SetProgression moves it, and the
            // camera looks straight at it.
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out newLookAt);
            walker_camera.position = walker.position;
            cam.follow_LookPosition = walker.position;
        }

        // The run ends once animationFrac exceeds 1 by more than two frame steps; the forced call
        // from FirstPlay never ends it.
        if (animationFrac > 1 + speedInMeterPerSecond * (1 / mTrackUse.TotalLength) * Time.smoothDeltaTime * 2 && !force)
        {
            simulationEnded?.Invoke(this, null);
            Stop();
        }
    }

    /// <summary>
    /// Variant in which the camera stays at the pose saved by FirstPlay and only turns toward the
    /// marker; turns blend at 10%, and reaching the end calls Stop without raising simulationEnded.
    /// </summary>
    private void MoveWalker_Selection()
    {
        Vector3 newLookAt = Vector3.zero;
        if (!Paused)
        {
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out newLookAt);

            Quaternion lastRotation;

            lastRotation = walker.rotation;
            walker.LookAt(walker.position + newLookAt);
            walker.rotation = Quaternion.Lerp(lastRotation, walker.rotation, 0.1f);

            float nextAnimationFrac = animationFrac + speedInMeterPerSecond * 60 * 4 * (1 / mTrackUse.TotalLength) * Time.smoothDeltaTime;

            walker_camera.position = mTrackUse.GetPosOnTrack(nextAnimationFrac, out newLookAt);

            if (lSavePosition == Vector3.zero)
                lSavePosition = walker.position;

            Vector3 p = walker_camera.position - walker.position;
            Vector3 d = walker.position - p.normalized * viewDistance;

            float lookAtDif = Mathf.Tan(Mathf.Deg2Rad * 64f / 2) * viewDistance;
            d.y += lookAtDif;

            cam.follow_LookPosition = walker.position + (p.normalized * lookAtDistance);
            cam.follow_Position = savePos;

            lSavePosition = walker_camera.position;

            cam.smoothFactor = 1;
        }
        else if (isPlaying)
        {
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out newLookAt);
            walker_camera.position = walker.position;
            cam.follow_LookPosition = walker.position;
        }

        if (animationFrac > 1 + speedInMeterPerSecond * (1 / mTrackUse.TotalLength) * Time.smoothDeltaTime * 2)
        {
            Stop();
        }
    }

    private void UpdateWalkerScale()
    {
        if (walker != null)
            walker.localScale = Vector3.one * Mathf.Max(1, Vector3.Distance(walker.position, cam.transform.position) / 7.5f);
    }

    public void UpdateLanguage()
    {
        
    }
}
