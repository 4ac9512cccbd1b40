/*
 * Lets the user drag a UI pin onto the 3D map to request a route from the configured current
 * position to the dropped point. During a drag the UI image hides and a world pin follows a
 * terrain raycast under the pointer. That pin is created on the first drag and reused. Each frame,
 * Update turns the pin to face the camera, caps its on-screen size and, outside drags, moves the
 * UI image to the pin's projected position. Dropping away from UI posts a journey request.
 * MobilityModule parses the reply before the result page opens.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragAndDropPin : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private RectTransform rectTr;
    private Vector2 startPos;
    private Image img;
    private Camera cam;
    private bool dragging = false;
    /// <summary>
    /// World-space pin created lazily in OnBeginDrag; null until the first drag, and destroyed
    /// together with this component.
    /// </summary>
    private GameObject ObjOnMap;
    /// <summary>
    /// White at zero alpha, so the UI image vanishes while the world pin is shown over the map.
    /// </summary>
    Color transparent = new Color(1f, 1f, 1f, 0f);

    void Awake()
    {
        cam = BaseApplication.GetInstance().CameraMgr.GetCamera();
        rectTr = GetComponent<RectTransform>();
        img = GetComponent<Image>();
        // Kept so a drop over UI can return the image to its slot in the panel.
        startPos = rectTr.anchoredPosition;

    }

    private void Update()
    {
        if (ObjOnMap != null)
        {
            // Looking at its own position plus the camera forward vector turns the pin the same
            // way as the camera.
            Vector3 lForward = cam.transform.forward;
            Vector3 lRight = cam.transform.right * 44f;
            Vector3 lFacePoint = ObjOnMap.transform.position + lForward;
            ObjOnMap.transform.LookAt(lFacePoint);

            transform.localScale = Vector3.one;
            Vector3 lScreenPinPos = cam.WorldToScreenPoint(ObjOnMap.transform.position);
            // Number of screen pixels that a 44-unit offset along the camera's right axis spans at
            // the pin.
            float lSPix = (cam.WorldToScreenPoint(ObjOnMap.transform.position + lRight) - lScreenPinPos).magnitude;
            // Above 11 pixels the pin shrinks by the same ratio; this object's scale was just
            // reset to one, so a 33-pixel span gives a ratio of 3 and a pin scale of one third. At
            // 11 or less the last scale is kept.
            if (lSPix > 11f)
            {
                float lNeededRatio = Mathf.Max(lSPix / 11f, 1f);
                ObjOnMap.transform.localScale = transform.localScale / lNeededRatio;
            }

            // Outside a drag the UI image follows the active world pin's screen position as the
            // camera moves.
            if (!dragging)
            {
                if (ObjOnMap.activeSelf)
                    rectTr.anchoredPosition3D = cam.WorldToScreenPoint(ObjOnMap.transform.position);
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (ObjOnMap == null)
        {
            ObjOnMap = Instantiate(Resources.Load<GameObject>("DragPin"));

            ObjOnMap.SetActive(false);
        }

        dragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        rectTr.anchoredPosition += eventData.delta;

        // Pointer positions left of screen x 1420 count as over the map: the image hides and the
        // world pin sits where the pointer ray meets the terrain. Further right, the image shows
        // and the world pin hides.
        if (eventData.position.x < 1420f)
        {
            img.color = transparent;

            ObjOnMap.SetActive(true);
            Ray lRay = cam.ScreenPointToRay(eventData.position);

            Vector3 lPosOnMap;
            BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(lRay, out lPosOnMap);

            ObjOnMap.transform.position = lPosOnMap;
        }
        else
        {
            img.color = Color.white;
            ObjOnMap.SetActive(false);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;

        gameObject.layer = 0;

        // A drop over a UI element snaps the image back to its panel slot; any other drop requests
        // a route to the pin.
        if (Utils.PositionIsOverUIObject(eventData.position))
        {
            rectTr.anchoredPosition = startPos;
        }
        else
        {
            GoItinerary();
        }
        gameObject.layer = 5;
    }

    private void OnDestroy()
    {
        Destroy(ObjOnMap);
    }
    /// <summary>
    /// Placeholders _depart, destination, timming and modearray are replaced by plain text
    /// substitution in GoItinerary.
    /// </summary>
    const string dataTemplateDeparture = "{\"from\": {\"id\": \"ADDRESS|_depart\"},\"to\": {\"id\": \"ADDRESS|destination\"},\"departureDateTime\": \"timming\",\"modes\": modearray}";

    void GoItinerary()
    {
        Debug.Log("Compute itinerary");
        string departurePoint;
        string destPoint;

        // Coordinates are written with three decimals and commas become dots, so under a
        // comma-decimal culture 4,8351 becomes 4.835.
        departurePoint = ConfigurationManager.GetMobilityHere().GpsCoord.x.ToString("0.000").Replace(",", ".") + "," + ConfigurationManager.GetMobilityHere().GpsCoord.y.ToString("0.000").Replace(",", ".");
        // Destination is the pin's world position converted to Lambert 93 and then to WGS84,
        // written as latitude,longitude.
        GPSCoords wgs = Conversion.Lambert93ToWGS84(BaseApplication.GetInstance().CoordSystem.WorldToGPS(ObjOnMap.transform.position));
        destPoint = wgs.latitude.ToString("0.000").Replace(",", ".") + "," + wgs.longitude.ToString("0.000").Replace(",", ".");


        string url = MobilityModule.preprodUrl + "/journeys?key=" + MobilityModule.preprodKey;
        if (ConfigurationManager.GetModuleActivation("IS_Journeys_prod"))
        {
            url = MobilityModule.prodUrl + "/journeys?key=" + MobilityModule.prodKey;
        }

        string data = dataTemplateDeparture;
        System.DateTime now = System.DateTime.Now;
        System.DateTime later = now.AddMinutes(5);
        // Departure time is five minutes from now, in UTC: 10:00 local time in UTC+2 gives
        // 08:05:00Z.
        string ISOnow = later.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");

        data = data.Replace("_depart", departurePoint).Replace("destination", destPoint).Replace("timming", ISOnow);
        data = data.Replace("modearray", "[\"WALK\",\"BIKE\",\"TRAM\",\"BUS\"]");

        StartCoroutine(WebRequestUtils.SendRequest(url, "POST", data, OnItineraryComputed));
    }

    /// <summary>
    /// On success the reply replaces MobilityModule.LastResearch, which the result page reads when
    /// it opens; on failure only a warning is logged and no navigation happens.
    /// </summary>
    void OnItineraryComputed(bool pRequestError, string pResult)
    {
        if (pRequestError)
        {
            Debug.LogWarning("Itinerary request failed: " + pResult);
            return;
        }
        MobilityModule lModule;
        if (BaseApplication.GetModule<MobilityModule>(out lModule))
        {
            lModule.TextToItineraries(pResult);
            BaseApplication.GetInstance().MenuMgr.NavigateTo(MobilityModule.URLStart + "/result_itinerary");
        }
    }
}
