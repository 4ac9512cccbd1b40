/*
 * Scales a RectTransform's localScale from its value after the delay toward TargetScale over
 * Duration. It stops early if the target is destroyed during the delay or during the loop.
 */
using System.Collections;
using UnityEngine;

public class UIAnim_ChangeScale : UIAnimation
{

    public Vector3 TargetScale { get; private set; }
    public InterpolationType IntrpType { get; private set; }

    public UIAnim_ChangeScale(float pDuration, RectTransform pTarget, Vector3 pTargetScale, InterpolationType pType = InterpolationType.Lerp, float pDelay = 0.0f)
        : base(false, pDuration, pTarget, pDelay)
    {
        TargetScale = pTargetScale;
        IntrpType = pType;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        // Unity's overloaded == treats a destroyed object as null, so this check catches a target
        // removed while waiting.
        if (Target == null)
            yield break;

        Vector3 lStartScale = Target.localScale;

        float lStartTime = Time.time;
        float lTime = 0;

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime <= 1f)
        {
            if (Target == null)
                yield break;

            lTime = (Time.time - lStartTime) / Duration;
            Vector3 lLerpScale = Vector2.zero;
            if (IntrpType == InterpolationType.Berp)
                lLerpScale = Mathfx.Berp(lStartScale, TargetScale, lTime);
            else
                lLerpScale = Vector3.Lerp(lStartScale, TargetScale, lTime);

            // When shrinking on x or y, linear interpolation replaces the Berp result; for
            // example, 1 to 0.5 in Berp mode is still lerped.
            if (lStartScale.x > TargetScale.x || lStartScale.y > TargetScale.y)
            {
                lLerpScale = Vector3.Lerp(lStartScale, TargetScale, lTime);
            }

            // If the start and target scales are identical, localScale is left untouched.
            if (lStartScale != TargetScale)
                Target.localScale = lLerpScale;

            yield return lWait;
        }
    }
}
