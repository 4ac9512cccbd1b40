/*
 * Turns horizontal drags on the rotator strip into camera rotation and keeps the strip's texture
 * aligned with the camera heading. A drag locks to the first pointer that starts it, and its delta
 * becomes degrees relative to the strip width and the camera's horizontal view angle. Dragged
 * positions are passed to TouchMng as ignored. Update caches the camera, RectTransform and
 * RawImage until a RawImage is found, then each frame shifts uvRect.x by heading / 360.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ImageRotatorZone : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    public int currentPointerId=-1;

    bool rotate;
    RectTransform rectTr;
    RawImage rawImg;
    Camera cam;
    public float textureDelta=0.25f;

    public float tilingX = 0;

    public float offsetX=0;
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        // While one pointer is rotating, drags from other pointers are ignored.
        if (rotate) return;
        rotate = true;

        currentPointerId = eventData.pointerId;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(rotate)
        if(eventData.pointerId == currentPointerId)
        {
            float horizFOV = cam.fieldOfView*Mathf.Deg2Rad;
            float vertFov = 2 * Mathf.Atan(Mathf.Tan(horizFOV / 2) * cam.aspect);

            float angle = Mathf.Rad2Deg * vertFov;


            // A drag across the whole strip turns the camera by its full view angle, e.g. 100 of
            // 400 units at 90 degrees gives 22.5, applied negated.
            float normalized = eventData.delta.x/ rectTr.rect.size.x;
            float deltaDegree = angle * normalized;


            BaseApplication.GetInstance().CameraMgr.RotateCamAround(-deltaDegree);


            BaseApplication.GetInstance().TouchMng.AddIgnoredPosition(eventData.position);
        }
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        // Only the owning pointer ends the rotation; the id is then set to int.MinValue, matching
        // no pointer.
        if(eventData.pointerId == currentPointerId)
        {
            currentPointerId = int.MinValue;
            rotate = false;
        }
    }

    private void Update()
    {
        if (rawImg != null)
        {
            
            Camera randomCam = BaseApplication.GetInstance().CameraMgr.GetCamera();
            float horizFOV = randomCam.fieldOfView * Mathf.Deg2Rad;
            float vertFov = 2 * Mathf.Atan(Mathf.Tan(horizFOV / 2) * randomCam.aspect);

            // Adding a large multiple of 360 before the modulo keeps the result in [0, 360) even
            // for negative angles.
            float rotAngle = (randomCam.transform.eulerAngles.y + 360000 ) % 360;



            Rect tmp = rawImg.uvRect;
            // E.g. a start offset of -0.125 at heading 90 gives 0.125, so the texture scrolls one
            // full width per full turn.
            tmp.x = textureDelta + rotAngle/360;
            rawImg.uvRect = tmp;
        }
        else
        {
            cam = BaseApplication.GetInstance().CameraMgr.GetCamera();
            rectTr = GetComponent<RectTransform>();
            rawImg = GetComponentInChildren<RawImage>();
        }
    }
    
}
