/*
 * Cycles through this object's children as slides. Start hides all but the first. Once every delay
 * seconds, Update starts a coroutine that slides the current child out to the left and the next
 * one in from the right over duration seconds, wrapping to the first after the last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlideshowScript : MonoBehaviour
{
    public float duration = 1f;
    public float delay = 5f;

    private List<GameObject> children = new List<GameObject>();
    private int index;

    private float eslapsedTime;
    
    void Start()
    {
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
            child.gameObject.SetActive(false);
        }
        // Needs at least one child; with none, this index throws.
        children[0].SetActive(true);
    }

    void Update()
    {
        if (eslapsedTime >= delay)
        {
            // children[index] is read before the increment. With three children and index 2, the
            // test 2 >= 2 picks children[0] and index becomes 3, which the check below resets to
            // 0; with index 0, the next slide is children[1].
            StartCoroutine(SlideAnim(children[index], children[index++ >= children.Count - 1 ? 0 : index]));
            if (index == children.Count)
            {
                index = 0;
            }
            eslapsedTime = 0;
        }
        eslapsedTime += Time.deltaTime;
      
    }

    System.Collections.IEnumerator SlideAnim(GameObject previous, GameObject next)
    {
        RectTransform pt = previous.GetComponent<RectTransform>();
        RectTransform nt = next.GetComponent<RectTransform>();
        float t = 0f;
        // Slides move by this object's width: the incoming child goes from +a to 0 and the
        // outgoing child from 0 to -a.
        float a = GetComponent<RectTransform>().sizeDelta.x;
        Vector2 start = new Vector2(a, 0f);
        Vector2 middle = new Vector2(0, 0f);
        Vector2 end = new Vector2(-a, 0);
        next.SetActive(true);
        // t grows by the frame time over duration, so a slide takes about duration seconds; the
        // loop stops just short of 1, and the end positions are then set exactly.
        while (t <= 0.99f)
        {
            pt.anchoredPosition = Mathfx.Hermite(middle, end, t);
            nt.anchoredPosition = Mathfx.Hermite(start, middle, t);
            t += Time.deltaTime / duration;
            yield return null;
        }
        pt.anchoredPosition = end; nt.anchoredPosition = middle;
        previous.SetActive(false);
    }
}
