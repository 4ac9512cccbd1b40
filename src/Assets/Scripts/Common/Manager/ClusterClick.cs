using System.Collections.Generic;
using UnityEngine;

// Billboard d'un regroupement de POI (POIClusterModule) : un clic place la caméra de façon à les voir tous
public class ClusterClick : MonoBehaviour
{
	public List<Vector3> members = new List<Vector3>();

	public void OnSelection()
	{
		CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
		Vector3 lTarget = lCam.CenteringCoordsOn(members);
		// pas sous les 0,5 au-dessus du sol que garde la caméra (ApplyTerrainCollision) : reculée dans son axe, elle les voit encore tous
		float lUnder = BaseApplication.GetInstance().WorldMng.GetTerrainAltitudeUnder(lTarget) + 0.5f - lTarget.y;
		lCam.GoTo(lTarget + lCam.transform.forward * Mathf.Max(lUnder, 0) / lCam.transform.forward.y);
	}
}
