/*
 * Resizes a RectTransform through SetSizeWithCurrentAnchors, from its rect size after the delay
 * toward TargetSize over Duration. Only axes that differ and are enabled change, and the exact
 * target size is written after the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIAnim_ChangeSize : UIAnimation
{
    public Vector2 TargetSize { get; private set; }
    public InterpolationType IntrpType { get; private set; }
    /// <summary>
    /// Both axis flags default to true. The constructor sets them from forceY and forceX, so
    /// passing false keeps that axis at its current size.
    /// </summary>
    private bool changeHeight = true;
    private bool changeWidth = true;


    public UIAnim_ChangeSize(float pDuration, RectTransform pTarget, Vector2 pTargetSize, InterpolationType pType = InterpolationType.Lerp, float delay = 0.0f, bool forceX = true, bool forceY = true)
        : base(false, pDuration, pTarget, delay)
    {
        TargetSize = pTargetSize;
        IntrpType = pType;
        changeHeight = forceY;
        changeWidth = forceX;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        if (Target == null)
            yield break;

        // rect.size is the rendered size, not sizeDelta, so a stretched target starts from its
        // real extent.
        Vector2 lStartSize = Target.rect.size;

        float lStartTime = Time.time;
        float lTime = 0;

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime <= 1f)
        {

            if (Target == null)
                yield break;

            lTime = (Time.time - lStartTime) / Duration;
            Vector2 lLerpSize = Vector2.zero;
            if (IntrpType == InterpolationType.Berp)
                lLerpSize = Mathfx.Berp(lStartSize, TargetSize, lTime);
            else
                lLerpSize = Vector2.Lerp(lStartSize, TargetSize, lTime);

            // Shrinking on either axis switches both axes to linear interpolation; for example,
            // 200x100 to 150x300 lerps x and y alike.
            if (lStartSize.x > TargetSize.x || lStartSize.y > TargetSize.y)
            {
                lLerpSize = Vector2.Lerp(lStartSize, TargetSize, lTime);
            }

            if (lStartSize.x != TargetSize.x && changeWidth)
                Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lLerpSize.x);

            if (lStartSize.y != TargetSize.y && changeHeight)
                Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lLerpSize.y);

            yield return lWait;
        }

        // These final writes are reached only when the loop completes; if the target is destroyed,
        // the method exits above instead.
        if (lStartSize.x != TargetSize.x && changeWidth)
            Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, TargetSize.x);

        if (lStartSize.y != TargetSize.y && changeHeight)
            Target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TargetSize.y);
    }
}
