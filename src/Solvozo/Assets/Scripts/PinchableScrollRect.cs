using System;
using UnityEngine.UI;

public class PinchableScrollRect : ScrollRect
{
    public void setinitialZoom(float pMin, float pMax, float pModifier) => throw new NotImplementedException();
}
