/*
 * Slides a RectTransform by SlideSize along one axis of anchoredPosition, starting from its
 * position after the delay. It uses the Berp mode or linear interpolation and leaves the other
 * axis as it is on each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnim_Slide : UIAnimation
{
    public AnimOrientation Orientation { get; private set; }
    public float SlideSize { get; private set; }
    public InterpolationType IntrpType { get; private set; }

    public UIAnim_Slide(float pDuration, RectTransform pTarget, AnimOrientation pOrientation, float pDistance, InterpolationType pType, float pDelay = 0.0f)
        : base(false, pDuration, pTarget, pDelay)
    {
        Orientation = pOrientation;
        SlideSize = pDistance;
        IntrpType = pType;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        float lStartTime = Time.time;
        float lTime = 0;
        // This stays 0 for an Orientation that matches neither case.
        float lStartPos = 0;
        switch (Orientation)
        {
            case AnimOrientation.Horizontal:
                lStartPos = Target.anchoredPosition.x;
                break;
            case AnimOrientation.Vertical:
                lStartPos = Target.anchoredPosition.y;
                break;
        }
        // The end is relative to the start: a start x of 100 with SlideSize -50 slides to x 50.
        float lEndPos = lStartPos + SlideSize;

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        // There is no snap after the loop; linear mode reaches lEndPos because Mathf.Lerp clamps
        // lTime values above 1.
        while (lTime <= 1f)
        {
            lTime = (Time.time - lStartTime) / Duration;
            float lLerpPos = 0;
            if (IntrpType == InterpolationType.Berp)
            {
                lLerpPos = Mathfx.Berp(lStartPos, lEndPos, lTime);
            }
            else
            {
                lLerpPos = Mathf.Lerp(lStartPos, lEndPos, lTime);
            }
            // The current position is reread every frame, so changes that other code makes to the
            // other axis are kept.
            Vector3 lNewPos = Target.anchoredPosition;
            switch (Orientation)
            {
                case AnimOrientation.Horizontal:
                    lNewPos.x = lLerpPos;
                    break;
                case AnimOrientation.Vertical:
                    lNewPos.y = lLerpPos;
                    break;
            }

            // Assigning a Vector3 to the Vector2 anchoredPosition drops z.
            Target.anchoredPosition = lNewPos;
            yield return lWait;
        }
    }
}
