/*
 * Animates offsetMin and offsetMax of a RectTransform together, from their values after the delay
 * to the given pair, over Duration. It uses the Berp mode or linear interpolation and finishes by
 * writing the exact targets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnim_ChangeOffsets : UIAnimation
{

    public Vector2 OffsetMin { get; private set; }
    public Vector2 OffsetMax { get; private set; }

    public InterpolationType IntrpType { get; private set; }

    public UIAnim_ChangeOffsets(float pDuration, RectTransform pTarget, Vector2 offsetMin, Vector2 offsetMax, InterpolationType pType, float pDelay = 0.0f)
        : base(false, pDuration, pTarget, pDelay)
    {
        OffsetMin = offsetMin;
        OffsetMax = offsetMax;
        IntrpType = pType;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        // Start offsets are read after the delay, so any changes made to the target during the
        // wait are taken into account.
        Vector2 offsetMinStart = Target.offsetMin;
        Vector2 offsetMaxStart = Target.offsetMax;

        float lStartTime = Time.time;
        float lTime = 0;

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime <= 1f)
        {
            // With Duration 0.5 and 0.25 s elapsed, lTime is 0.5, and linear mode places each
            // offset halfway between its start and its target.
            lTime = (Time.time - lStartTime) / Duration;
            Vector2 lLerpOffsetMin = Vector2.zero;
            Vector2 lLerpOffsetMax = Vector2.zero;
            if (IntrpType == InterpolationType.Berp)
            {
                lLerpOffsetMin = Mathfx.Berp(offsetMinStart, OffsetMin, lTime);
                lLerpOffsetMax = Mathfx.Berp(offsetMaxStart, OffsetMax, lTime);
            }
            else
            {
                lLerpOffsetMin = Vector2.Lerp(offsetMinStart, OffsetMin, lTime);
                lLerpOffsetMax = Vector2.Lerp(offsetMaxStart, OffsetMax, lTime);
            }

            Target.offsetMin = lLerpOffsetMin;
            Target.offsetMax = lLerpOffsetMax;
            yield return lWait;
        }
        // This fixes the end state, whatever value lTime had on the last frame.
        Target.offsetMin = OffsetMin;
        Target.offsetMax = OffsetMax;
    }
}
