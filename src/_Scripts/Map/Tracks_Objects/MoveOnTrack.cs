using UnityEngine;

// Objet de décoration qui parcourt une trace en boucle (TrackObject_speed ≠ 0)
public class MoveOnTrack : MonoBehaviour
{
    public float speed;
    public float percent;

    private TrackUtils mUtils;
    private TrackBuilder.Track_Object mTrackObject;
    private Transform mCam;
    private Renderer[] mRenderers;

    public void Init(Vector3[] pPoints, TrackBuilder.Track_Object pTrackObject, bool pIsSecond, float pMovePercent)
    {
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        mUtils = new TrackUtils(pPoints);
        mTrackObject = pTrackObject;
        mCam = BaseApplication.GetInstance().CameraMgr.transform;
        mRenderers = GetComponentsInChildren<Renderer>(true);
        speed = pTrackObject.speed * lScale;

        // Sans pourcentage donné (placement "points"), on part du point de la trace sous l'objet, sur le retour pour un aller-retour
        percent = pMovePercent;
        if (percent == 0)
        {
            percent = mUtils.GetPercent(transform.position - Vector3.up * pTrackObject.deltaHeight * lScale, pIsSecond);
        }
        Move(0);
    }

    void Update()
    {
        if (mUtils != null)
        {
            Move(Time.deltaTime);
        }
    }

    void Move(float pDeltaTime)
    {
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        percent = (percent + speed * pDeltaTime / mUtils.TotalLength) % 1f;

        Vector3 lForward;
        Vector3 lPos = mUtils.GetPosOnTrack(percent, out lForward);
        Vector3 lSide = Vector3.Cross(Vector3.up, lForward);
        transform.position = lPos + Vector3.up * mTrackObject.deltaHeight * lScale + lSide * (mTrackObject.deltaWidth / 2) * lScale;
        transform.LookAt(transform.position + lForward);

        bool lVisible = Vector3.Distance(mCam.position, transform.position) <= mTrackObject.lod * lScale;
        foreach (Renderer lRenderer in mRenderers)
        {
            lRenderer.enabled = lVisible;
        }
    }
}
