// Animations d'interface (UIAnim_*) sur le CoroutineObject : durées, groupes qui attendent tous leurs membres, séquences, appels différés ; Loader.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnimationTest
{
    /// <summary>
    /// Creates a bare GameObject with a RectTransform, which the UI animations move, resize or
    /// fade.
    /// </summary>
    static RectTransform Rect(string pName) => new GameObject(pName, typeof(RectTransform)).GetComponent<RectTransform>();

    /// <summary>
    /// Runs the animation's coroutine to its end and only then calls pDone, so the test can poll a
    /// flag with Engine.RunUntil.
    /// </summary>
    static IEnumerator Then(UIAnimation pAnim, System.Action pDone)
    {
        yield return pAnim.DoAnimation();
        pDone();
    }

    [Fact]
    public void GroupWaitsForItsLongestMemberAndSequenceRunsInOrder()
    {
        Engine.Reset();
        RectTransform lMoved = Rect("Moved"), lSized = Rect("Sized"), lFaded = Rect("Faded");
        lFaded.gameObject.AddComponent<CanvasGroup>();
        UIAnim_Group lGroup = new UIAnim_Group();
        lGroup.AddAnimation(new UIAnim_GoToPosition(0.2f, lMoved, new Vector3(100, 0, 0)));
        lGroup.AddAnimation(new UIAnim_ChangeSize(0.5f, lSized, new Vector2(300, 50)));
        UIAnim_Sequence lSequence = new UIAnim_Sequence();
        lSequence.AddAnimation(lGroup);
        float lCalled = -1;
        lSequence.AddAnimation(new UIAnim_CallAction(() => lCalled = Time.time, false, 0.2f));
        lSequence.AddAnimation(new UIAnim_ChangeAlphaGroup(lFaded, 0.1f, 0));
        // A group lasts as long as its longest member: max(0.2, 0.5) = 0.5 s.
        Assert.Equal(0.5f, lGroup.Duration);
        Assert.Equal(0.62f, lSequence.Duration, 3);

        float lStart = Time.time;
        bool lDone = false;
        CoroutineObject.GetInstance().StartCoroutine(Then(lSequence, () => lDone = true));
        // After 10 frames the 0.2 s move has finished, but the 0.5 s resize has not, and the fade,
        // last in the sequence, has not started.
        Engine.Run(10);
        Assert.Equal(new Vector3(100, 0, 0), lMoved.anchoredPosition3D);
        Assert.NotEqual(new Vector2(300, 50), lSized.sizeDelta);
        Assert.True(lFaded.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => lDone, 60));
        Assert.Equal(new Vector2(300, 50), lSized.sizeDelta);
        // The call fires after the group's 0.5 s plus its own 0.2 s delay, so at least 0.7 s after
        // the start; the 0.1 s fade follows and ends by hiding the object.
        Assert.InRange(lCalled - lStart, 0.7f, 0.95f);
        Assert.InRange(Time.time - lCalled, 0.1f, 0.2f);
        Assert.False(lFaded.gameObject.activeSelf);
    }

    [Fact]
    public void LoaderTurnsAnEighthEachTempo()
    {
        Engine.Reset();
        Loader lLoader = new GameObject("Loader", typeof(RectTransform)).AddComponent<Loader>();
        Engine.Run(16);
        // Every 16 frames the loader turns back by an eighth of a turn (45°), so z reads 315 and
        // then 270.
        Assert.Equal(315, lLoader.transform.localEulerAngles.z, 1);
        Engine.Run(16);
        Assert.Equal(270, lLoader.transform.localEulerAngles.z, 1);
    }
}
