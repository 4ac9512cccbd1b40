/*
 * Runs the itinerary search form: two address fields, transport-mode toggles, a
 * departure-or-arrival choice, hour and minute dropdowns, and a date picked through a Calendar
 * popup. Awake runs Init, which finds the children by fixed hierarchy paths, presets the time to
 * about five minutes from now, and restores the last search's addresses from the static saves.
 * GoItinerary fills a JSON template with coordinates, a UTC time and the chosen modes, then posts
 * it to the journeys service. OnItineraryComputed passes the reply to MobilityModule and navigates
 * to the result page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItinerarySearch : MonoBehaviour
{
    private AutoCompleteAdress Departure;
    private AutoCompleteAdress Destination;
    private ToggleGroup ToggleGrp;
    private GameObject loading;
    private Button ItineraryButton;

    private Dropdown departurOrArrivalDropdown;

    private Dropdown hoursDropdown;
    private Dropdown minutesDropdown;
    private Text dateTxt;

    /// <summary>
    /// Both templates are filled by plain text replacement of the tokens _depart, destination,
    /// timming and modearray. They differ only in departureDateTime versus arrivalDateTime.
    /// </summary>
    private const string dataTemplateDeparture = "{\"from\": {\"id\": \"ADDRESS|_depart\"},\"to\": {\"id\": \"ADDRESS|destination\"},\"departureDateTime\": \"timming\",\"modes\": modearray}";
    private const string dataTemplateArrival = "{\"from\": {\"id\": \"ADDRESS|_depart\"},\"to\": {\"id\": \"ADDRESS|destination\"},\"arrivalDateTime\": \"timming\",\"modes\": modearray}";

    List<Dropdown.OptionData> daysOptionsBase;

    private GameObject startPoint;
    private GameObject endPoint;

    /// <summary>
    /// These are static, so the last chosen addresses outlive this object. GoItinerary sets them
    /// and Init reads them.
    /// </summary>
    static public SearchAdressInfo DepartureSave;
    static public SearchAdressInfo DestinationSave;

    private System.DateTime selectedDate;

    private Calendar currentCalendar;

    private void Awake()
    {
        Init();
    }

    public void SetHere()
    {
        Departure.SetHere();
    }

    public void Init()
    {
        Departure = transform.Find("SearchPart/Depart").GetComponentInChildren<AutoCompleteAdress>();
        Destination = transform.Find("SearchPart/Arrivee").GetComponentInChildren<AutoCompleteAdress>();
        Departure.Init();
        Destination.Init();
        ToggleGrp = GetComponentInChildren<ToggleGroup>();
        // Every child toggle is registered with the group, so ActiveToggles in GoItinerary can see
        // them.
        foreach (var item in ToggleGrp.GetComponentsInChildren<Toggle>())
        {
            ToggleGrp.RegisterToggle(item);
        }
        loading = transform.Find("SearchPart/Loading").gameObject;
        ItineraryButton = transform.Find("SearchPart/Itinerary").GetComponent<Button>();
        ItineraryButton.onClick.AddListener(GoItinerary);

        departurOrArrivalDropdown = transform.Find("SearchPart/Horaire/DepartOrArrival").GetComponent<Dropdown>();
        hoursDropdown = transform.Find("SearchPart/Horaire/Hours").GetComponent<Dropdown>();
        minutesDropdown = transform.Find("SearchPart/Horaire/Minutes").GetComponent<Dropdown>();
        dateTxt = transform.Find("SearchPart/Date/FakeButton/FullDate/Label").GetComponent<Text>();

        transform.Find("SearchPart/Date/FakeButton").GetComponent<Button>().onClick.AddListener(DateClicked);

        // Dates before this floor keep their time of day but move onto the floor's day.
        System.DateTime minTime = new System.DateTime(2021, 1, 4);
        selectedDate = System.DateTime.Now.AddMinutes(5);

        if (selectedDate < minTime)
        {
            selectedDate = new System.DateTime(minTime.Year, minTime.Month, minTime.Day, selectedDate.Hour, selectedDate.Minute, selectedDate.Second);
        }

        int hours = selectedDate.Hour;
        // The minute is rounded to the nearest five. For example, 12:33 gives 35, which is
        // dropdown index 7, and 12:58 rounds to 60, which becomes 0 with the hour moved on to 13.
        int minutes = Mathf.RoundToInt(selectedDate.Minute / 5f) * 5;
        if (minutes == 60)
        {
            minutes = 0;
            hours++;
        }

        hoursDropdown.value = hours;
        minutesDropdown.value = minutes / 5;
        dateTxt.text = selectedDate.ToString("dd MMMM yyyy");

        // Departure starts at the current location. Saved selections below then override it.
        SetHere();
        // Recupere les valeurs precedentes
        if (DepartureSave != null)
            Departure.SetSelection(DepartureSave);
        if (DestinationSave != null)
            Destination.SetSelection(DestinationSave);
    }

    void DateClicked()
    {
        // Only one calendar can be open at a time, so clicks while it is open do nothing.
        if (currentCalendar == null)
        {
            currentCalendar = Calendar.Create(selectedDate);
            // Validation destroys the popup here. Cancellation only clears the reference and
            // leaves the calendar object alone.
            currentCalendar.Validated = CalendarValidated;
            currentCalendar.Canceled = CalendarCanceled;
            currentCalendar.transform.SetParent(transform);
            (currentCalendar.transform as RectTransform).anchoredPosition3D = new Vector3(71f, -398f, 0f);
        }
    }

    void CalendarValidated(System.DateTime pDate)
    {
        selectedDate = pDate;
        dateTxt.text = selectedDate.ToString("dd MMMM yyyy");
        Destroy(currentCalendar.gameObject);
        currentCalendar = null;
    }

    void CalendarCanceled()
    {
        currentCalendar = null;
    }

    void GoItinerary()
    {
        Debug.Log("Compute itinerary");
        if (Departure.CurrentInfo == null || Destination.CurrentInfo == null)
        {
            Debug.LogError("fail");
            return;
        }
        DepartureSave = Departure.CurrentInfo;
        DestinationSave = Destination.CurrentInfo;
        // The button stays disabled and the loading indicator shown until OnItineraryComputed.
        // Only the error path restores them.
        ItineraryButton.interactable = false;
        loading.SetActive(true);

        // Each point is written as "lat,lon" with three decimals. The Replace turns a culture's
        // decimal comma into a dot, so 47.2184 becomes "47.218" even where it would print
        // "47,218".
        string sDeparture = Departure.CurrentInfo.GpsCoord.x.ToString("0.000").Replace(",", ".") + "," + Departure.CurrentInfo.GpsCoord.y.ToString("0.000").Replace(",", ".");
        string sDestination = Destination.CurrentInfo.GpsCoord.x.ToString("0.000").Replace(",", ".") + "," + Destination.CurrentInfo.GpsCoord.y.ToString("0.000").Replace(",", ".");

        string cLocalJourneys = MobilityModule.preprodUrl + "/journeys?key=" + MobilityModule.preprodKey;
        if (ConfigurationManager.GetModuleActivation("IS_Journeys_prod"))
        {
            cLocalJourneys = MobilityModule.prodUrl + "/journeys?key=" + MobilityModule.prodKey;
        }

        string dataFinal = dataTemplateDeparture;
        if (departurOrArrivalDropdown.value == 1)
            dataFinal = dataTemplateArrival;

        System.DateTime actualTime = System.DateTime.Now;
        if (hoursDropdown.value < actualTime.Hour)
        {
            actualTime.AddDays(1);
        }
        // The day comes from the calendar, the hour from its dropdown index, and the minute from
        // the index times five. The result is sent in UTC with a Z suffix.
        System.DateTime dateToSend = new System.DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, hoursDropdown.value, minutesDropdown.value * 5, 0);
        Debug.Log("date : " + dateToSend.ToString("yyyy-MM-dd  HH:mm:ss"));
        string time = dateToSend.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");

        dataFinal = dataFinal.Replace("_depart", sDeparture).Replace("destination", sDestination).Replace("timming", time);

        // The mode list is built from the names of the active toggles. For example, active BUS and
        // TRAM give ["BUS","TRAM"]. With none active there is no trailing comma, so the else
        // branch sends all five modes.
        string chain = "[";
        foreach (Toggle t in ToggleGrp.ActiveToggles())
        {
            chain += "\"" + t.name + "\"";
            chain += ",";
        }

        if (chain.EndsWith(","))
        {
            chain = chain.Remove(chain.Length - 1) + "]";
            dataFinal = dataFinal.Replace("modearray", chain);
        }
        else
            dataFinal = dataFinal.Replace("modearray", "[\"WALK\",\"BIKE\",\"TRAM\",\"BUS\",\"CAR\"]");

        StartCoroutine(WebRequestUtils.SendRequest(cLocalJourneys, "POST", dataFinal, OnItineraryComputed));
    }

    void OnItineraryComputed(bool pRequestError, string pResult)
    {
        if (pRequestError)
        {
            ItineraryButton.interactable = true;
            loading.SetActive(false);
            return;
        }
        MobilityModule module;
        // On success the button and loading indicator are left as they are, because the menu
        // navigates away.
        if (BaseApplication.GetModule(out module))
        {
            module.TextToItineraries(pResult);
            BaseApplication.GetInstance().MenuMgr.NavigateTo("/mobility/result_itinerary");
        }
    }
}
