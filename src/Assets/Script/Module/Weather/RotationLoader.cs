using UnityEngine;

// Fait tourner son objet (icône en attente de la météo) à chaque frame, jusqu'à ce que le panneau le retire
public class RotationLoader : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(Vector3.forward, -180f * Time.deltaTime, Space.Self);
    }
}
