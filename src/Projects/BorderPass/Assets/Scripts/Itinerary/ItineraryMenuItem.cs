/*
 * Shows one computed itinerary as a list entry with a compact summary and an expandable step list.
 * Init stores the itinerary and finds the three summary panels (bus, walk, bike). It picks the
 * panel from the first travel mode and fills it with times, durations, distances or line badges,
 * then adds detail rows under the "Details" child. Init reads the compact height only after all of
 * this, and ChangeSize later uses that height as its base. OnDetailsClick and Unselect flip isOpen
 * and restart the ChangeSize animation. Select tints the panels and moves the camera to frame the
 * route, so Init must run before Select or Unselect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static MobilityModule;
using UnityEngine.Events;
using TMPro;
using SimpleJSON;


public class ItineraryMenuItem : MonoBehaviour
{
    /// <summary>
    /// Itiniraire Actuel associé au menu
    /// </summary>
    public Itinerary CurrentItinerary { get; protected set; }


    /// <summary>
    /// Summary panels found by name in Init. Select and Unselect tint all three of them, so they
    /// stay null until Init has run.
    /// </summary>
    protected Transform BusFI;
    protected Transform WalkFI;
    protected Transform BikeFI;

    /// <summary>
    /// hauteur de l'item dans le cadre compact.
    /// </summary>
    private int startHeight;

    /// <summary>
    /// Indique si le cadre détail de l'item est ouvert ou non.
    /// </summary>
    private bool isOpen;


    /// <summary>
    /// Séléctionne l'itinéraire sur la caméra
    /// </summary>
    public void Select()
    {
        // A light grey tint marks the selected item; Unselect puts the panels back to white.
        Color c = new Color(0.95f, 0.95f, 0.95f);

        BusFI.GetComponent<Image>().color = c;
        WalkFI.GetComponent<Image>().color = c;
        BikeFI.GetComponent<Image>().color = c;

        CameraManager lCamMgr = BaseApplication.GetInstance().CameraMgr;
        // The array has two slots more than the route points, to hold two extra points placed
        // beside the start.
        Vector3[] lCoords = new Vector3[CurrentItinerary.WorldPoints.Length + 2];
        int k = 0;
        for (k = 0; k < CurrentItinerary.WorldPoints.Length; k++)
        {
            lCoords[k] = CurrentItinerary.WorldPoints[k];
        }
        // The straight start-to-end distance sets how far apart the two extra points sit. Example:
        // ends 200 units apart put the points 100 units to the left and right of the start, along
        // the camera's right axis. This widens the area passed to CenteringCoordsOn.
        float lDist = (CurrentItinerary.startObj.transform.position - CurrentItinerary.endObj.transform.position).magnitude;
        lCoords[k++] = CurrentItinerary.startObj.transform.position + (lCamMgr.transform.right.normalized * lDist / 2);
        lCoords[k] = CurrentItinerary.startObj.transform.position - (lCamMgr.transform.right.normalized * lDist / 2);

        Vector3 lDest = lCamMgr.CenteringCoordsOn(lCoords);

        lCamMgr.GoTo(lDest, true);
    }

    /// <summary>
    /// Déséléctionne l'itinéraire
    /// </summary>
    public void Unselect()
    {
        Color c = Color.white;

        BusFI.GetComponent<Image>().color = c;
        WalkFI.GetComponent<Image>().color = c;
        BikeFI.GetComponent<Image>().color = c;

        // Only an open item needs collapsing. The running resize is stopped first so two
        // animations don't fight. The coroutine is started only when the object is active, because
        // Unity cannot start coroutines on an inactive GameObject.
        if (isOpen)
        {
            isOpen = false;
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ChangeSize());
            }
        }
    }



    /// <summary>
    /// Toggles the details frame. Any resize already running is stopped, and ChangeSize then
    /// animates towards the state that matches the new isOpen value.
    /// </summary>
    private void OnDetailsClick()
    {
        if (!isOpen)
        {
            isOpen = true;
            StopAllCoroutines();
            StartCoroutine(ChangeSize());
        }
        else
        {
            isOpen = false;
            StopAllCoroutines();
            StartCoroutine(ChangeSize());
        }
    }



    /// <summary>
    /// Keeps the current width and animates the height back to startHeight, adding the Details
    /// height when open. It also rotates the arrow icon to 180 degrees when open and 0 when closed.
    /// Both animations last 0.2 s in one group. Example: startHeight 120 and Details 300 give 420
    /// when open and 120 when closed.
    /// </summary>
    IEnumerator ChangeSize()
    {
        Vector2 targetSize = GetComponent<RectTransform>().rect.size;
        targetSize.y = startHeight;
        Vector3 arrowTargetRotation = Vector3.zero;

        if (isOpen)
        {
            //ouvertue du détail
            targetSize.y += transform.Find("Details").GetComponent<RectTransform>().rect.size.y;
            arrowTargetRotation.z = 180;
        }


        //objets d'animation général

        UIAnim_Group lGroup = new UIAnim_Group(false, 0);
        UIAnimation lAnim;

        lAnim = new UIAnim_ChangeSize(0.2f, GetComponent<RectTransform>(), targetSize,
            InterpolationType.Lerp, 0, true, true);
        lGroup.AddAnimation(lAnim);

        lAnim = new UIAnim_Rotation(0.2f, transform.Find("FakeButton/Icon").GetComponent<RectTransform>(),
            arrowTargetRotation, InterpolationType.Lerp, 0);
        lGroup.AddAnimation(lAnim);

        // Yields until the group finishes; StopAllCoroutines from a later click cuts it short.
        yield return lGroup.DoAnimation();
    }



    /// <summary>
    /// Modes[0] alone chooses the panel, so an itinerary with no modes throws here.
    /// </summary>
    public void Init(Itinerary itinerary)
    {
        CurrentItinerary = itinerary;

        // The panels must be found before the switch, because the Init methods below write into
        // them.
        BusFI = transform.Find("FirstInfoBUS");
        WalkFI = transform.Find("FirstInfoWALK");
        BikeFI = transform.Find("FirstInfoBIKE");

        transform.Find("FakeButton").GetComponent<Button>().onClick.AddListener(OnDetailsClick);

        // TRAM, BUS and TRAIN share the bus panel. Any other first mode leaves all three panels as
        // they were and fills nothing.
        switch (itinerary.Modes[0])
        {
            case Itinerary.Mode.BIKE:
                InitBike();
                break;
            case Itinerary.Mode.WALK:
                InitWalk();
                break;
            case Itinerary.Mode.TRAM:
            case Itinerary.Mode.BUS:
            case Itinerary.Mode.TRAIN:
                InitBus();
                break;
        }

        // The compact height is read after the panels and details are filled, and cast to int,
        // which drops any fraction.
        startHeight = (int)GetComponent<RectTransform>().rect.size.y;
    }


    /// <summary>
    /// Builds a time range such as "08:05 &gt; 08:42". It shows total and walking durations, both
    /// in seconds passed to Utils.SecondsToDisplayMinutes, then adds line badges and one detail row
    /// per path.
    /// </summary>
    protected void InitBus()
    {
        BusFI.gameObject.SetActive(true);
        WalkFI.gameObject.SetActive(false);
        BikeFI.gameObject.SetActive(false);

        var lStartTimeStr = CurrentItinerary.StartTime.ToString("HH:mm");
        lStartTimeStr += " > ";
        lStartTimeStr += CurrentItinerary.ArrivalTime.ToString("HH:mm");

        BusFI.Find("Time").GetComponent<Text>().text = lStartTimeStr; 
        BusFI.Find("Duration").GetComponent<Text>().text = Utils.SecondsToDisplayMinutes((int)CurrentItinerary.TotalTime.TotalSeconds);
        // The walking time comes from the raw itinerary JSON ("totaltimewalker"), not from the
        // parsed paths.
        BusFI.Find("WalkDuration").GetComponent<Text>().text = Utils.SecondsToDisplayMinutes(CurrentItinerary.RefNode["totaltimewalker"].AsInt);

        CreateItinerariesLineInfos(BusFI.Find("LineInfos"));
        SetDetailsTransport();
    }

    protected void InitBike()
    {
        BusFI.gameObject.SetActive(false);
        WalkFI.gameObject.SetActive(false);
        BikeFI.gameObject.SetActive(true);

        var lStartTimeStr = CurrentItinerary.StartTime.ToString("HH:mm");
        lStartTimeStr += " > ";
        lStartTimeStr += CurrentItinerary.ArrivalTime.ToString("HH:mm");

        BikeFI.Find("Time").GetComponent<Text>().text = lStartTimeStr;
        BikeFI.Find("Duration").GetComponent<Text>().text = Utils.SecondsToDisplayMinutes((int)CurrentItinerary.TotalTime.TotalSeconds);
        // The first path's distance is in metres and becomes kilometres. Example: 12400 becomes
        // "12.4 km". Replacing the comma keeps a dot under cultures that use a comma as the
        // decimal separator.
        float lDist = (float)CurrentItinerary.Paths[0].PathNode["distance"].AsFloat / 1000;
        BikeFI.Find("Distance").GetComponent<Text>().text = lDist.ToString("0.0 km").Replace(",", ".");

        string lType = "";
        // Maps the routing criterion to a label; an unknown criterion leaves the label empty.
        switch (CurrentItinerary.RefNode["criterion"].Value)
        {
            case "BIKE_RECOMMENDED":
                lType = "Itinéraire recommandé";
                break;
            case "BIKE_FASTER":
                lType = "Arrivée au plus tôt";
                break;
            case "BIKE_SAFER":
                lType = "Itinéraire le plus sécurisé";
                break;
        }

        BikeFI.Find("BikeType/Text").GetComponent<Text>().text = lType;

        // Crée la route sur la ligne de progression
        CreateBikeRoad();
        SetDetailsRoad();
    }
    /// <summary>
    /// Same summary as the bike panel, without the criterion label or the progress bar.
    /// </summary>
    protected void InitWalk()
    {
        BusFI.gameObject.SetActive(false);
        WalkFI.gameObject.SetActive(true);
        BikeFI.gameObject.SetActive(false);

        var lStartTimeStr = CurrentItinerary.StartTime.ToString("HH:mm");
        lStartTimeStr += " > ";
        lStartTimeStr += CurrentItinerary.ArrivalTime.ToString("HH:mm");

        WalkFI.Find("Time").GetComponent<Text>().text = lStartTimeStr;
        WalkFI.Find("Duration").GetComponent<Text>().text = Utils.SecondsToDisplayMinutes((int)CurrentItinerary.TotalTime.TotalSeconds);

        float lDist = (float)CurrentItinerary.Paths[0].PathNode["distance"].AsFloat / 1000;

        WalkFI.Find("Distance").GetComponent<Text>().text = lDist.ToString("0.0 km").Replace(",",".");
        SetDetailsRoad();
    }

    #region Set Info Part

    /// <summary>
    /// Instancie les infos de transport.
    /// </summary>
    /// <param name="pParent">Parent des infos à créer.</param>
    private void CreateItinerariesLineInfos(Transform pParent)
    {
        for (int i = 0; i < CurrentItinerary.Paths.Count; i++)
        {
            if (CurrentItinerary.Paths[i].Mode == Itinerary.Mode.BUS ||
                CurrentItinerary.Paths[i].Mode == Itinerary.Mode.TRAM ||
                CurrentItinerary.Paths[i].Mode == Itinerary.Mode.TRAIN ||
                CurrentItinerary.Paths[i].Mode == Itinerary.Mode.AERIALLIFT)
            {
                AddLineInfo(CurrentItinerary.Paths[i], pParent);
            }
        }
    }
    /// <summary>
    /// The badge takes the path colour and the line name from the path's "vehiclejourney" JSON. The
    /// text colour is changed only when "#" plus "textColor" parses as an HTML colour; otherwise
    /// the prefab's text colour stays.
    /// </summary>
    private void AddLineInfo(Path pPath, Transform pParent)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Itinerary_LineInfo"));
        go.transform.SetParent(pParent);
        go.transform.Find("LineColor").GetComponent<Image>().color = pPath.Color;
        go.transform.Find("LineColor").GetComponentInChildren<Text>().text = pPath.PathNode["vehiclejourney"]["linesname"].Value;

        Color color;
        if (ColorUtility.TryParseHtmlString("#" + (string)pPath.PathNode["vehiclejourney"]["textColor"], out color))
        {
            go.transform.Find("LineColor").GetComponentInChildren<Text>().color = color;
        }
    }
    #endregion

    /// <summary>
    /// Crée la licne de progression de la toute la route.
    /// </summary>
    private void CreateBikeRoad()
    {
        JSONNode lExtendedShape = CurrentItinerary.Paths[0].PathNode["extendedShape"];

        RectTransform lContainer = (RectTransform)BikeFI.Find("LineInfos");

        // The width is read once here, so the bars don't follow later changes to the container
        // size.
        float lContainerWidth = lContainer.rect.width;

        float lTotalDistance = CurrentItinerary.Paths[0].PathNode["distance"].AsFloat;

        JSONNode lSectionInfos = lExtendedShape["sectionInfos"];
        for (int i = 0; i < lSectionInfos.Count; i++)
        {
            Color c;
            ColorUtility.TryParseHtmlString("#" + (string)lSectionInfos[i]["color"], out c);

            GameObject go = new GameObject();
            go.transform.SetParent(lContainer);
            Image image = go.AddComponent<Image>();
            image.color = c;

            float lSectionDistance = lSectionInfos[i]["distance"].AsFloat;
            float width = (lSectionDistance / lTotalDistance) * lContainerWidth;
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        float recommendedRoadDistance = lExtendedShape["distances"]["recommendedRoads"].AsFloat;
        // The share of recommended roads becomes a percentage rounded to a whole number. Example:
        // 3750 m of 5000 m shows "75% de voies aménagées".
        float recommendedRoadProportion = ((recommendedRoadDistance / lTotalDistance) * 100f);
        BikeFI.Find("RecommendedRoadText").GetComponent<Text>().text = recommendedRoadProportion.ToString("0") + "% de voies aménagées";
    }

    /// <summary>
    /// Crée et rempli les zones de détails.
    /// </summary>
    private void SetDetailsTransport()
    {
        Transform details = transform.Find("Details");

        int count = CurrentItinerary.RefNode["paths"].Count;
        for (int i = 0; i < count; i++)
        {
            var item = Utils.CreateObjectWithComponent<ItineraryStep>("ItineraryStep");
            item.transform.SetParent(details);
            item.Init(CurrentItinerary.RefNode["paths"][i]);
        }

        var endPath = CurrentItinerary.RefNode["paths"][count - 1];
        var finalStep = Utils.CreateObjectWithComponent<ItineraryFinalStep>("ItineraryFinalStep");
        finalStep.transform.SetParent(details);
        finalStep.Init(endPath, false);
    }
    /// <summary>
    /// Only the first path's "indications" are listed. Each becomes a row with the instruction
    /// followed by its distance and "m". The prefab is loaded once and instantiated once per
    /// indication.
    /// </summary>
    private void SetDetailsRoad()
    {
        Transform details = transform.Find("Details");

        JSONNode lWalkInfo = CurrentItinerary.RefNode["paths"][0]["indications"];
        GameObject lGoMiniDetail = Resources.Load<GameObject>("ItineraryStep_WalkAndCycle");
        for (int i = 0; i < lWalkInfo.Count; i++)
        {
            GameObject lGoIt = Instantiate(lGoMiniDetail);
            lGoIt.transform.SetParent(details);

            var txt = string.Format("{0} {1}m", lWalkInfo[i]["instruction"].Value, lWalkInfo[i]["distance"]);
            lGoIt.GetComponentInChildren<Text>().text = txt;
        }
    }
}
