using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UI bar showing 16 compass labels along a strip, placed each frame from the camera's horizontal
/// heading; dragging on the bar rotates the camera.
/// </summary>
public class DynamicCompassModule : MonoBehaviour, IModule, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// -4 means no pointer owns the drag. OnBeginDrag claims the drag only while the value is -4,
    /// and OnEndDrag puts it back.
    /// </summary>
    int currentPointerId = -4;

    public Rect displayRect;
    public RectTransform rectTransform;

    CompassLabel[] labels;

    Transform camTransform;
    Camera cam;

    // Activates the object
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        // setup the module UI container
        rectTransform = gameObject.AddComponent<RectTransform>();                                                   // create the container
        this.gameObject.layer = 5;                                                                                  // set it to the UI layer
        rectTransform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);                                // put it in the main canvas
        rectTransform.anchorMin = new Vector2(0, 0);                                                                // set its anchors for always to be fully stretche to your screen
        rectTransform.anchorMax = new Vector2(1, 1);                                                                //
        rectTransform.offsetMin = Vector2.zero;                                                                     // set its offset for the 4 directions when transposed to screen coordinates
        rectTransform.offsetMax = Vector2.zero;                                                                     //                      
        rectTransform.localScale = Vector3.one;                                                                     // make it the default scale so we see it when we configurate

        // add a background
        RawImage bgButton = gameObject.AddComponent<RawImage>();
        bgButton.color = new Color(0, 0, 0, 0.2f);                                                                  // make it mostly transparent

        // Bottom-left corner at (600, -100) from the canvas's bottom-left, 1000 wide and 75 high.
        Rect newRect = new Rect(600, -100, 1000, 75);
        SetGeometry(newRect);

        // add the labels
        labels = new CompassLabel[16];

        // Order matters: indices 0, 4, 8 and 12 are the clampable N, E, S and O entries, and the
        // neighbour helpers step by 4 around these 16 entries. In-between directions are sums of
        // unnormalised vectors, so North + NorthEast = (1, 0, 2), about 26.6° east of north rather
        // than 22.5°.
        labels[0] = AddLabel(GetNorth(), "N", 50, true);
        labels[1] = AddLabel(GetNorth() + GetNorthEast(), "", 100);
        labels[2] = AddLabel(GetNorthEast(), "NE", 50);
        labels[3] = AddLabel(GetNorthEast() + GetEast(), "", 100);
        labels[4] = AddLabel(GetEast(), "E", 50, true);
        labels[5] = AddLabel(GetEast() + GetSouthEast(), "", 100);
        labels[6] = AddLabel(GetSouthEast(), "SE", 50);
        labels[7] = AddLabel(GetSouthEast() + GetSouth(), "", 100);
        labels[8] = AddLabel(GetSouth(), "S", 50, true);
        labels[9] = AddLabel(GetSouth() + GetSouthWest(), "", 100);
        labels[10] = AddLabel(GetSouthWest(), "SO", 50);
        labels[11] = AddLabel(GetSouthWest() + GetWest(), "", 100);
        labels[12] = AddLabel(GetWest(), "O", 50, true);
        labels[13] = AddLabel(GetWest() + GetNorthWest(), "", 100);
        labels[14] = AddLabel(GetNorthWest(), "NO", 100);
        labels[15] = AddLabel(GetNorthWest() + GetNorth(), "", 100);


        // Every field Update reads is set before the only yield, so the coroutine's first step
        // fully initialises the module.
        BaseApplication app = BaseApplication.GetInstance(); // need BaseApplication to get the instance of the main camera gameobject to get it's position and orientation
        CameraManager camMng = app.CameraMgr;
        camTransform = camMng.transform;
        cam = camMng.GetComponent<Camera>();

        yield return null;
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateModule() { }

    public void Activate() { }
    public void Deactivate() { }
    public void UpdateLanguage() { }

    /// <summary>
    /// The GameObject is named after the label text, so the unnamed tick marks get empty names.
    /// </summary>
    public CompassLabel AddLabel(Vector3 direction, string label = "", int width = 100, bool clampable = false)
    {
        // add GameObject to contain the label
        GameObject lbl = new GameObject(label);
        CompassLabel lblComp = lbl.AddComponent<CompassLabel>();
        lblComp.Setup(this, direction, label, width, clampable);

        return lblComp;
    }

    /// <summary>
    /// Pivot (0, 0) makes anchoredPosition the bottom-left corner. With stretched anchors,
    /// SetSizeWithCurrentAnchors is what gives the bar its absolute width and height.
    /// </summary>
    public void SetGeometry(Rect newRect)
    {
        displayRect = newRect;
        // bottom left as start point to position the rect transform of the compass
        rectTransform.pivot = new Vector2(0, 0);
        rectTransform.anchoredPosition = new Vector2(newRect.x, newRect.y);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newRect.width);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newRect.height);
    }

    /// <summary>
    /// Both dot tests use copies flattened onto the XZ plane, so camera pitch does not change the
    /// result. A dot of exactly 0 (label at 90°) counts as behind.
    /// </summary>
    public CompassLabelState Place(CompassLabel label)
    {
        // from the direction stored in the label and the direction of the camera, 
        // we need to project on the different axies in order to know where the furthest end point is currently located non-absolutely
        // and where the closest is too, so that we know if the label's direction is behind us or if it's on a straight path between the camera and its furthest direction point xyz coords

        bool isBehind;
        bool isOnRightSide;

        isBehind = Vector3.Dot(new Vector3(label.direction.x, 0, label.direction.z).normalized, new Vector3(camTransform.forward.x, 0, camTransform.forward.z).normalized) <= 0; // behind
        isOnRightSide = Vector3.Dot(new Vector3(label.direction.x, 0, label.direction.z).normalized, new Vector3(camTransform.right.x, 0, camTransform.right.z).normalized) > 0; // is it on the right ?

        if (isBehind)
        {
            // Labels behind the camera go 10 px outside the bar, on the side they are nearer to.
            if (isOnRightSide)
            {
                label.PlaceAtPixelXCoordOnCompass(displayRect.x + displayRect.width + 10);
            }
            else
            {
                label.PlaceAtPixelXCoordOnCompass(displayRect.x - 10);
            }
        }
        else
        {
            float scrX = cam.WorldToScreenPoint(camTransform.position + label.direction).x;
            // A point in front can still project off screen. A label to the camera's right that
            // projects at the far left is pinned to the bar's right edge, and the mirror case to
            // its left edge.
            if (scrX < 0.0001f && Vector3.Dot(camTransform.right, label.direction) > 0)
            {
                scrX = displayRect.x + displayRect.width;
            }
            if (scrX > Screen.width && Vector3.Dot(camTransform.right, label.direction) < 0)
            {
                scrX = displayRect.x;
            }
            label.PlaceAtPixelXCoordOnCompass(scrX);
        }

        // Returns whatever state the label holds after being placed.
        return label.state;
    }

    /// <summary>
    /// Steps by 4 to the next clampable label and wraps: 12 → 0. Only valid for indices that are
    /// multiples of 4.
    /// </summary>
    int GetRightClampableNeighborIdxFromClampableIdx(int i)
    {
        int ret = i + 4;
        if (ret >= labels.Length)
            ret = 0;
        return ret;
    }

    /// <summary>
    /// Wraps the other way: 0 → 12.
    /// </summary>
    int GetLeftClampableNeighborIdxFromClampableIdx(int i)
    {
        int ret = i - 4;
        if (ret < 0)
            ret = labels.Length - 4;
        return ret;
    }

    /// <summary>
    /// Plain ring step: 15 → 0, and 0 → 15 in the left variant.
    /// </summary>
    int GetRightNeighborIdx(int i)
    {
        int ret = i + 1;
        if (ret >= labels.Length)
            ret = 0;
        return ret;
    }

    int GetLeftNeighborIdx(int i)
    {
        int ret = i - 1;
        if (ret < 0)
            ret = labels.Length - 1;
        return ret;
    }

    /// <summary>
    /// Every label must be placed first, because the pass below reads the states of neighbouring
    /// clampable labels.
    /// </summary>
    public void PlaceLabels()
    {
        // first we place the labels
        for (int i = 0; i < labels.Length; i++)
        {
            Place(labels[i]);
        }

        // A clampable label held at one edge is hidden when its neighbour on the other side is
        // neither clamped at the opposite edge nor hidden. Indices are collected first and hidden
        // afterwards, so no decision depends on a Hide done earlier in the same pass.
        List<int> clampables = new List<int>();
        for (int i = 0; i < labels.Length; i += 4)
        {
            int leftClampableNeighbor = GetLeftClampableNeighborIdxFromClampableIdx(i);    // move 4 to the left to get neighbor
            int rightClampableNeighbor = GetRightClampableNeighborIdxFromClampableIdx(i);  // move 4 to the right to get neighbor

            if (labels[i].state == CompassLabelState.LeftClampedDisplay)                // if it is N, E, S or W (clampable) and is on the left, check if its right side neighbor has been placed on screen in center
            {
                if (!(labels[rightClampableNeighbor].state == CompassLabelState.RightClampedDisplay) && labels[rightClampableNeighbor].state != CompassLabelState.Hidden)
                {
                    clampables.Add(i);
                }
            }
            else if (labels[i].state == CompassLabelState.RightClampedDisplay)
            {
                if (!(labels[leftClampableNeighbor].state == CompassLabelState.LeftClampedDisplay) && labels[leftClampableNeighbor].state != CompassLabelState.Hidden)
                {
                    clampables.Add(i);
                }
            }
        }

        for (int i = 0; i < clampables.Count; i++)
        {
            labels[clampables[i]].Hide();
        }
    }

    /// <summary>
    /// Any new drag stops a running rotation animation. Only the first pointer takes ownership;
    /// other pointers are ignored until it ends.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // regular touch
        AbortRotation();
        if (currentPointerId == -4)
        {
            currentPointerId = eventData.pointerId;
        }
        
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId == currentPointerId)
        {
            //rayon from the touch position on canvas
            Vector3 dirToRotateTo = cam.ScreenPointToRay(new Vector3(eventData.position.x, 600, 0)).direction;
            float deltaAngle = Vector3.SignedAngle(cam.ScreenPointToRay(new Vector3(eventData.position.x - eventData.delta.x, 600, 0)).direction, dirToRotateTo, Vector3.up);   // the angle between our current cam direction and the direction we want to face
            BaseApplication.GetInstance().CameraMgr.RotateCamAround(-deltaAngle);

            BaseApplication.GetInstance().TouchMng.AddIgnoredPosition(eventData.position);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId == currentPointerId)
        {
            currentPointerId = -4;
        }
    }

    // angle calculation
    float AngleOffAroundAxis(Vector3 v1, Vector3 v2, Vector3 axis, bool clockwise = false)
    {
        Vector3 cross;                                              // perpendicular to both
        if (clockwise)                                              // are we getting that clock wise
        {
            cross = Vector3.Cross(v2, axis);
            v2 = Vector3.Cross(axis, cross);
        }
        else
        {
            cross = Vector3.Cross(axis, v2);
            v2 = Vector3.Cross(cross, axis);
        }
        return Mathf.Atan2(Vector3.Dot(v1, cross), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;        // values * Mathf.Rad2Deg to get the value in degrees
    }


    /// <summary>
    /// Current facing is taken from a ray through the bar's horizontal centre at screen row 1080.
    /// It is compared with the label direction around world up.
    /// </summary>
    public void RotationRequestFromLabel(CompassLabel label)
    {
        // get the direction we want to face
        Vector3 dirToRotateTo = label.direction;
        Vector3 currentCamDir = cam.ScreenPointToRay(new Vector3(displayRect.x + displayRect.width / 2, 1080, 0)).direction;    // hardcoded y

        float angleToRotate = AngleOffAroundAxis(dirToRotateTo, currentCamDir, Vector3.up);   // the angle between our current cam direction and the direction we want to face

        BaseApplication.GetInstance().CameraMgr.AnimateRotAround(angleToRotate, 0.5f);
    }

    public void AbortRotation()
    {
        BaseApplication.GetInstance().CameraMgr.AbortRotAroundAnimation();
    }

    /// <summary>
    /// Reapplies displayRect every frame so changes to the public field take effect, then re-places
    /// the labels.
    /// </summary>
    void Update()
    {
        SetGeometry(displayRect);
        PlaceLabels();
    }


    // NORTH EAST SOUTH WEST // right handed space, y axis is up, z point from us to the front
    Vector3 GetNorth()
    {
        // +Z is north; the other directions are fixed world axes, independent of the camera.
        return Vector3.forward;
    }

    Vector3 GetEast()
    {
        return Vector3.right;
    }

    Vector3 GetWest()
    {
        return Vector3.left;
    }

    Vector3 GetSouth()
    {
        return Vector3.back;
    }

    // ---

    Vector3 GetNorthEast()
    {
        // Diagonals have length √2. Place normalises flattened copies for its side tests, so only
        // the direction matters there.
        return Vector3.forward + Vector3.right;
    }

    Vector3 GetNorthWest()
    {
        return Vector3.forward + Vector3.left;
    }

    Vector3 GetSouthWest()
    {
        return Vector3.back + Vector3.left;
    }

    Vector3 GetSouthEast()
    {
        return Vector3.back + Vector3.right;
    }
}
