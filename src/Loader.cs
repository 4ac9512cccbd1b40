/*
 * Spins the object by -45 degrees around z each time more than tempo seconds have passed since the
 * last step.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public float tempo=0.5f;
    private float lastTurnTime = 0;
    
    void Update()
    {
        if (Time.time - lastTurnTime > tempo)
        {
            lastTurnTime = Time.time;

            Vector3 t = transform.localEulerAngles;
            t.z -= 45;
            transform.localEulerAngles = t;
        }
    }
}
