/*
 * Rotates a RectTransform's localRotation from its value after the delay toward the rotation given
 * by TargetEuler, over Duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnim_Rotation : UIAnimation
{
    public InterpolationType IntrpType { get; private set; }
    public Vector3 TargetEuler { get; private set; }

    public UIAnim_Rotation(float pDuration, RectTransform pTarget, Vector3 pTargetEuler, InterpolationType pType = InterpolationType.Lerp, float pDelay = 0.0f)
        : base(false, pDuration, pTarget, pDelay)
    {
        TargetEuler = pTargetEuler;
        IntrpType = pType;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        float lStartTime = Time.time;
        float lTime = 0;

        Quaternion lStart = Target.localRotation;
        // Converting to a quaternion makes angles beyond 360 equal to their remainder; for
        // example, 450 and 90 degrees about z give the same end rotation.
        Quaternion lFinal = Quaternion.Euler(TargetEuler);

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime <= 1.0f)
        {
            lTime = (Time.time - lStartTime) / Duration;
            // Quaternion.Lerp clamps lTime, so the final pass, with lTime above 1, lands on
            // lFinal.
            Target.localRotation = Quaternion.Lerp(lStart, lFinal, lTime);
            yield return lWait;
        }
    }
}
