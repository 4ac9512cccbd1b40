using System.Collections.Generic;
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    public static TouchManager Instance { get; private set; }

    public int touchCount;
    public Vector2 touchesCentroidDeltaPos;
    public Vector3 projectedDeltaPos;
    public Vector3 zoomTargetPos;
    public float grabDeltaRadius;

    public Rect UIMaskZone { get; set; }

    private CameraManager mCameraMgr;

    // Au-delà de ce déplacement (px, le seuil de glissé de l'EventSystem), un appui n'est plus un clic sur la carte
    private const float cTapMaxMove = 10f;

    // Doigts appuyés : position à la frame précédente ; ceux commencés sur l'UI ou signalés par AddIgnoredPosition
    private Dictionary<int, Vector2> mFingers = new Dictionary<int, Vector2>();
    private HashSet<int> mIgnoredFingers = new HashSet<int>();
    private List<Vector2> mIgnoredPositions = new List<Vector2>();
    private Vector2 mPressPosition;
    private bool mTapPossible;
    // Le point du sol pris sous le centre des doigts qui bougent, gardé tant que ce sont les mêmes doigts
    private HashSet<int> mGrabbingFingers = new HashSet<int>();
    private Vector3 mGrabbedGround;

    public void Setup(CameraManager pCameraMgr)
    {
        mCameraMgr = pCameraMgr;
        Instance = this;
    }

    public void Activate()
    {
        enabled = true;
    }

    // Position d'un glissé pris par l'UI (boussole, bandeau) : le doigt qui s'y trouve ne bouge plus la carte jusqu'à ce qu'il se lève.
    // Gardée jusqu'au prochain Update, l'EventSystem pouvant passer après ce module dans la frame.
    public void AddIgnoredPosition(Vector2 pPosition)
    {
        mIgnoredPositions.Add(pPosition);
    }

    void Update()
    {
        // Les doigts, sinon le bouton gauche de la souris comme un doigt
        List<Touch> lTouches = new List<Touch>(Input.touches);
        if (lTouches.Count == 0 && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
        {
            Touch lMouse = new Touch();
            lMouse.position = Input.mousePosition;
            lMouse.phase = Input.GetMouseButton(0) ? TouchPhase.Moved : TouchPhase.Ended;
            lTouches.Add(lMouse);
        }

        Vector2 lCentroid = Vector2.zero, lLastCentroid = Vector2.zero;
        List<Vector2> lMoving = new List<Vector2>(), lMovingBefore = new List<Vector2>();
        HashSet<int> lMovingFingers = new HashSet<int>();
        HashSet<int> lSeen = new HashSet<int>();
        foreach (Touch lTouch in lTouches)
        {
            int lId = lTouch.fingerId;
            bool lDown = lTouch.phase != TouchPhase.Ended && lTouch.phase != TouchPhase.Canceled;
            Vector2 lLast = lTouch.position;
            bool lKnown = lTouch.phase != TouchPhase.Began && mFingers.TryGetValue(lId, out lLast);
            if (!lKnown)
            {
                mFingers.Remove(lId);
                mIgnoredFingers.Remove(lId);
                if (!lDown)
                    continue;
                mTapPossible = mFingers.Count == 0;
                mPressPosition = lTouch.position;
                if (Utils.IsTouchOverUIObject(lTouch, UIMaskZone.Contains(lTouch.position)))
                    mIgnoredFingers.Add(lId);
            }
            lSeen.Add(lId);
            foreach (Vector2 lIgnored in mIgnoredPositions)
            {
                if (lIgnored == lTouch.position || lKnown && lIgnored == lLast)
                    mIgnoredFingers.Add(lId);
            }
            if ((lTouch.position - mPressPosition).magnitude > cTapMaxMove || mFingers.Count > 1)
                mTapPossible = false;

            if (!lDown)
            {
                mFingers.Remove(lId);
                if (mTapPossible && mFingers.Count == 0 && !mIgnoredFingers.Contains(lId))
                    BaseApplication.GetInstance().MenuMgr.OnTouchClick(lTouch.position);
                mIgnoredFingers.Remove(lId);
                continue;
            }
            mFingers[lId] = lTouch.position;
            if (lKnown && !mIgnoredFingers.Contains(lId))
            {
                lMoving.Add(lTouch.position);
                lMovingFingers.Add(lId);
                lMovingBefore.Add(lLast);
                lCentroid += lTouch.position;
                lLastCentroid += lLast;
            }
        }
        foreach (int lId in new List<int>(mFingers.Keys))
        {
            if (!lSeen.Contains(lId))
            {
                mFingers.Remove(lId);
                mIgnoredFingers.Remove(lId);
            }
        }
        mIgnoredPositions.Clear();

        touchCount = mFingers.Count - mIgnoredFingers.Count;
        touchesCentroidDeltaPos = Vector2.zero;
        projectedDeltaPos = Vector3.zero;
        zoomTargetPos = Vector3.zero;
        grabDeltaRadius = 0f;
        if (lMoving.Count == 0)
        {
            mGrabbingFingers.Clear();
            return;
        }

        // Le centre des doigts qui bougent (déjà là à la frame précédente), l'écart moyen des doigts à ce centre
        lCentroid /= lMoving.Count;
        lLastCentroid /= lMoving.Count;
        float lRadius = 0f, lLastRadius = 0f;
        for (int i = 0; i < lMoving.Count; i++)
        {
            lRadius += (lMoving[i] - lCentroid).magnitude / lMoving.Count;
            lLastRadius += (lMovingBefore[i] - lLastCentroid).magnitude / lMoving.Count;
        }
        touchesCentroidDeltaPos = lCentroid - lLastCentroid;
        grabDeltaRadius = lRadius - lLastRadius;

        // Le sol sous le centre, moins le point du sol pris sous lui (sous le centre de la frame précédente, par la caméra actuelle,
        // quand les doigts qui bougent changent) : MoveFromUser recule la caméra d'autant, le sol pris reste sous les doigts
        IWorldManager lWorld = BaseApplication.GetInstance().WorldMng;
        Vector3 lGround;
        if (!mGrabbingFingers.SetEquals(lMovingFingers))
        {
            mGrabbingFingers = lMovingFingers;
            if (!lWorld.RaycastOnTerrain(mCameraMgr.ScreenPointToRay(lLastCentroid), out mGrabbedGround))
                mGrabbingFingers.Clear();
        }
        if (lWorld.RaycastOnTerrain(mCameraMgr.ScreenPointToRay(lCentroid), out lGround))
        {
            zoomTargetPos = lGround;
            if (mGrabbingFingers.Count > 0)
                projectedDeltaPos = lGround - mGrabbedGround;
        }
    }
}
