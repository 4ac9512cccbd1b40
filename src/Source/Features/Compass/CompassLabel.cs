using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Runtime;
using TMPro;
using System.Linq;
using static InfosEnum;
using UnityEngine.Events;

/** 
 *  
 * CompassLabel class. Represent one card direction and title in the compass
 * 
 * */
public class CompassLabel : MonoBehaviour, IPointerClickHandler
{
    public RectTransform rectTransform;

    DynamicCompassModule compass;           // the compass this label belongs to
    bool isClampable;                       // whether or not the label can be clamped to the left or right
    int width;                              // the fixed initial width of the label, scaling may change its actual width

    // position and direction of the label in the 3D world
    public Vector3 direction;

    public CompassLabelState lastState;
    public CompassLabelState state;

    RectTransform txtRect;
    RectTransform picRect;

    /// <summary>
    /// compassModule must already have its rectTransform and displayRect set, because both are read
    /// here.
    /// </summary>
    public void Setup(DynamicCompassModule compassModule, Vector3 direction, string label = "", int width = 50, bool clampable = false)
    {
        // setup
        compass = compassModule;
        isClampable = clampable;
        gameObject.layer = 5;// UI layer

        rectTransform = gameObject.AddComponent<RectTransform>();                   // each compass label has a rect transform that it can use to place itself on the UI compass
        rectTransform.SetParent(compass.rectTransform);                             // compass is the UI compass, it is the parent of each compass label obj
        // Later siblings are drawn on top in Unity UI, so clampable labels (cardinal points)
        // render above the other labels.
        if (isClampable)
        {
            rectTransform.SetAsLastSibling();
        }
        else
        {
            rectTransform.SetAsFirstSibling();
        }
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.localScale = Vector3.one;

        this.width = width;                                                         // width is the pixel width of the label
        this.direction = direction;

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        lastState = CompassLabelState.Hidden;
        state = CompassLabelState.Hidden;


        // adding the text
        GameObject txtGo = new GameObject("text");
        txtRect = txtGo.AddComponent<RectTransform>();
        txtRect.SetParent(rectTransform);
        txtRect.anchorMin = new Vector2(0f, 1f);
        txtRect.anchorMax = new Vector2(0f, 1f);
        txtRect.pivot = new Vector2(0f, 1f); // so as not to overflow the label ui container
        txtRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        // The text takes a third of the display height, anchored at the top-left of the label.
        txtRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, compass.displayRect.height / 3);

        Text txt = txtGo.AddComponent<Text>();
        txt.text = label;
        txt.alignment = TextAnchor.MiddleCenter;
        txt.font = (Font)Resources.Load("Fonts/Roboto");
        txt.resizeTextForBestFit = true;
        txt.resizeTextMaxSize = 20;

        // adding the picture
        GameObject picGo = new GameObject("picture");
        picRect = picGo.AddComponent<RectTransform>();
        picRect.SetParent(rectTransform);
        picRect.anchorMin = new Vector2(.5f, 0f);
        picRect.anchorMax = new Vector2(.5f, 0f);
        picRect.pivot = new Vector2(.5f, .5f);
        picRect.anchoredPosition = new Vector2(0f, 25f);

        RawImage rawImage = picGo.AddComponent<RawImage>();
        // An empty label gets a tick texture placed 35 px up instead of 25 px. "N" gets its own
        // triangle so north stands apart.
        if (label == "")
        {
            rawImage.texture = Resources.Load<Texture>("tiret");
            picRect.anchoredPosition = new Vector2(0f, 35f);
        }
        else if (label == "N")
        {
            rawImage.texture = Resources.Load<Texture>("triangle-1");
        }
        else
        {
            rawImage.texture = Resources.Load<Texture>("triangle");
        }
        // This sizes the picture to the texture's pixel dimensions, so the chosen texture sets its
        // on-screen size.
        rawImage.SetNativeSize();
    }

    // Show / Hide

    public void Show()
    {
        gameObject.SetActive(true);
        lastState = state;
        state = CompassLabelState.UnclampedDisplay;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        lastState = state;
        state = CompassLabelState.Hidden;
    }

    // Called from the compass place label routine
    public CompassLabelState PlaceAtPixelXCoordOnCompass(int xScr)
    {
        // The int overload only forwards to the float version.
        return PlaceAtPixelXCoordOnCompass((float)xScr);
    }
    public CompassLabelState PlaceAtPixelXCoordOnCompass(float xScr)
    {
        // Show, Hide and clamping each overwrite lastState. The value saved here is restored at
        // the end, so after the call lastState is the state before this placement.
        CompassLabelState previousState = state;
        Show();

        float x = xScr;                                                                                          // this x is the actual x coordinates on the compass (not the absolute one, the relative one from minX (x of the displayRect) to maxX (minX + compass.displayRsect.width)
        x -= compass.displayRect.x;                                                                             // compass.displayRect.x is the x coordinate of the mini compass on screen (only the middle portion of the compass where the compass label caps are displayed (the perfect square including the caps))                                                    

        // For example, with displayRect.width 200 and a label 50 wide, minx is -75 and maxx is 75,
        // which keeps the whole label inside the display. A clampable label stops at these bounds;
        // any other label is hidden beyond them.
        float minx = -compass.displayRect.width / 2 + rectTransform.rect.width / 2;                     // minx is the minimum position for continuous display of the label, beyond, we have to hide the label or to clamp it if it is clampable
        float maxx = compass.displayRect.width / 2 - rectTransform.rect.width / 2;                      // maxx is the same but for the right side of the compass

        // For example, with xScr 310 and displayRect.x 200, x becomes 110 and then 10, that is 10
        // pixels right of centre.
        x -= compass.displayRect.width / 2;                                                                      // we have to translate our x coordinate so that 0 is in the middle of the compass (not in the corner), this coordinate will be used to place the label with respect to the center of the compass

        if (isClampable)                                                                                    // is the label clampable to the sides of the compass (case of N, E, S, W) 
        {
            // The comparison is inclusive, so a label exactly at a bound is already clamped.
            // Non-clampable labels are likewise hidden at the bound.
            if (x <= minx)                                                                                   // left clamping
            {
                lastState = state;
                state = CompassLabelState.LeftClampedDisplay;
                x = minx;
            }
            else if (x >= maxx)                                                                              // right clamping
            {
                lastState = state;
                state = CompassLabelState.RightClampedDisplay;
                x = maxx;
            }
        }
        else                                                                                        // if not clampable, we only show the compass label when it is within bounds
        {
            if (x <= minx || x >= maxx)
            {
                // Hide sets the state to Hidden and deactivates the object. The position and size
                // below are still updated.
                Hide();
            }
        }

        rectTransform.anchoredPosition = new Vector2(x, 0f);                                            // finally we now have the position for the compass label (after clamping or not) and place it so
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);                  // redimension it with its width (taking into account the possible transformations it has gone through)
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, compass.displayRect.height);

        ChangePictureOrientation();

        lastState = previousState;
        return state;
    }

    /// <summary>
    /// A left-clamped picture turns +90° (counter-clockwise) and a right-clamped one -90°. Any
    /// other state resets it to upright.
    /// </summary>
    private void ChangePictureOrientation()
    {
        // left > 90, right > -90
        if (state == CompassLabelState.LeftClampedDisplay)
        {
            picRect.rotation = Quaternion.Euler(0f, 0f, 90f);
        }
        else if (state == CompassLabelState.RightClampedDisplay)
        {
            picRect.rotation = Quaternion.Euler(0f, 0f, -90f);
        }
        else
        {
            picRect.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        // Any rotation in progress is aborted before a new one is requested toward this label's
        // direction.
        compass.AbortRotation();
        compass.RotationRequestFromLabel(this);
    }
}
