/*
 * Fades shadow images at the bottom and top of a scroll view according to the scrollbar's value.
 * Start reads the "Shadow" style to decide which shadows are shown, loads their sprites and makes
 * them transparent. Update recomputes the alphas only when the value changes, and blanks both
 * shadows whenever the content fits entirely.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShadowScript : MonoBehaviour {

    public Scrollbar scrollbar;
    Image bottomImg;
    Image topImg;
    float lastValue = 0f;

    void Start()
    {
        Style lShadow = Style.GetStyle("Shadow");

        GameObject lBottom = transform.Find("BottomShadow").gameObject; 
        bottomImg = lBottom.GetComponent<Image>();


        // The flag must be the exact string "true"; any other text disables the shadow.
        if(lShadow.GetString(ShadowStyle.shadow_enable) == "true")
        {
            lBottom.SetActive(true);
            bottomImg.sprite = lShadow.GetSprite(ShadowStyle.shadow_image);
            bottomImg.color = new Color(1,1,1,0);
        }
        else
        {
            // Disabling the bottom shadow deactivates the whole object, so Update never runs for
            // it.
            gameObject.SetActive(false);
        }

        GameObject lTop = transform.Find("TopShadow").gameObject;
        topImg = lTop.GetComponent<Image>();

        if (lShadow.GetString(ShadowStyle.shadowTop_enable) == "true")
        {
            lTop.SetActive(true);
            topImg.sprite = lShadow.GetSprite(ShadowStyle.shadowTop_image);
            topImg.color = new Color(1, 1, 1, 0);
        }
        else
        {
            lTop.SetActive(false);
        }
        
    }

    private void Update()
    {
        // lastValue starts at 0, so a scrollbar that starts at 0 leaves both images at the alpha 0
        // set in Start until the value moves.
        if(lastValue != scrollbar.value)
        {
            lastValue = scrollbar.value;
            // The alpha is ln(v+0.1)+1, clamped to 0.01..1. At v=0 it is 0.01, at v=0.5 about
            // 0.49, and at v=1 it is 1 after clamping. The top shadow gets the complement.
            float lAlpha = (float)System.Math.Max(0.01f, System.Math.Log(lastValue + 0.1f) + 1);
            lAlpha = (float)System.Math.Min(1, lAlpha);
            bottomImg.color = new Color(1, 1, 1, lAlpha);
            if (topImg != null)
            {
                topImg.color = new Color(1, 1, 1, 1f-lAlpha);
            }
        }
        // A scrollbar size of 1 means everything is visible, so both shadows are hidden on every
        // such frame regardless of value.
        if (scrollbar.size == 1f)
        {
            bottomImg.color = new Color(bottomImg.color.r, bottomImg.color.g, bottomImg.color.b, 0f);
            topImg.color = new Color(topImg.color.r, topImg.color.g, topImg.color.b, 0f);
        }
    }
}
