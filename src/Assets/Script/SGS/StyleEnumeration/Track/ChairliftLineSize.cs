/*
 * Each frame, finds the entry of Points closest to cam and scales the attached LineRenderer's
 * width from that distance.
 */
using UnityEngine;

public class ChairliftLineSize : MonoBehaviour
{
    public Vector3[] Points;
    public float size = 0.0005f;
    public Transform cam;
    private LineRenderer line;
    // Start is called before the first frame update
    void Start()
    {
        line = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 point = Points[0];

        for (int i = 0; i < Points.Length; i++)
        {
            if (Vector3.Distance(cam.position, Points[i]) < Vector3.Distance(cam.position, point))
            {
                point = Points[i];
            }
        }

        // Squared distance times size, then clamped; with size 0.0005, a distance of 100 gives 5,
        // which is clamped to 0.01.
        float lWidth = Mathf.Clamp((cam.position - point).sqrMagnitude * size, 0.005f, 0.01f);
        line.widthMultiplier = lWidth;

    }
}
