/*
 * Runs several animations in parallel. After its own delay it starts each child as a separate
 * coroutine on the CoroutineObject instance, then waits until all of them have finished. Duration
 * tracks the longest child and is recomputed when a child is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnim_Group : UIAnimation
{

    public List<UIAnimation> Animations { get; private set; }

    /// <summary>
    /// Counts the children still running: each launch increments it, and LaunchAnim decrements it
    /// when that child's coroutine ends.
    /// </summary>
    private int mCount;

    public UIAnim_Group(bool pLoop = false, float pDelay = 0.0f)
        : base(pLoop, 0f, null, pDelay)
    {
        Animations = new List<UIAnimation>();
    }

    public void AddAnimation(UIAnimation pAnimation)
    {
        Duration = Mathf.Max(Duration, pAnimation.Duration);
        Animations.Add(pAnimation);
    }

    public void RemoveAnimation(UIAnimation pAnimation)
    {
        Animations.Remove(pAnimation);
        Duration = 0;
        foreach (UIAnimation item in Animations)
        {
            Duration = Mathf.Max(item.Duration, Duration);
        }
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        mCount = 0;
        foreach (UIAnimation item in Animations)
        {
            mCount++;
            CoroutineObject.GetInstance().StartCoroutine(LaunchAnim(item));
        }

        WaitForEndOfFrame lWait = new WaitForEndOfFrame();
        // An empty group ends right after the delay, because mCount stays 0.
        while (mCount > 0)
        {
            yield return lWait;
        }
    }

    private IEnumerator LaunchAnim(UIAnimation pAnim)
    {
        yield return CoroutineObject.GetInstance().StartCoroutine(pAnim.DoAnimation());
        mCount--;
    }
}
