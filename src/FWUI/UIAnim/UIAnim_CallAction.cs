/*
 * Wraps a plain callback as an animation step: after Delay seconds of real time it invokes the
 * callback once, and does nothing if the callback is null.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIAnim_CallAction : UIAnimation
{

    public Action callback { get; private set; }

    public UIAnim_CallAction(Action pCallback, bool pLoop = false, float pDelay = 0.0f)
        : base(pLoop, 0.0f, null, pDelay)
    {
        callback = pCallback;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        if (callback != null)
            callback();
    }
}
