/*
 * Extension cast from Transform to RectTransform; any other Transform, or null, gives null.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static RectTransform RectTransform(this Transform pTransform)
    {
        return pTransform as RectTransform;
    }
}
