using UnityEngine;

// Objet de décoration qui parcourt une trace en boucle (TrackObject_speed ≠ 0) ; ses champs publics suivent les copies (traces des autres langues)
public class MoveOnTrack : MonoBehaviour
{
    public Vector3[] points;
    public float speed;
    public float percent;
    public float deltaHeight;
    public float deltaWidth;
    public float lod;

    private TrackUtils mUtils;

    public void Init(Vector3[] pPoints, TrackBuilder.Track_Object pTrackObject, bool pIsSecond, float pMovePercent)
    {
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        points = pPoints;
        speed = pTrackObject.speed * lScale;
        deltaHeight = pTrackObject.deltaHeight * lScale;
        deltaWidth = pTrackObject.deltaWidth * lScale;
        lod = pTrackObject.lod * lScale;
        mUtils = new TrackUtils(points);

        // Sans pourcentage donné (placement "points"), on part du point de la trace sous l'objet, sur le retour pour un aller-retour
        percent = pMovePercent != 0 ? pMovePercent : mUtils.GetPercent(transform.position - Vector3.up * deltaHeight, pIsSecond);
        Move(0);
    }

    void Update()
    {
        if (points != null)
        {
            Move(Time.deltaTime);
        }
    }

    void Move(float pDeltaTime)
    {
        if (mUtils == null)
        {
            mUtils = new TrackUtils(points);
        }
        percent = (percent + speed * pDeltaTime / mUtils.TotalLength) % 1f;

        Vector3 lForward;
        Vector3 lPos = mUtils.GetPosOnTrack(percent, out lForward);
        transform.position = lPos + Vector3.up * deltaHeight + Vector3.Cross(Vector3.up, lForward) * (deltaWidth / 2);
        transform.LookAt(transform.position + lForward);

        bool lVisible = Vector3.Distance(BaseApplication.GetInstance().CameraMgr.transform.position, transform.position) <= lod;
        foreach (Renderer lRenderer in GetComponentsInChildren<Renderer>(true))
        {
            lRenderer.enabled = lVisible;
        }
    }
}
