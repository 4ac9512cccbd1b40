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

    public void Setup(CameraManager pCameraMgr) => throw new NotImplementedException();

    public void Activate() => throw new NotImplementedException();

    public void AddIgnoredPosition(Vector2 pPosition) => throw new NotImplementedException();
}
