/*
 * Tints the Image on the target from its current color to TargetColor over Duration, then sets
 * TargetColor exactly.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnim_ChangeColor : UIAnimation
{
    public Color TargetColor { get; private set; }

    private Image mImg;

    public UIAnim_ChangeColor(RectTransform pTarget, float pDuration, Color pTargetColor, bool pLoop = false, float pDelay = 0.0f)
        : base(pLoop, pDuration, pTarget, pDelay)
    {
        // The Image is fetched once, at construction, so the target must carry one.
        mImg = pTarget.GetComponent<Image>();
        TargetColor = pTargetColor;
    }

    public override IEnumerator DoAnimation()
    {
        if (Delay > 0f)
            yield return new WaitForSecondsRealtime(Delay);
        // The delay runs in real time, but the fade uses Time.time, so the fade stalls while
        // Time.timeScale is 0.
        float lStartTime = Time.time;
        float lTime = 0;
        Color lStartColor = mImg.color;

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime < 1f)
        {
            lTime = (Time.time - lStartTime) / Duration;
            mImg.color = Color.Lerp(lStartColor, TargetColor, lTime);
            yield return lWait;
        }
        mImg.color = TargetColor;
    }
}
