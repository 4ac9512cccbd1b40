/*
 * Lets an element resize itself to pSize over pDuration as a coroutine.
 */
using System.Collections;
using UnityEngine;

public interface IResizable
{
    IEnumerator Resize(Vector2 pSize, float pDuration);
}
