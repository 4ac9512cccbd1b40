/*
 * Turns the object to face the camera every frame, then restores any Euler axis whose freeze flag
 * is set. Freezing X and Z, for example, leaves only a yaw toward the camera. The camera comes
 * from BaseApplication in Start.
 */
using UnityEngine;

public class LookAt : MonoBehaviour {

	public bool freezeXRotation;
	public bool freezeYRotation;
	public bool freezeZRotation;
	CameraManager cam;

    void Start ()
    {
        cam = BaseApplication.GetInstance().CameraMgr;
    }

	void Update ()
    {
		Vector3 oldRotation = transform.eulerAngles;
		
		transform.LookAt(cam.transform);
		Vector3 lNewRotation = transform.eulerAngles;

		if (freezeXRotation) {
			lNewRotation.x = oldRotation.x;
		}
		if (freezeYRotation) {
			lNewRotation.y = oldRotation.y;
		}
		if (freezeZRotation) {
			lNewRotation.z = oldRotation.z;
		}

		transform.eulerAngles = lNewRotation;
	}
}
