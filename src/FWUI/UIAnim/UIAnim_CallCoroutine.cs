/*
 * Wraps an existing enumerator as an animation step. It waits Delay seconds of real time, then
 * runs the enumerator as a nested coroutine until it finishes.
 */
using System.Collections;
using UnityEngine;

public class UIAnim_CallCoroutine : UIAnimation
{
    public IEnumerator coroutine { get; private set; }

    public UIAnim_CallCoroutine(IEnumerator pCoroutine, bool pLoop = false, float pDelay = 0f)
        : base(pLoop, 0.0f, null, pDelay)
    {
        coroutine = pCoroutine;
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);
        yield return coroutine;
    }
}
