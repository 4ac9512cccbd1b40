using UnityEngine;
using UnityEngine.UI;

// ScrollRect dont le contenu se zoome au pincement à deux doigts : son localScale reste entre le zoom minimum et le maximum.
public class PinchableScrollRect : ScrollRect
{
    float mMinZoom = 1f;
    float mMaxZoom = 1f;

    // Écart des deux doigts et zoom au début du pincement (0 : pas de pincement en cours)
    float mPinchStartDistance;
    float mPinchStartZoom;

    public void setinitialZoom(float pMin, float pMax, float pModifier)
    {
        mMinZoom = pMin;
        mMaxZoom = pMax;
        SetZoom(pModifier);
    }

    void Update()
    {
        if (Input.touchCount != 2 || content == null)
        {
            mPinchStartDistance = 0f;
            return;
        }
        Touch[] lTouches = Input.touches;
        float lDistance = Vector2.Distance(lTouches[0].position, lTouches[1].position);
        if (mPinchStartDistance <= 0f)
        {
            mPinchStartDistance = lDistance;
            mPinchStartZoom = content.localScale.x;
        }
        else
        {
            SetZoom(mPinchStartZoom * lDistance / mPinchStartDistance);
        }
    }

    void SetZoom(float pZoom)
    {
        float lZoom = Mathf.Clamp(pZoom, mMinZoom, mMaxZoom);
        content.localScale = new Vector3(lZoom, lZoom, 1f);
    }
}
