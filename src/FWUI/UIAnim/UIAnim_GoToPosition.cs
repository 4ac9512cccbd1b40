/*
 * Moves a RectTransform's anchoredPosition3D from its value after the delay to TargetPos over
 * Duration, using the Berp mode or linear interpolation. It then snaps to TargetPos.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnim_GoToPosition : UIAnimation
{
    public Vector3 TargetPos { get; private set; }
    public InterpolationType IntrpType { get; private set; }

    public UIAnim_GoToPosition(float pDuration, RectTransform pTarget, Vector3 pTargetPos, InterpolationType pType = InterpolationType.Lerp, float delay = 0.0f)
        : base(false, pDuration, pTarget, delay)
    {
        TargetPos = pTargetPos;
        IntrpType = pType;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        // The start position is sampled after the delay, so moves chained in a sequence each begin
        // where the previous one left the target.
        Vector3 lStartPos = Target.anchoredPosition3D;
        float lStartTime = Time.time;
        float lTime = 0;

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime <= 1f)
        {
            lTime = (Time.time - lStartTime) / Duration;
            Vector3 lLerpPos = Vector3.zero;
            if (IntrpType == InterpolationType.Berp)
                lLerpPos = Mathfx.Berp(lStartPos, TargetPos, lTime);
            else
                lLerpPos = Vector3.Lerp(lStartPos, TargetPos, lTime);
            Target.anchoredPosition3D = lLerpPos;
            yield return lWait;
        }
        // The snap makes the end position exact, whatever the last interpolation produced.
        Target.anchoredPosition3D = TargetPos;
    }
}
