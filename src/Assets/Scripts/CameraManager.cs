/*
 * Creates and drives a Unity camera that moves over terrain supplied by an IWorldManager. Setup
 * must run first: it adds the Camera, reads clip planes and scaled altitude limits from
 * configuration, and stores the world. Update then picks per-frame behaviour from Mode (follow
 * target, rotate around, or touch pan and zoom) and adds arrow-key nudges. Position changes pass
 * through ApplyTerrainCollision and ApplyAreaLimits, which lift the camera toward its terrain
 * clearance and pull it back inside the configured limit polygon and under maxAltitude. Animated
 * moves run as coroutines, coordinated through the alignmentCompleted and animateOriCompleted
 * flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
// ------------------------- CameraManager -------------------------
// This module handles all types of camera positionning, rotation, axis modification.
// -----------------------------------------------------------------

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Clearance kept above the terrain by ApplyTerrainCollision, and the low end of the zoom speed
    /// ratio in MoveFromUser. Setup replaces this default with the configured value times the
    /// coordinate system scale.
    /// </summary>
    public float minAltitudeAboveTerrain = 10.0f;
    /// <summary>
    /// Compared with the absolute world Y of the camera by ApplyAreaLimits, not with height above
    /// terrain. Setup replaces it with the configured value times the scale.
    /// </summary>
    public float maxAltitude = 100.0f;

    /// <summary>
    /// Smooth time, in seconds, for the SmoothDamp in DampenedLookAt; SetDampeningInertia changes
    /// it.
    /// </summary>
    float dampeningSmoothTime = 0.8f;
    /// <summary>
    /// Squaring this offset gives a sqrMagnitude of float infinity, which exceeds the 2500
    /// threshold in CamCenterOnMap.
    /// </summary>
    Vector3 lastCamCenterPosition = Vector3.up * float.MaxValue; // far from any position: the first CamCenterOnMap casts a ray on the terrain
    /// <summary>
    /// Starts true, so the first frame of MoveFromUser with no pan or zoom calls world.SetCubeMap
    /// once.
    /// </summary>
    bool m_CubeMapNeedUpdate = true;

    Camera cam;
    /// <summary>
    /// Written only inside this class: by Setup, SetCamMode and GoTo.
    /// </summary>
    public CamMode Mode { get; private set; }
    IWorldManager world;

    /// <summary>
    /// State for the SmoothDamp in DampenedLookAt; Activate, ResetDampening and
    /// ResetDampeningAndTarget clear or replace it.
    /// </summary>
    Vector3 dampenedTarget;
    Vector3 dampeningVelocity;

    /// <summary>
    /// Captured from the transform at the end of Setup and again when a rotate-around animation
    /// finishes or is aborted.
    /// </summary>
    public Quaternion baseOrientation;
    /// <summary>
    /// Last position accepted by ApplyTerrainCollision; a move made with sliding disallowed that
    /// would need lifting is undone by restoring this value.
    /// </summary>
    Vector3 lastPosition;
    /// <summary>
    /// Reused by CamCenterOnMap, which overwrites its origin and direction with the current
    /// transform on each call.
    /// </summary>
    Ray mRay;
    /// <summary>
    /// Terrain height at the last full raycast; it sets the horizontal plane used while the camera
    /// stays within 50 units of that raycast.
    /// </summary>
    float lastCamCenterHeight;

    // Before changing the view, save axis positions when it is in BasicMode (see SetRectView()).
	public Rect BaseRect { get; private set; }
    // To FolowTarget 2D track, we need to modify the view.
    public Rect FollowRect { get; private set; }
    // for convenience.
    public Rect RectView { get; set; }
    /// <summary>
    /// Viewport point at the left edge and vertical middle of the camera; Radius casts its ray
    /// through it.
    /// </summary>
    Vector3 lradiusVec = new Vector3(0.0f, 0.5f, 0.0f);

    /// <summary>
    /// Set this rectangle view, in viewport coordinates.<br />
    /// (0,0) is the lower-left corner of the camera's screen.<br />
    /// (1,0) is the lower-right corner.<br />
    /// (0,1) is the upper-left corner.<br />
    /// (1,1) is the upper-right corner.<br />
    /// </summary>
    public void SetRectView(Rect view)
    {
        // With one rectangle the base and follow views are the same, and the current view returns
        // to it.
        BaseRect = view;
        FollowRect = view;
        RectView = BaseRect;
	}

    /// <summary>
    /// RectView starts on the base rectangle; the follow rectangle only takes effect when
    /// AlignWithTrackBegining switches to it.
    /// </summary>
    public void SetRectView(Rect baseRect, Rect followRect)
    {
        BaseRect = baseRect;
        FollowRect = followRect;
        RectView = BaseRect;
    }
    
	/// <summary>
	/// Sets the current view mode cam, xcept for 2D track modes where this
    /// method cannot be called directly (use MetaApp instead).
	/// </summary>
	/// <param name="pMode">Basic | FollowTarget 2D | RotateAround | None.</param>
	/// <param name="pTarget">Camera target, only relevant for 2 first modes.</param>
	public void SetCamMode(CamMode pMode, Transform pTarget = null)
	{
        // The target is replaced even when the mode does not change, so calling again with the
        // same mode only swaps the target.
        CurrentTarget = pTarget;

        // The early return also skips the dampened-target snap and the CamRotatorModule refresh
        // below.
        if (Mode == pMode)
            return;

        Mode = pMode;

		switch (pMode)
		{
			case CamMode.FollowTarget:
				// Entering FollowTarget snaps the dampened target onto the target, so
				// DampenedLookAt starts from it instead of swinging in from an old point. A null
				// pTarget throws here when position is read.
				dampenedTarget = CurrentTarget.position;
				break;
            default:
                break;
		}
        CamRotatorModule crModule;
        // Only a registered CamRotatorModule is told about the new mode; without one the mode
        // change still stands.
        if (BaseApplication.GetModule(out crModule))
        {
            crModule.UpdateModule();
        }
    }

    /// <summary>
    /// Finds where the camera's forward ray meets the ground. A full terrain raycast runs only when
    /// the camera has moved more than 50 units, 2500 squared, from the last raycast position;
    /// otherwise the ray is cut with a horizontal plane at the last hit height. Example: after
    /// moving 30 units the squared distance is 900, so the cheaper plane intersection is used.
    /// </summary>
    public Vector3 CamCenterOnMap()
    {
        Vector3 centerpos = Vector3.zero;

        mRay.origin = transform.position;
        mRay.direction = transform.forward;

        if ((this.lastCamCenterPosition - this.transform.position).sqrMagnitude > (50 * 50))
        {
            // Recording the position and the hit height makes the next calls within 50 units reuse
            // the plane instead of the terrain.
            world.RaycastOnTerrain(mRay, out centerpos);
            this.lastCamCenterPosition = this.transform.position;
            // save height for next iteration
            this.lastCamCenterHeight = centerpos.y;
        }
        else
        {
            // find intersection of ray with known height plane.
            Plane plane = new Plane(Vector3.up, new Vector3(0, this.lastCamCenterHeight, 0));
            float dist;
            // dist is the distance along the forward ray to the plane at the remembered height.
            plane.Raycast(mRay, out dist);
            centerpos = mRay.GetPoint(dist);
        }

        return centerpos;
    }

    /// <summary>
    /// Distance on the ground from the terrain point under the left-middle edge of the viewport to
    /// the terrain point at the view centre. It costs one terrain raycast plus whatever
    /// CamCenterOnMap does.
    /// </summary>
    public float Radius()
    {
        Vector3 radiusPoint ;        

        world.RaycastOnTerrain(cam.ViewportPointToRay(lradiusVec), out radiusPoint);
        return Vector3.Distance(radiusPoint, CamCenterOnMap());
    }

    public bool ObjectIsVisible(Transform pTr)
    {            
        // Screen coordinates in pixels, with z the depth in front of the camera.
        Vector3 pos = cam.WorldToScreenPoint(pTr.position);
        
        // z > 0 rejects points behind the camera. The bounds are strict and use the whole Screen,
        // not RectView, so a point exactly on the edge counts as not visible.
        return (pos.z > 0 && pos.x > 0 && pos.x < Screen.width && pos.y > 0 && pos.y < Screen.height);
    }

    public Camera GetCamera()
    {
        return cam;
    }

    /// <summary>
    /// Direction of the move that first carried the camera above maxAltitude, reused by
    /// ApplyAreaLimits while the camera stays above it.
    /// </summary>
    Vector3 intersectionWithMaxAltitudePlaneVelocity = Vector3.zero;
    /// <summary>
    /// Crossing point on the maxAltitude plane; null until the camera first rises above the ceiling
    /// from a position at or below it.
    /// </summary>
    Vector3? intersectionWithMaxAltitudePlane;
    
    /// <summary>
    /// Written by Translate before each move, so ApplyAreaLimits can tell which frame crossed the
    /// ceiling.
    /// </summary>
    Vector3 positionBeforeLastTranslate = Vector3.zero;
    
    /// <summary>
    /// Must be called before Update or any method that uses cam or world. It sets the starting
    /// pose, clip planes and scaled limits, then records baseOrientation from the configured
    /// rotation.
    /// </summary>
    public void Setup(IWorldManager w)
    {
		RectView = BaseRect;
        Mode = CamMode.Basic;

        // Camera creation
        cam = gameObject.AddComponent<Camera>();
        mRay = new Ray();

        // Position & orientation
        gameObject.transform.position = new Vector3(0.0f, 20.0f, 0.0f);
        // The configured rotation is read as Euler angles in degrees.
        gameObject.transform.rotation = Quaternion.Euler(ConfigurationManager.GetInitialRotation());

        cam.farClipPlane = ConfigurationManager.GetFarPlane();
        cam.nearClipPlane = ConfigurationManager.GetNearPlane();

		// The Camera always renders full screen; RectView only affects the centering and follow
		// calculations.
		cam.rect = new Rect(0.0f, 0.0f, 1, 1);

        // Configured distances are multiplied by the coordinate system scale; for example a
        // configured 10 with scale 0.5 gives 5 world units.
        povDistance = ConfigurationManager.GetPOVDist() * BaseApplication.GetInstance().CoordSystem.Scale;
        minAltitudeAboveTerrain = ConfigurationManager.GetMinAltAboveTerrain() * BaseApplication.GetInstance().CoordSystem.Scale;
        maxAltitude = ConfigurationManager.GetMaxAltAboveTerrain() * BaseApplication.GetInstance().CoordSystem.Scale;

        dampeningVelocity = Vector3.zero;

		// ApplyTerrainCollision does nothing while world is null, so it has no effect before this
		// assignment.
		world = w;

        baseOrientation = transform.rotation;
    }

    public float povDistance = 0.0f;
    
    /// <summary>
    /// Smooth time for the rotation SmoothDamp in RotateFromUser.
    /// </summary>
    float latencyRotation = 0.2f;
    Vector3 positionVelocity = Vector3.zero;
    
    /// <summary>
    /// Runs once per frame. FollowTarget and RotateAround have their own handlers; every other
    /// mode, including GoTo and AlignWithTrack, falls through to touch pan and zoom. Keyboard pitch
    /// and orbit are applied afterwards in every mode.
    /// </summary>
    void Update()
    {
        switch (Mode)
		{
			case CamMode.FollowTarget:
				FollowTarget();
				break;
            case CamMode.RotateAround:
                // The frame's change in the touch centroid, in screen pixels, drives yaw and
                // pitch.
                RotateFromUser(TouchManager.Instance.touchesCentroidDeltaPos);
                break;
            default:
                MoveFromUser();
                break;
        }
        // Degrees per arrow key step: 1 normally, 5 with Control held.
        float debugFactor = 1.0f;
        // The 'Control' key substantially increase the effect of key presses
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            debugFactor = 5.0f;
        }

        // GetKeyDown fires only on the frame a key is pressed, so each press gives one step;
        // pitching around local right by a negative angle tilts the view up.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {            
            cam.transform.Rotate(Vector3.right, -debugFactor, Space.Self);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {            
            cam.transform.Rotate(Vector3.right, debugFactor, Space.Self);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {                        
            // Orbits around the map point at the view centre through the application's registered
            // CameraMgr instance.
            BaseApplication.GetInstance().CameraMgr.RotateCamAround(-debugFactor);                        
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            BaseApplication.GetInstance().CameraMgr.RotateCamAround(debugFactor);
        }

        // The 'shift' key slow down movements
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // Held keys now rotate continuously at a tenth of the step each frame: 0.1 degree, or
            // 0.5 with Control. On the frame of the press both blocks run, so Shift+Up turns 1 +
            // 0.1 = 1.1 degrees that frame.
            debugFactor /= 10.0f;
            if (Input.GetKey(KeyCode.UpArrow))
            {                
                cam.transform.Rotate(Vector3.right, -debugFactor, Space.Self);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {                
                cam.transform.Rotate(Vector3.right, debugFactor, Space.Self);
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {                
                BaseApplication.GetInstance().CameraMgr.RotateCamAround(-debugFactor);
            }
            else if (Input.GetKey(KeyCode.LeftArrow))
            {                
                BaseApplication.GetInstance().CameraMgr.RotateCamAround(debugFactor);
            }
        }
    }

    private float mCurrentGrabDelta = 0.0f;
    Vector3 targetZoom = Vector3.zero;

    /// <summary>
    /// Per-frame touch handling: pan, then inertial zoom toward the pinch point, then a cube map
    /// refresh once motion stops. It does nothing if no TouchManager instance exists.
    /// </summary>
    public void MoveFromUser()
    {
        TouchManager touchManager = TouchManager.Instance;
        if (touchManager == null)
        {
            return;
        }

        Vector3 lDeltaPos = touchManager.projectedDeltaPos;
        // Moving by the negated delta makes the ground appear to follow the finger; Translate
        // applies only 80% of it and then the collision and limits.
        Translate(-lDeltaPos, Space.World);

        // -------------------- ZOOM IN / OUT -------------------------
        float camHeightRatio = (transform.position.y - minAltitudeAboveTerrain) / (maxAltitude - minAltitudeAboveTerrain);
        // The height ratio r = (y − min)/(max − min) is turned into ((r + 0.25) × 2)², clamped to
        // 1..5, so zoom is faster when high. At r = 0 this gives 0.25, clamped to 1; at r = 0.5 it
        // gives 2.25; at r = 1 it gives 6.25, clamped to 5.
        camHeightRatio = (camHeightRatio + 0.25f) * 2.0f;
        camHeightRatio = Mathf.Clamp(camHeightRatio * camHeightRatio, 1.0f, 5.000f);

        // While pinching, the zoom target is refreshed and the step moves halfway toward the
        // scaled grab radius each frame. After release the step decays by 10% per frame, which
        // gives the zoom its inertia.
        if (touchManager.grabDeltaRadius != 0.0f)
        {
            targetZoom = touchManager.zoomTargetPos;            
            mCurrentGrabDelta = Mathf.Lerp(mCurrentGrabDelta, touchManager.grabDeltaRadius * 0.05f * camHeightRatio, 0.5f);
        }
        else
        {
            mCurrentGrabDelta = Mathf.Lerp(mCurrentGrabDelta, 0.0f, 0.1f);
        }
        // Moves along the direction to the last pinch target, so inertia after release keeps
        // heading to the same point. Sliding is disallowed, so a step that would need lifting off
        // the terrain is undone. A camera exactly at targetZoom gets a zero direction and does not
        // move.
        Translate(mCurrentGrabDelta * (targetZoom - GetPos()).normalized, Space.World, false);

        float epsilon = 0.00001f;
        // The flag is raised as soon as pan or zoom moves more than epsilon.
        if (!m_CubeMapNeedUpdate)
        {
            
            if (lDeltaPos.magnitude > epsilon || mCurrentGrabDelta > epsilon)
            {
                m_CubeMapNeedUpdate = true;
            }
        }
        
        if (m_CubeMapNeedUpdate)
        {
            
            // The first frame with both pan and zoom below epsilon clears the flag and refreshes
            // the world cube map, so the refresh runs once per stop and not every frame.
            if (touchManager.projectedDeltaPos.magnitude < epsilon && mCurrentGrabDelta < epsilon)
            {
                m_CubeMapNeedUpdate = false;
                world.SetCubeMap();
            }
        }

    }

	/// <summary>
	/// Used to activate camera. You should call it only from MetaApp.
	/// </summary>
    public void Activate()
    {
        // dampenedTarget is set to the world origin, so the next DampenedLookAt eases in from
        // there unless ResetDampeningAndTarget is called first.
        gameObject.SetActive(true);
        dampeningVelocity = Vector3.zero;
        dampenedTarget = Vector3.zero;
    }

	/// <summary>
	/// Used to deactivate camera. You should call it only from MetaApp.
	/// </summary>
	public void Deactivate()
	{
		// Unlike Activate, dampenedTarget is kept here.
		gameObject.SetActive(false);
        dampeningVelocity = Vector3.zero;
	}

	/// <summary>
	/// Cast a ray to a given point on screen.
	/// </summary>
	/// <param name="position">Positionvector, in screen space unit.</param>
	/// <returns>A ray from camera position and to position point */.</returns>
	public Ray ScreenPointToRay(Vector3 position)
	{
		return cam.ScreenPointToRay(position);
	}

	/// <summary>
	/// Project a point to the camera viewport.<br />
	/// (0,0) is the lower-left corner of the camera's screen.<br />
	/// Screen.width is the upper-right corner (x).<br />
	/// Screen.height is the upper-right corner (y).<br />
	/// </summary>
	public Vector3 WorldToScreenPoint(Vector3 position)
	{
		return cam.WorldToScreenPoint(position);
	}
    
    /// <summary>
    /// Lifts the camera gradually toward its clearance. The depth below the wanted height is
    /// corrected by only 5% per call, but the camera is never left lower than 0.5 above the
    /// terrain. Example: terrain 100, clearance 10, y 105 gives depth 5 and new height max(100.5,
    /// 105.25) = 105.25; y 99 gives depth 11 and max(100.5, 99.55) = 100.5.
    /// </summary>
    void ApplyTerrainCollision(float altitudeAboveTerrain, bool allowSlinding = true)
    {
        if (world != null) {
            float lTerrainAltitude = world.GetTerrainAltitudeUnder(transform.position);

            // Zero when the camera already meets the clearance, so only lifting, never lowering,
            // can result.
            float lCollisionDepth = Mathf.Max(lTerrainAltitude + altitudeAboveTerrain - transform.position.y, 0);

            float lResponseCoef = 0.05f;
            float lVisualMargin = 0.5f;
            float lNewHeight = Mathf.Max(lTerrainAltitude + lVisualMargin, transform.position.y + lCollisionDepth * lResponseCoef);

            
            // When sliding is disallowed, any call that would raise the camera restores the last
            // accepted position instead, rejecting the move.
            if (!allowSlinding && transform.position.y < lNewHeight)
            {
                transform.position = lastPosition;
            }
            else
            {
                transform.position = new Vector3(transform.position.x, lNewHeight, transform.position.z);
            }

            // Updated on every call, so the next rejection goes back only one step.
            lastPosition = transform.position;
        }
    }
    
    /// <summary>
    /// Keeps the camera inside the configured area and below the ceiling. The horizontal test uses
    /// the view centre on the map rather than the camera position, and runs only when the first
    /// limit ring has more than 4 points. The ceiling check runs whether or not a limit is
    /// configured.
    /// </summary>
    void ApplyAreaLimits() {                        
        
        Vector3 newCamPosition = transform.position;
        List<List<Vector3>> lCamLimit = ConfigurationManager.GetCamLimit();
        Vector3 xzForce = Vector3.zero;
        if (lCamLimit.Count > 0 && lCamLimit[0].Count > 4)
        {            
            Vector3 lCenterpoint = CamCenterOnMap();
            
            //--------------------border
            bool contains = Geometry.InsideShape(lCenterpoint, lCamLimit, false);
            // The containment test takes every ring, but the nearest border point is searched on
            // the first ring only.
            if (!contains)
            {
                // find closest point on border
                float d;
                Vector3 toBorder = Mathfx.GetNearestPoint(lCenterpoint, lCamLimit[0].ToArray(), out d) - lCenterpoint;
                // Zeroing y makes the correction purely horizontal, shifting the camera by the
                // offset from the view centre to the border.
                toBorder.y = 0f;
                newCamPosition += toBorder;
            }
        }
        //--------------------height
        if (newCamPosition.y > maxAltitude) // above max
        {            
            // Only on the frame the camera rises above the ceiling are the move direction and
            // crossing point recorded; later frames above the ceiling reuse them.
            if (this.positionBeforeLastTranslate.y <= maxAltitude) // was under max on prec frame
            {
                intersectionWithMaxAltitudePlaneVelocity = newCamPosition - positionBeforeLastTranslate;
                intersectionWithMaxAltitudePlane = Geometry.GetRayPlaneIntersectionPoint(Vector3.up*maxAltitude, Vector3.up, newCamPosition,intersectionWithMaxAltitudePlaneVelocity.normalized);
            }
            if(intersectionWithMaxAltitudePlane.HasValue)
            {
                Vector3 intersectionWithMaxAltitudePlaneV = intersectionWithMaxAltitudePlane.Value;
                float f = (intersectionWithMaxAltitudePlaneV - newCamPosition).magnitude;
                float damping = 0.15f; //about : a camera height = the actual distance to the intersection point is reasonable                                
                // The pull is 0.15 of the distance to the crossing point, along the recorded move
                // direction, vertical part included. Example: 20 units away gives a 3 unit pull
                // back per call.
                xzForce = intersectionWithMaxAltitudePlaneVelocity.normalized * f * Mathf.Clamp(damping, 0f, 1f);
            }                                                
        }

        // Subtracting the pull moves the camera back against the direction it came from; with no
        // ceiling crossing xzForce is zero.
        transform.position = newCamPosition - xzForce;            
    }

    public Vector3 GetPos()
    {
        return transform.position;
    }

    public Quaternion GetRot()
    {
        return transform.rotation;
    }

    /// <summary>
    /// The requested position is then corrected for terrain and area limits, so the final position
    /// can differ from the argument.
    /// </summary>
    public void SetPos(Vector3 position)
    {
        transform.position = position;
        ApplyTerrainCollision(minAltitudeAboveTerrain);
        ApplyAreaLimits();
    }

    /// <summary>
    /// Only 80% of the translation is kept: a request of (10, 0, 0) moves 8 units before collision
    /// and limits. The starting position is stored first for the ceiling test in ApplyAreaLimits.
    /// </summary>
    public void Translate(Vector3 translation, Space relativeTo = Space.World, bool allowSliding = true)
    {
        positionBeforeLastTranslate = transform.position;
        transform.Translate(translation, relativeTo);
        transform.position = Vector3.Lerp(positionBeforeLastTranslate, transform.position, 0.8f);
        ApplyTerrainCollision(minAltitudeAboveTerrain, allowSliding);
        ApplyAreaLimits();
    }

    /// <summary>
    /// Sets distance and altitude pairs scaled by the coordinate system for speeds 1, 2, 4, 8 and
    /// 16; any other value leaves both unchanged.
    /// </summary>
    public void SetFollowSpeed(int speed)
    {
        switch(speed)
        {
            case 1:
                TargetFollowDistance = 200f* BaseApplication.GetInstance().CoordSystem.Scale;
                TargetFollowAltitude = 100f * BaseApplication.GetInstance().CoordSystem.Scale;
                break;
            case 2:
                TargetFollowDistance = 250f * BaseApplication.GetInstance().CoordSystem.Scale;
                TargetFollowAltitude = 150f * BaseApplication.GetInstance().CoordSystem.Scale;
                break;
            case 4:
                TargetFollowDistance = 300f * BaseApplication.GetInstance().CoordSystem.Scale;
                TargetFollowAltitude = 200f * BaseApplication.GetInstance().CoordSystem.Scale;
                break;
            case 8:
                TargetFollowDistance = 400f * BaseApplication.GetInstance().CoordSystem.Scale;
                TargetFollowAltitude = 500f * BaseApplication.GetInstance().CoordSystem.Scale;
                break;
            case 16:
                TargetFollowDistance = 600f * BaseApplication.GetInstance().CoordSystem.Scale;
                TargetFollowAltitude = 650f * BaseApplication.GetInstance().CoordSystem.Scale;
                break;
        }
    }

    /// <summary>
    /// Unlike Translate, the full distance is applied and positionBeforeLastTranslate is not
    /// updated, so the ceiling test compares against the position before the last Translate call.
    /// </summary>
    public void ForwardTranslate(float zoomValue, bool allowSlinding = true) 
    {        
        transform.Translate(transform.forward * zoomValue, Space.World);        
        ApplyTerrainCollision(minAltitudeAboveTerrain, allowSlinding);
        ApplyAreaLimits();
    }

    public void SetRot(Quaternion q)
    {
        transform.rotation = q;
    }

    public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
    {
        transform.Rotate(axis, angle, relativeTo);
    }

    public void DoAnimateRotation(Vector3 center, Vector3 axis, float angle, float duration, Space relativeTo = Space.Self)
    {
        // A request made during a running rotation, or outside Basic mode, is ignored.
        if (rotate == false && Mode == CamMode.Basic)
        {
            rotate = true;
            StartCoroutine(AnimatingRotation(center, axis, angle, duration, relativeTo));
        }
    }

    /// <summary>
    /// True while an AnimatingRotation coroutine runs.
    /// </summary>
    bool rotate = false;

    /// <summary>
    /// The end pose is found by rotating once and undoing it. Each frame then starts again from the
    /// start pose and rotates by the elapsed fraction, so the path does not depend on frame rate
    /// and corrections from earlier frames do not build up.
    /// </summary>
    IEnumerator AnimatingRotation(Vector3 center, Vector3 axis, float angle, float duration, Space relativeTo = Space.Self)
    {
        float lTime = 0f;
        float lStartTime = Time.time;

        Quaternion startRotation = this.transform.rotation;
        Vector3 startPosition = this.transform.position;

        // We rotate a first time to get the expected orientation result on hand to slerp with
        this.transform.RotateAround(center, axis, angle);

        Quaternion endRotation = this.transform.rotation;
        Vector3 endPosition = this.transform.position;

        // Then, we return to the start orientation
        this.transform.rotation = startRotation;
        this.transform.position = startPosition;
        

        // We rotate progressively
        while (lTime < 1.0f)
        {
            lTime = (Time.time - lStartTime) / duration;

            // Resetting to the start pose first means each frame's area-limit correction applies
            // only to that frame's pose.
            this.transform.rotation = startRotation;
            this.transform.position = startPosition;
            this.transform.RotateAround(center, axis, angle* Mathf.Min(1.0f, lTime));
            ApplyAreaLimits();
            yield return null;
        }

        // We set all positionning to final values.
        this.transform.rotation = endRotation;
        // The exact precomputed end pose replaces the last interpolated one, then the area limits
        // are applied once more.
        this.transform.position = endPosition;
        ApplyAreaLimits();
        rotate = false;
    }

    public void LookAt(Vector3 target)
    {
        transform.LookAt(target);
    }

    public void DampenedLookAt(Vector3 target)
    {
        // Advances the smoothed look point one step toward target, using Time.deltaTime as the
        // step, so it is meant to be called once per frame.
        dampenedTarget = Vector3.SmoothDamp(dampenedTarget, target, ref dampeningVelocity, dampeningSmoothTime);
        LookAt(dampenedTarget);
    }

    public Vector3 GetDampeningVelocity()
    {
        return dampeningVelocity;
    }

    public void ResetDampening()
    {
        dampeningVelocity = Vector3.zero;
    }

    public void ResetDampeningAndTarget(Vector3 newTarget)
    {
        dampeningVelocity = Vector3.zero;
        // Jumps the smoothed look point straight to newTarget with no velocity, so there is no
        // catch-up motion.
        dampenedTarget = newTarget;
    }

    public void SetDampeningInertia(float value)
    {
        dampeningSmoothTime = value;
    }

    Vector2 velocityRotation = new Vector2(0, 0);
    Vector2 rotationDriver = new Vector2(0, 0);

    /// <summary>
    /// Active only in RotateAround mode. The touch delta is scaled by 0.1 degree per pixel: x yaws
    /// around world up, and y pitches around the camera's own right axis, but only if the resulting
    /// angle stays in the allowed range.
    /// </summary>
    public void RotateFromUser(Vector2 deltaScreenPosition)
    {
        if (Mode == CamMode.RotateAround)
        {
            rotationDriver = Vector2.SmoothDamp(rotationDriver, deltaScreenPosition * 0.1f, ref velocityRotation, latencyRotation, Mathf.Infinity, Time.deltaTime);
            rotationDriver = deltaScreenPosition * 0.1f;
            Rotate(Vector3.up, -rotationDriver.x, Space.World);

            float cameraAngle = cam.transform.eulerAngles.x + rotationDriver.y;
            // restrict
            if (  cameraAngle < 70 || cameraAngle > 300)
            {
                    Rotate(Vector3.right, rotationDriver.y, Space.Self);                                                        
            }
        }
    }

    /// <summary>
    /// Set by SetFollowSpeed; stays 0 until a listed speed is passed.
    /// </summary>
    public float TargetFollowDistance
    {
        get;
        set;
    }
    float TargetFollowAltitude
    {
        get;
        set;
    }

	private Transform mCurrentTarget = null;
	/// <summary>
	/// Plain backing field; SetCamMode assigns it on every call, even with null.
	/// </summary>
	public Transform CurrentTarget
	{
		get { return mCurrentTarget; }
		set { mCurrentTarget = value; }
	}

	/// <summary>
	/// FollowTarget reads these two points rather than CurrentTarget; nothing in this class writes
	/// them.
	/// </summary>
	public Vector3 follow_LookPosition = Vector3.zero;
	public Vector3 follow_Position = Vector3.zero;
	/// <summary>
	/// Builds a goal pose at follow_Position looking at follow_LookPosition, then shifts it
	/// sideways so the look point falls at the centre of RectView instead of the viewport centre.
	/// When smooth, only a Time.smoothDeltaTime fraction of the way is taken each frame (about 1.6%
	/// of the position at 60 fps). The camera is then kept 1 unit above the terrain.
	/// </summary>
	public void FollowTarget(bool smooth = true)
    {
        if(smooth)
        {
            Vector3 startCamPos = transform.position;
            Quaternion startCamRot = transform.rotation;

            transform.position = follow_Position;
            transform.LookAt(follow_LookPosition);
            positionVelocity = Vector3.zero;

            // RectView is in viewport units, so for a right-half view (0.5, 0, 0.5, 1) this centre
            // is (0.75, 0.5).
            Vector3 screenCenter = new Vector3(RectView.x + RectView.width / 2.0f, RectView.y + RectView.height / 2.0f, 0);
            
            Ray ray = cam.ViewportPointToRay(screenCenter);

            // The point on the centre ray at the same distance as the look point; the gap between
            // the two is how far off-centre the look point appears.
            Vector3 intersection = ray.GetPoint((follow_LookPosition - transform.position).magnitude);

            transform.position += (follow_LookPosition - intersection);

            transform.position = Vector3.Slerp(startCamPos, transform.position, Time.smoothDeltaTime);
            // Rotation moves more slowly than position because its fraction is divided by 1.5.
            transform.rotation = Quaternion.Slerp(startCamRot, transform.rotation, Time.smoothDeltaTime / 1.5f);
        }
        else
        {
            transform.position = follow_Position;
            transform.LookAt(follow_LookPosition);
            positionVelocity = Vector3.zero;

            Vector3 screenCenter = new Vector3(RectView.x + RectView.width / 2.0f, RectView.y + RectView.height / 2.0f, 0);            
            Ray ray = cam.ViewportPointToRay(screenCenter);

            Vector3 intersection = ray.GetPoint((follow_LookPosition - transform.position).magnitude);

            transform.position += (follow_LookPosition - intersection);
        }

        // A clearance of 1 is used here rather than minAltitudeAboveTerrain, so following can go
        // lower than free navigation.
        ApplyTerrainCollision(1.0f);
    }

    public bool animateOriCompleted = true;
    /// <summary>
    /// Starts without checking animateOriCompleted; the flag only reports that an animation is
    /// running.
    /// </summary>
    public void AnimateOri(Quaternion sourceOri, Quaternion targetOri, float duration)
    {
        StartCoroutine(_AnimateOri(sourceOri, targetOri, duration));
    }
    public bool alignmentCompleted = true;
    

    IEnumerator _AnimateOri(Quaternion sourceOri, Quaternion targetOri, float duration)
    {
        animateOriCompleted = false;

        float animationFrac = 0f;

        // The loop goes one frame past duration so the last Slerp fraction reaches at least 1.
        // Example: duration 1 and delta 0.02 keep it running while the fraction is at most 1.02.
        while (animationFrac <= duration + Time.deltaTime)
        {
            // anim
            transform.rotation = Quaternion.Slerp(sourceOri, targetOri, animationFrac / duration);
            animationFrac += Time.deltaTime;

            yield return null;
        }
        animateOriCompleted = true;
    }
    public float smoothFactor = 0.2f;
	/// <summary>
	/// Does not move the camera: returns the position that, with the current orientation, puts pt
	/// on the centre ray of RectView at distance lDist. A zero lDist uses minAltitudeAboveTerrain.
	/// Example: centre ray point (0, 0, 10) and pt (5, 0, 10) return the current position plus (5,
	/// 0, 0).
	/// </summary>
	public Vector3 CenteringCoordsOn(Vector3 pt, float lDist = 0)
	{
        Vector3 previousPos = transform.position;

        // Converts RectView from viewport fractions to pixels so ScreenPointToRay can take its
        // centre.
        Rect screenView = new Rect(RectView.x * cam.pixelWidth, RectView.y * cam.pixelHeight, RectView.width * cam.pixelWidth, RectView.height * cam.pixelHeight);

        Ray ray = ScreenPointToRay(screenView.center);

        if (lDist == 0)
        {
            lDist = minAltitudeAboveTerrain;
        }

        Vector3 intersectionWithScreenCenter = ray.origin + ray.direction * lDist;
        

        // Offset translation between the current screen center position and the input point
        Vector3 t = pt - intersectionWithScreenCenter;
        return previousPos + t;
	}

    public Vector3 CenteringCoordsOn(List<Vector3> pts)
    {
        // Copies the list into an array for the array overload.
        return CenteringCoordsOn(pts.ToArray());
    }

    /// <summary>
    /// Returns a point derived from the screen-edge geometry of pts; the camera is not moved. An
    /// empty array returns the current position.
    /// </summary>
    public Vector3 CenteringCoordsOn(Vector3[] pts)
    {
        var previousPos = gameObject.transform.position;

        if (pts.Length == 0)
        {             
            return previousPos;
        }

        // need to get a bounding box                
        var screenView = new Rect(RectView.x * cam.pixelWidth, RectView.y * cam.pixelHeight, RectView.width * cam.pixelWidth, RectView.height * cam.pixelHeight);

        // need to get the bounding box of normaly aligned points !
        Vector3 topBoxRayDir = cam.ScreenPointToRay(new Vector3(screenView.center.x, screenView.yMin, 0.0f)).direction;
        // Four rays through the middles of the RectView edges; only their directions are used, to
        // build planes through the camera.
        Vector3 bottomBoxRayDir = cam.ScreenPointToRay(new Vector3(screenView.center.x, screenView.yMax, 0.0f)).direction;
        Vector3 leftBoxRayDir = cam.ScreenPointToRay(new Vector3(screenView.xMin, screenView.center.y, 0.0f)).direction;
        Vector3 rightBoxRayDir = cam.ScreenPointToRay(new Vector3(screenView.xMax, screenView.center.y, 0.0f)).direction;

        

        // Starting at the most negative float makes the first point set every maximum.
        float ytopMax = float.MinValue, ybottomMax = float.MinValue, xleftMax = float.MinValue, xrightMax = float.MinValue;
        Vector3 ipytopMax = Vector3.zero;
        Vector3 ipybottomMax = Vector3.zero;
        Vector3 ipxleftMax = Vector3.zero;
        Vector3 ipxrightMax = Vector3.zero;

        Vector3 ipCamPosition = transform.position;
        // Each normal comes from a cross product of an edge ray direction with the camera's up or
        // right axis.
        Vector3 topPlaneNormal = Vector3.Cross(leftBoxRayDir, transform.up).normalized;
        Vector3 bottomPlaneNormal = -Vector3.Cross(rightBoxRayDir, transform.up).normalized;
        Vector3 leftPlaneNormal =  Vector3.Cross(bottomBoxRayDir, transform.right).normalized;
        Vector3 rightPlaneNormal = -Vector3.Cross(topBoxRayDir, transform.right).normalized;

        // For each plane, the point with the largest signed distance from the camera along its
        // normal is kept; the comparison is strict, so ties keep the earlier point.
        for (int i = 0; i < pts.Length; i++)
        {
            float ytop = Vector3.Dot(pts[i] - ipCamPosition, topPlaneNormal);
            float ybottom = Vector3.Dot(pts[i] - ipCamPosition, bottomPlaneNormal);
            float yleft = Vector3.Dot(pts[i] - ipCamPosition, leftPlaneNormal);
            float yright = Vector3.Dot(pts[i] - ipCamPosition, rightPlaneNormal);

            if (ytop > ytopMax)
            {
                ytopMax = ytop;
                ipytopMax = pts[i];
            }
            if (ybottom > ybottomMax)
            {
                ybottomMax = ybottom;
                ipybottomMax = pts[i];
            }
            if (yright > xrightMax)
            {
                xrightMax = yright;
                ipxrightMax = pts[i];
            }
            if (yleft > xleftMax)
            {
                xleftMax = yleft;
                ipxleftMax = pts[i];
            }
        }
        // place the center point on the 2 center boundings to compute the offset value
        Vector3 ipMax = (ipxrightMax + ipxleftMax) * 0.5f;

        // Now, we have the offset factor to place our point in the center. Let’s compute the new camera position…

        // first compute intersection point        
        Vector3 localIpytopMax = transform.InverseTransformPoint(ipytopMax);
        // Each extreme point gets a second point 10000 units back along an edge ray direction,
        // forming a line through the extreme parallel to that ray.
        Vector3 localIpytopMax2 = transform.InverseTransformPoint(ipytopMax - leftBoxRayDir * 10000);
        Vector3 localIpybottomMax = transform.InverseTransformPoint(ipybottomMax);
        Vector3 localIpybottomMax2 = transform.InverseTransformPoint(ipybottomMax - rightBoxRayDir * 10000);
                
        // Dropping local y puts both lines in the camera's local XZ plane, so they can be
        // intersected as coplanar lines.
        localIpytopMax = new Vector3(localIpytopMax.x, 0, localIpytopMax.z);
        localIpytopMax2 = new Vector3(localIpytopMax2.x, 0, localIpytopMax2.z);
        localIpybottomMax = new Vector3(localIpybottomMax.x, 0, localIpybottomMax.z);
        localIpybottomMax2 = new Vector3(localIpybottomMax2.x, 0, localIpybottomMax2.z);

        //from doc: If both lines a1 - a2 and b1 - b2 are coplanar and not parallel then ta is the intersection point of line a1 - a2 and line b1 - b2. Furthermore, ta and tb are the fractions of l along lines a and b where the two lines cross. 
        Vector3 centerPtInLocal = Geometry.GetIntersectionVector3(localIpytopMax, localIpytopMax2, localIpybottomMax, localIpybottomMax2);
        // Brings the intersection back to world space.
        Vector3 centerPt = transform.TransformPoint(centerPtInLocal);
        // model ray for navigation on terrain
                
        Vector3 tunnelArtificialCenterPlaneNormal = Vector3.Cross(transform.right, -topBoxRayDir).normalized;
        // Plane through the rightmost extreme point; its normal comes from the camera's right axis
        // and the top edge ray.
        Plane tunnelArtificialCenterPlane = new Plane(tunnelArtificialCenterPlaneNormal, ipxrightMax);
        // A ray along the camera's up axis starting 10000 units below the centre point, so it can
        // hit the plane from below.
        Ray rayAtCenterPtAlignedToZ = new Ray(centerPt - transform.up * 10000, transform.up);
        float distance = 0f;
        Vector3 centerPointRayPlaneIntersection = centerPt;
        Vector3 centerPointRayPlaneIntersectionJustesse = centerPt;
        // If either raycast misses, the result falls back to the previous candidate: centerPt, or
        // the first plane hit.
        if (tunnelArtificialCenterPlane.Raycast(rayAtCenterPtAlignedToZ, out distance))//j'étudie l'interseciton du ray et du plan
        {
            centerPointRayPlaneIntersection = centerPointRayPlaneIntersectionJustesse = rayAtCenterPtAlignedToZ.GetPoint(distance);

            tunnelArtificialCenterPlane = new Plane(transform.up, ipMax);
            Ray rayAtCenterPtAlignedToZ2 = new Ray(centerPointRayPlaneIntersection - transform.up * 10000, transform.up);
            Vector3 centerpointrayplaneintersection2 = centerPt;
            float ddd = 0f;
            if (tunnelArtificialCenterPlane.Raycast(rayAtCenterPtAlignedToZ2, out ddd))
            {
                centerpointrayplaneintersection2 = rayAtCenterPtAlignedToZ2.GetPoint(ddd);

                // The second candidate, on the plane through the midpoint of the left and right
                // extremes, replaces the first only when the first lies further along the camera's
                // up axis.
                if (Vector3.Dot(centerPointRayPlaneIntersectionJustesse - centerpointrayplaneintersection2, transform.up) > 0)
                    centerPointRayPlaneIntersection = centerpointrayplaneintersection2;
            }
        }

        return centerPointRayPlaneIntersection;
    }

    /// <summary>
    /// Pose before alignment, restored after FollowTarget(false) is used to compute the
    /// destination.
    /// </summary>
    Vector3 savePosTrackBegining;
    Quaternion saveRotTrackBegining;

	/// <summary>
	/// Ignored while a GoTo or alignment animation runs. It switches to AlignWithTrack through
	/// SetCamMode so the rotator module is notified, runs FollowTarget(false) only to get the
	/// destination pose, restores the current pose, and then animates there.
	/// </summary>
	public void AlignWithTrackBegining(Transform target, bool v2 = false)
	{
        if (!alignmentCompleted)
            return;
        
        SetCamMode(CamMode.AlignWithTrack, null);
        savePosTrackBegining = transform.position;
        saveRotTrackBegining = transform.rotation;

		CurrentTarget = target;
		FollowTarget(false); //we set the same mode to get the destination pos and rot

        // we need to save target values from FoloowTarget...
        Vector3 tgtPos = this.transform.position;
        Quaternion tgtRot = this.transform.rotation;

        // and to reset last camera's values !
        this.transform.position = savePosTrackBegining;
        this.transform.rotation = saveRotTrackBegining;

        if (!v2)
        {
            // The destination above was computed with the RectView in effect before this switch to
            // the follow view.
            RectView = FollowRect;
            // Two-second move with no height arc; with CamMode.None no mode change follows at the
            // end.
            StartCoroutine(_GoTo(tgtPos, tgtRot, 2.0f, CamMode.None, false));
        }
        else
        {
            StartCoroutine(_AlignWithTrackBegining(tgtPos, tgtRot, 3.0f));
        }
        
    }

    /// <summary>
    /// Two-phase move: the first half goes to a middle point, which is the target pointed back
    /// along the target's forward by the starting distance, while turning to look at the target.
    /// The second half goes to the target pose. Duration grows with the rotation: 180 degrees
    /// doubles it, and anything up to 90 leaves it unchanged.
    /// </summary>
    IEnumerator _AlignWithTrackBegining(Vector3 tgtPos, Quaternion tgtRot, float duration)
    {
        alignmentCompleted = false;

        float lTime = 0f;
        float lStartTime = Time.time;

        Vector3 lStartPos = this.transform.position;

        // First, compute intermediate pos
        Quaternion saveRotation = this.transform.rotation;

        float rotValue = Quaternion.Angle(saveRotation, tgtRot);
        // increase animation duration for some rotation values
        duration *= Mathf.Max(1.0f, rotValue / 90.0f);

        // The temporary object exists only to read the forward direction of tgtRot and is
        // destroyed straight away.
        GameObject fakeCamGO = new GameObject("fake");
        fakeCamGO.transform.position = tgtPos;
        fakeCamGO.transform.rotation = tgtRot;

        float distanceToTgt = (lStartPos - tgtPos).magnitude;
        Vector3 lMiddlePosition = fakeCamGO.transform.position - fakeCamGO.transform.forward * distanceToTgt;

        GameObject.Destroy(fakeCamGO);

        Quaternion tmpRotation = this.transform.rotation;

        // Until animation is over
        while (lTime <= 1f)
        {
            lTime = (Time.time - lStartTime) / duration;

            if(lTime < 0.5f)
            {
                transform.position = Mathfx.Hermite(lStartPos, lMiddlePosition, lTime*2f);
                
                // Each frame aims at the target and blends from the current rotation by a growing
                // fraction, so the turn builds on the previous frame; saveRotation keeps the last
                // result as the start of the second half.
                tmpRotation = this.transform.rotation;
                this.transform.LookAt(tgtPos);
                this.transform.rotation = Quaternion.Lerp(tmpRotation, this.transform.rotation, lTime*2f);
                saveRotation = this.transform.rotation;
            }
            else
            {
                transform.position = Mathfx.Hermite(lMiddlePosition, tgtPos, (lTime-0.5f)*2f);
                transform.rotation = Quaternion.Lerp(saveRotation, tgtRot, (lTime - 0.5f) * 2f);
            }

            yield return null;
        }
        
        // Ends on the exact target pose regardless of the last frame's fraction.
        transform.position = tgtPos;
        transform.rotation = tgtRot;
        alignmentCompleted = true;
    }

    public void GoTo(Vector3 tgtPos, bool pSlerp = true, CamMode nextMode = CamMode.None)
    {
        if (!alignmentCompleted)
            return;
        
        // Keeps the current rotation as the target rotation.
        GoTo(tgtPos,transform.rotation, pSlerp, nextMode);
    }

	/// <summary>
	/// Sets Mode to GoTo right away. If the target is below terrain altitude plus clearance, it is
	/// pulled back along the current forward by twice the shortfall. Example: terrain 50 and
	/// clearance 10 give 60; a target at y 55 is short by 5 and moves 10 units back. CamMode.None
	/// becomes Basic at the end.
	/// </summary>
	public void GoTo(Vector3 tgtPos, Quaternion tgtRot, bool pSlerp, CamMode nextMode = CamMode.None)
    {
        if (!alignmentCompleted)
            return;

        Mode = CamMode.GoTo;
        
       if (world != null)
         {
            this.lastPosition = this.transform.position;

            // Get terrain's altitude and test it with tgt altitude in case of tgt is under terrain. 
            float newCamAltitude = world.GetTerrainAltitudeUnder(tgtPos) + minAltitudeAboveTerrain;            
            if (newCamAltitude > tgtPos.y) // then the tgt pos is under terrain, so we need correcting it to see the object and the terrain aroud itself
                tgtPos -= transform.forward * (newCamAltitude - tgtPos.y) * 2f;
        }
        
        StartCoroutine(_GoTo(tgtPos, tgtRot, 1.0f, nextMode == CamMode.None ? CamMode.Basic : nextMode, pSlerp));
    }

    /// <summary>
    /// Blocks other GoTo and alignment calls until it finishes. Position and rotation are
    /// interpolated over duration seconds; with pSlerp the height rises to topY in the first half
    /// and falls to the target height in the second. Example: start y 100, target 200 units away at
    /// y 120 gives topY max(150, 120) = 150.
    /// </summary>
    IEnumerator _GoTo(Vector3 tgtPos, Quaternion tgtRot, float duration, CamMode nextMode, bool pSlerp)
    {
        alignmentCompleted = false;

        {
            float lTime = 0f;
            float lStartTime = Time.time;


            // Used for Hermite Cubic spline along height
            Vector3 lStartPos = this.transform.position;
            Quaternion lStartRot = this.transform.rotation;

            float startY = lStartPos.y;
            float endY = tgtPos.y;
            float topY = startY + Vector3.Distance(lStartPos, tgtPos) / 4.0f;
            topY = System.Math.Max(topY, endY);
            Vector3 newPos = Vector3.zero;
            while (lTime <= 1f)
            {
                lTime = (Time.time - lStartTime) / duration;

                newPos = Mathfx.Hermite(lStartPos, tgtPos, lTime);

                // Rotation
                transform.rotation = Quaternion.Lerp(lStartRot, tgtRot, lTime);

                // Position
                if (pSlerp)
                {
                    if (lTime < 0.5f)
                    {
                        newPos.y = Mathfx.Hermite(startY, topY, lTime * 2f);
                    }
                    else
                    {
                        newPos.y = Mathfx.Hermite(topY, endY, (lTime - 0.5f) * 2f);
                    }
                }

                transform.position = newPos;
                yield return null;
                // Limits and terrain clearance are applied after the yield, to the pose set on the
                // previous frame; the final assignments below then replace any such correction
                // with the exact target.
                ApplyAreaLimits();

                //This is a little bit tricky, because by doing that, we set y to a lower value than what was expected because we ajust it to terrain altitude
                //like raycast does. So the "consistant interpolation" is false from the middle of the animation. However, it enable to prevent the camera to 
                //reach the destination point but in a underground view... and finally ensure that the camera will be above terrain when beginning to se 
                //object. So it is less error prone to do that than nothing.

                ApplyTerrainCollision(minAltitudeAboveTerrain);
            }
        }

        // use exact coords at end
        transform.position = tgtPos;
        transform.rotation = tgtRot;
        
        // SetCamMode is called without a target, so it also clears CurrentTarget.
        if (nextMode != CamMode.None)
            SetCamMode(nextMode);
        
        alignmentCompleted = true;

    }

    public void GetPositionToSeeAllPoints(Vector3[] points, out Vector3 oPosition, Quaternion oRotation)
    {
        oPosition = this.transform.position;
        oRotation = this.transform.rotation;
    }

	/// <summary>
	/// Starts only when no orientation animation is running and the viewport centre ray hits the
	/// terrain; the camera then orbits around the point it hits.
	/// </summary>
	public void AnimateRotAround(float totalAngle, float duration)
	{
		if(animateOriCompleted)
        {
            Ray r = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			Vector3 aimedPointPosition;
			if (world.RaycastOnTerrain(r, out aimedPointPosition))
			{
				// The handle is kept so AbortRotAroundAnimation can stop this coroutine.
				this.rotAroundAnimationCoroutine = StartCoroutine(_AnimateRotAround(aimedPointPosition, totalAngle, duration));									
			}
		}
	}
    private Coroutine rotAroundAnimationCoroutine;

	public void AbortRotAroundAnimation()
	{
		// Stopping mid-orbit records the current rotation as baseOrientation, matching what a
		// finished orbit does.
		if (!animateOriCompleted)
		{
			StopCoroutine(this.rotAroundAnimationCoroutine);
			this.baseOrientation = this.cam.transform.rotation;
            animateOriCompleted = true;
        }
    }

	/// <summary>
	/// Orbits around pivot by totalAngle at no less than 20 degrees per second, eased so the middle
	/// of the turn is fastest. The ease factor is 1 − 0.5 × |half − max(done, 10)| / total; for 90
	/// degrees it is about 0.81 at the start, 1 at 45 and 0.75 at the end.
	/// </summary>
	IEnumerator _AnimateRotAround(Vector3 pivot, float totalAngle, float duration)
    {
        animateOriCompleted = false;

        float animationFrac = 0f;

        float absTotalAngle = Mathf.Abs(totalAngle);

        float anglePerSec = Mathf.Max( absTotalAngle / duration, 20);
        float cumulAngle = 0;

        while (cumulAngle < absTotalAngle)
        {            
            float angleTodo = anglePerSec * Time.deltaTime * Mathf.Max(.1f, 1f - Mathf.Abs(absTotalAngle*.5f - Mathf.Max(cumulAngle, 10)) / absTotalAngle *.5f);
            cumulAngle += angleTodo;

            // The final step is trimmed so the summed rotation equals the total exactly.
            if (cumulAngle > absTotalAngle)
            {
                angleTodo -= cumulAngle - absTotalAngle;
            }
            transform.RotateAround(pivot, Vector3.up, angleTodo* Mathf.Sign(totalAngle));
            ApplyTerrainCollision(minAltitudeAboveTerrain);
            ApplyAreaLimits();
            animationFrac += Time.deltaTime;

            // Each step waits for the end of the frame before the next one.
            yield return new WaitForEndOfFrame();
        }
        baseOrientation = cam.transform.rotation;
        animateOriCompleted = true;
    }

    // remplace par l'autre
    IEnumerator _AnimateRotAround_deprec(Vector3 pivot, float totalAngle, float duration)
    {
        animateOriCompleted = false;
        
        float animationFrac = 0f;

        // totalAngle sets only the speed; for a positive angle the loop stops after a fixed 90
        // degrees. Its ease factor 1 − |45 − max(done, 10)| / 45 runs from about 0.22 at the start
        // to 1 at 45 degrees, with a 0.1 floor.
        float anglePerSec = totalAngle / duration;
        float cumulAngle = 0;

        while (cumulAngle < 90)
        {
            float angleTodo = anglePerSec * Time.deltaTime * Mathf.Max(.1f, 1f - Mathf.Abs(45 - Mathf.Max(cumulAngle, 10)) / 45f);
            cumulAngle += angleTodo;

            if (cumulAngle > 90)
            {
                angleTodo -= cumulAngle -90;
            }

            transform.RotateAround(pivot, Vector3.up, angleTodo);
            ApplyTerrainCollision(minAltitudeAboveTerrain);
            ApplyAreaLimits();
            animationFrac += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        baseOrientation = cam.transform.rotation;

    }

	/// <summary>
	/// Orbits by angle degrees around world up through the view centre on the map, then lifts for
	/// terrain and applies the area limits; the arrow keys drive it from Update.
	/// </summary>
	public void RotateCamAround(float angle)
	{
        transform.RotateAround(CamCenterOnMap(), Vector3.up, angle);
        ApplyTerrainCollision(minAltitudeAboveTerrain);
        ApplyAreaLimits();
    }
}
