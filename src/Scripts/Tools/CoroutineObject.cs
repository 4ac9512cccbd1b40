/*
 * Lazily creates one GameObject carrying this component so plain classes can start coroutines on
 * it; later calls reuse it.
 */
using UnityEngine;

public class CoroutineObject : MonoBehaviour
{
    private static CoroutineObject mInstance;

    public static CoroutineObject GetInstance()
    {
        if (mInstance == null)
        {
            GameObject gameObject = new GameObject("CoroutineObject");
            mInstance = gameObject.AddComponent<CoroutineObject>();
        }
        return mInstance;
    }
}
