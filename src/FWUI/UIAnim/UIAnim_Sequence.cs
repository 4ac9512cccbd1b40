/*
 * Runs child animations one after another on the CoroutineObject instance, each waiting for the
 * previous one to finish. Duration is the sum of the child durations, kept up to date by
 * AddAnimation and RemoveAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnim_Sequence : UIAnimation
{

    public List<UIAnimation> AnimSequence { get; private set; }

    public UIAnim_Sequence(bool pLoop = false, float pDelay = 0.0f)
        : base(pLoop, 0f, null, pDelay)
    {
        AnimSequence = new List<UIAnimation>();
    }

    public void AddAnimation(UIAnimation pAnim)
    {
        Duration += pAnim.Duration;
        AnimSequence.Add(pAnim);
    }

    public void RemoveAnimation(UIAnimation pAnim)
    {
        Duration -= pAnim.Duration;
        AnimSequence.Remove(pAnim);
    }

    public override IEnumerator DoAnimation()
    {
        yield return new WaitForSecondsRealtime(Delay);

        foreach (UIAnimation lAnim in AnimSequence)
        {
            // Each child's own delay starts only after the previous child has ended.
            yield return CoroutineObject.GetInstance().StartCoroutine(lAnim.DoAnimation());
        }

    }
}
