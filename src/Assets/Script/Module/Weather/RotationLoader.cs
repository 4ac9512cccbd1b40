using UnityEngine;

public class RotationLoader : MonoBehaviour
{
}
