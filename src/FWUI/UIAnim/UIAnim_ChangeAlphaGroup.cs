/*
 * Fades a CanvasGroup's alpha from its current value to TargetAlpha over Duration. It activates
 * the object first and deactivates it once it has faded fully out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnim_ChangeAlphaGroup : UIAnimation
{
    public float TargetAlpha { get; private set; }

    private CanvasGroup canvasGrp;

    public UIAnim_ChangeAlphaGroup(RectTransform pTarget, float pDuration, float pTargetAlpha, bool pLoop = false, float pDelay = 0.0f)
        : base(pLoop, pDuration, pTarget, pDelay)
    {
        // The CanvasGroup is looked up once, here, so the target must already carry one when the
        // animation is built.
        canvasGrp = pTarget.GetComponent<CanvasGroup>();
        TargetAlpha = pTargetAlpha;

    }

    public override IEnumerator DoAnimation()
    {
        if (Delay > 0f)
            yield return new WaitForSecondsRealtime(Delay);
        float lStartTime = Time.time;
        float lTime = 0;
        float lStartAlpha = canvasGrp.alpha;
        canvasGrp.gameObject.SetActive(true);

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();

        while (lTime < 1f)
        {
            lTime = (Time.time - lStartTime) / Duration;
            canvasGrp.alpha = Mathf.Lerp(lStartAlpha, TargetAlpha, lTime);
            yield return lWait;
        }
        canvasGrp.alpha = TargetAlpha;

        // Only an exact target of 0 hides the object; the assignment just above makes this
        // comparison reliable.
        if (TargetAlpha == 0f)
            canvasGrp.gameObject.SetActive(false);
    }
}
