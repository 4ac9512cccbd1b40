/*
 * Turns this object to match the camera's viewing direction every frame and caps its on-screen
 * size. Start takes the camera from the application and, when resizeCollider is set, a BoxCollider
 * from this object or else from its parent, and remembers that collider's size. Update restores
 * baseScale, shrinks it when needed and resizes the collider to the result.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResizeObjectWithDistance : MonoBehaviour 
{
	public bool resizeCollider;

	public Vector3 baseScale = new Vector3(1,1,1);
    public float farSizeFactor = 0.4f;
    public bool lookAtCam = true;

	private Vector3 baseColliderSize;
	private BoxCollider box;


    private Camera cam;

    #region activation
    public void Activate()
	{
		this.gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		this.gameObject.SetActive(false);
	}
	
	public bool SetMode(int pMode)
	{
		return true;
	}
	
	#endregion

	// Use this for initialization
	public void Start ()
	{
		this.cam = BaseApplication.GetInstance().CameraMgr.GetCamera();

		if (resizeCollider) {
			this.box = this.gameObject.GetComponent<BoxCollider>();
			if (this.box == null){
				this.box = this.transform.parent.GetComponent<BoxCollider>();
			}
			this.baseColliderSize = box.size;
		}
	}
	
	// Update is called once per frame
	public void Update () 
	{
		var camDir = this.cam.transform.forward;
		var camToRight = this.cam.transform.right * 44;

		var dir = this.transform.position + camDir;

		if (this.lookAtCam) {
			this.transform.LookAt(new Vector3(dir.x, dir.y, dir.z));
		}else{
			// Keeping the target at the object's own height turns it only around the vertical
			// axis.
			this.transform.LookAt(new Vector3(dir.x, this.transform.position.y, dir.z));
		}
		this.transform.localScale = this.baseScale;

        //measure a fixed world distance on the screen and shrink the object if it appears too big
        var posCenter = this.cam.WorldToScreenPoint (this.transform.position);
		var posRight = this.cam.WorldToScreenPoint (this.transform.position + camToRight);
		var dist = (posRight - posCenter).magnitude;

		if(dist > 11) {
			// Example: when the 44-unit sideways offset covers 22 pixels, factor is 2 and
			// baseScale is halved; at 11 pixels or fewer the object keeps baseScale.
			float factor = Mathf.Max(dist/11, 1);
			this.transform.localScale = this.transform.localScale/factor;
		}

		if (this.box != null) {
			this.box.size = Vector3.Scale(this.baseColliderSize, ((RectTransform)this.transform.GetComponent<RectTransform> ()).localScale);
		}
	}
}
