/*
 * Base for the UI animation steps: it holds their shared timing and target settings, and
 * subclasses supply the coroutine that callers start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIAnimation
{

    public bool Loop { get; protected set; }
    public float Duration { get; protected set; }
    public float Delay { get; protected set; }
    public RectTransform Target { get; protected set; }

    public bool isAnimated { get; protected set; }

    protected UIAnimation(bool pLoop, float pDuration, RectTransform pTarget, float pDelay)
    {
        Loop = pLoop;
        Target = pTarget;
        // Duration is clamped to at least 0.01 so subclasses can divide elapsed time by it without
        // a zero.
        Duration = Mathf.Max(0.01f, pDuration);
        Delay = pDelay;
    }


    public abstract IEnumerator DoAnimation();

}
