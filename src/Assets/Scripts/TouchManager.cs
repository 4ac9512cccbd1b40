using System;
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

    public void Setup(CameraManager pCameraMgr)
    {
        mCameraMgr = pCameraMgr;
        Instance = this;
    }

    public void Activate()
    {
        enabled = true;
    }

    public void AddIgnoredPosition(Vector2 pPosition) => throw new NotImplementedException();
}
