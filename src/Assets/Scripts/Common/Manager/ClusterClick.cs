using System.Collections.Generic;
using UnityEngine;

// Billboard d'un regroupement de POI (POIClusterModule) : un clic place la caméra de façon à les voir tous
public class ClusterClick : MonoBehaviour
{
	public List<Vector3> members = new List<Vector3>();

	public void OnSelection()
	{
		CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
		lCam.GoTo(lCam.CenteringCoordsOn(members));
	}
}
