// Mobilité (Jalrobex) : panneau de droite et ses états, réseau et fiche direction, horaires, recherche d'itinéraire par adresse
// et par épingle, résultats, arrêts sur la carte, style ; le serveur Instant System local répond (stubs/Servers).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MobilityTest
{
    /// <summary>
    /// Path prefix, relative to Panel, of the panels that open inside the panel's MenuZone.
    /// </summary>
    const string cZone = "Background/MenuZone/";
    /// <summary>
    /// An opened dropdown list sits straight under the canvas, outside the panel, so it is looked
    /// up from the scene root.
    /// </summary>
    const string cList = "JalrobexCanvas(Clone)/Dropdown List";

    /// <summary>
    /// Evaluated on every access, so it always reads the scene as it stands after the last boot.
    /// </summary>
    static Transform Panel => GameObject.Find("JalrobexCanvas(Clone)/Jalrobex_Mobility(Clone)").transform;

    static Transform Find(string pPath) => Panel.Find(pPath);

    static string Text(Transform pRoot, string pPath) => pRoot.Find(pPath).GetComponent<Text>().text;

    static void Tap(Transform pTarget, int pFrames = 40)
    {
        // A click that hits nothing fails with the target's name; the frames then let animations
        // and requests progress.
        Assert.True(Engine.Click(pTarget.gameObject), pTarget.name);
        Engine.Run(pFrames);
    }

    static void Tap(string pPath, int pFrames = 40) => Tap(Find(pPath), pFrames);

    static Vector2 Center(Transform pTarget)
    {
        var lCorners = new Vector3[4];
        ((RectTransform)pTarget).GetWorldCorners(lCorners);
        // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the centre, used as
        // a screen point by the pin drag.
        return (lCorners[0] + lCorners[2]) * 0.5f;
    }

    static MobilityModule Module()
    {
        Assert.True(BaseApplication.GetModule(out MobilityModule lModule));
        return lModule;
    }

    // Les requêtes que le serveur Instant System local écrit pendant pAction
    static string[] Requests(Action pAction)
    {
        TextWriter lOut = Console.Out;
        var lLog = new StringWriter();
        // TextWriter.Synchronized makes the capture safe to write from several threads;
        // Console.Out is restored in finally even if the action throws.
        Console.SetOut(TextWriter.Synchronized(lLog));
        try { pAction(); }
        finally { Console.SetOut(lOut); }
        // Only lines carrying the server's prefix count, so other console output during the action
        // does not upset Single or Empty checks.
        return lLog.ToString().Split('\n').Where(l => l.StartsWith("InstantSystemServer: ")).ToArray();
    }

    // Itinéraire › Par adresse : le formulaire
    static Transform Form()
    {
        Tap("Background/MainButtons/ItineraryButton");
        Tap(cZone + "Jalrobex_SelectItinerary(Clone)/ByAddress");
        // SearchPart holds Depart, Arrivee, the mode toggles, Horaire, Date, Loading and the
        // Itinerary button used by the tests.
        return Find(cZone + "Jalrobex_FindItinerary(Clone)/SearchPart");
    }

    // "gar" tapé au clavier dans Arrivée : les propositions
    static Transform TypeGar(Transform pForm)
    {
        // Two frames are enough to focus the field and bring up the on-screen keyboard.
        Tap(pForm.Find("Arrivee"), 2);
        Assert.True(FakeKeyboard.Instance.gameObject.activeSelf);
        Kiosk.AssertDrawnOn(FakeKeyboard.Instance.GetComponentsInChildren<Text>());
        // One click per key; the suggestions are not there at once, hence the wait of up to 100
        // frames for a first row.
        foreach (string lKey in new[] { "G", "A", "R" })
            Assert.True(Engine.Click(FakeKeyboard.Instance.transform.Find(lKey).gameObject));
        Transform lResults = pForm.Find("Arrivee/Results");
        Assert.True(Engine.RunUntil(() => lResults.childCount > 0, 100));
        return lResults;
    }

    static Transform SearchGare() => TypeGar(Form());

    // ... puis la recherche lancée : la page des résultats
    static Transform Results(int pRows = 3)
    {
        Tap(cZone + "Jalrobex_FindItinerary(Clone)/SearchPart/Itinerary", 2);
        // The results page exists only once the answer is in, hence ?.; pRows defaults to 3, one
        // row per mode tab (bus, bike, walk).
        Assert.True(Engine.RunUntil(() => Find(cZone + "Jalrobex_ResultsItinerary(Clone)/Scroll/Viewport/Content")?.childCount == pRows, 200));
        // 30 more frames after the rows appear before callers read them.
        Engine.Run(30);
        return Find(cZone + "Jalrobex_ResultsItinerary(Clone)");
    }

    /// <summary>
    /// First suggestion whose text matches exactly, tapped with a short 2-frame run.
    /// </summary>
    static void Pick(Transform pSuggestions, string pName) => Tap(pSuggestions.Cast<Transform>().First(l => l.GetComponentInChildren<Text>().text == pName), 2);

    // Caméra au-dessus du point, sous son altitude maximale, puis un doigt posé et levé dessus (TouchManager en fait un tap)
    static void TapOnMap(Vector3 pWorldPoint)
    {
        Transform lCam = BaseApplication.GetInstance().CameraMgr.transform;
        // 8 units up and 8 back along -z, so the camera looks down on the point at 45 degrees.
        lCam.position = pWorldPoint + new Vector3(0, 8, -8);
        lCam.LookAt(pWorldPoint);
        Engine.Step(); // la caméra se recale dans ses limites
        Vector2 lScreen = BaseApplication.GetInstance().CameraMgr.WorldToScreenPoint(pWorldPoint);
        // Began then Ended at the same position on consecutive frames, with no movement in
        // between.
        foreach (TouchPhase lPhase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            Engine.SetTouches(new Touch { fingerId = 0, position = lScreen, phase = lPhase });
            Engine.Step();
        }
    }

    // Une liste déroulante : un tap l'ouvre par-dessus tout, un tap sur l'option la choisit et la referme
    static void Choose(Transform pDropdown, string pOption)
    {
        Tap(pDropdown, 2);
        // The option is matched by the Text on the Toggle object itself; after the choice the list
        // is gone and the dropdown label shows the option.
        Tap(GameObject.Find(cList).GetComponentsInChildren<Toggle>().Single(t => t.GetComponent<Text>().text == pOption).transform, 2);
        Assert.Null(GameObject.Find(cList));
        Assert.Equal(pOption, Text(pDropdown, "Label"));
    }

    // Au calendrier (lundi en tête) : mois suivant, un tap sur le nombre de la 21e case, là où il est peint, Valider ; le jour choisi
    static DateTime PickDay(Transform pCalendar)
    {
        Tap(pCalendar.Find("MonthAndYearSelector/Next"), 2);
        Assert.True(Engine.Click(Kiosk.Box(pCalendar.Find("DaysGrid").GetChild(20).GetComponentInChildren<Text>()).center));
        Engine.Run(2);
        Tap(pCalendar.Find("Validate"), 60);
        DateTime lFirst = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1);
        // In a Monday-first grid, ((int)DayOfWeek + 6) % 7 turns Sunday=0 into Monday=0 and counts
        // the cells before the 1st; cell 20 is then day 21 minus that count. If next month starts
        // on a Wednesday, (3 + 6) % 7 = 2 and the 21st cell is the 19th.
        return lFirst.AddDays(20 - ((int)lFirst.DayOfWeek + 6) % 7);
    }

    /// <summary>
    /// A result row activates only the FirstInfo part of its own mode, so the row is found by which
    /// child is active.
    /// </summary>
    static Transform Row(Transform pResults, string pInfo) =>
        pResults.Find("Scroll/Viewport/Content").Cast<Transform>().Single(r => r.Find(pInfo).gameObject.activeSelf);

    [Fact]
    public void PanelStatesFadeInTheMenuZoneAndBackReturnsHome()
    {
        Kiosk.Boot("Jalrobex");
        var lCorners = new Vector3[4];
        ((RectTransform)Find("Background")).GetWorldCorners(lCorners);
        // The panel covers the right 500 px of the 1920 px screen, so x = 1000 lies on the map.
        Assert.Equal((1420f, 1920f), (lCorners[0].x, lCorners[2].x));
        Assert.False(Utils.PositionIsOverUIObject(new Vector2(1000, 540)));
        Assert.False(Find("Background/BackAndHomeButton").gameObject.activeSelf);

        Tap("Background/MainButtons/ItineraryButton");
        Transform lSelect = Find(cZone + "Jalrobex_SelectItinerary(Clone)");
        // The choice panel is fully faded in after the tap's 40 frames.
        Assert.Equal(1, lSelect.GetComponent<CanvasGroup>().alpha);
        // Away from home NetworkButton sits on its NetworkButton_Pos marker; back home it returns
        // to NetworkButton_HomePos.
        Assert.Equal(((RectTransform)Find("Background/MainButtons/NetworkButton_Pos")).anchoredPosition, ((RectTransform)Find("Background/MainButtons/NetworkButton")).anchoredPosition);
        Tap(lSelect.Find("ByAddress"));
        // Choosing By address replaces the choice panel rather than stacking on it.
        Assert.Null(Find(cZone + "Jalrobex_SelectItinerary(Clone)"));
        // The departure field starts on the kiosk itself.
        Assert.Equal("Kiosque", Find(cZone + "Jalrobex_FindItinerary(Clone)/SearchPart/Depart").GetComponent<InputField>().text);
        // 60 frames for the panels to fade out before the zone is checked empty.
        Tap("Background/BackAndHomeButton/BackButton", 60);
        Assert.Equal(0, Find("Background/MenuZone").childCount);
        Assert.Equal(((RectTransform)Find("Background/MainButtons/NetworkButton_HomePos")).anchoredPosition, ((RectTransform)Find("Background/MainButtons/NetworkButton")).anchoredPosition);

        Tap("Background/MainButtons/NetworkButton");
        Assert.NotNull(Find(cZone + "Jalrobex_NetworkMenu(Clone)"));
        Tap("Background/BackAndHomeButton/HomeButton", 60);
        Assert.Equal(0, Find("Background/MenuZone").childCount);

        Tap("ShowHideButton");
        // Hiding slides the panel 500 px to the right, its whole width, off the screen.
        Assert.Equal(new Vector2(500, 0), ((RectTransform)Panel).anchoredPosition);
        Tap("ShowHideButton");
        Assert.Equal(Vector2.zero, ((RectTransform)Panel).anchoredPosition);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StyleGivesTheLogosAndColours()
    {
        Kiosk.Boot("Jalrobex");
        Style lStyle = Style.GetStyle("Jalrobex_Mobility");
        Assert.Equal("jalrobex_logo", Find("Background/Logo").GetComponent<Image>().sprite.name);
        Assert.Equal("mobility_partners", Find("Background/HomeDeco/Partners").GetComponent<Image>().sprite.name);
        Assert.Equal(lStyle.GetColor(Jalrobex_MobilityStyle.mainColor), Find("Background/MainButtons/ItineraryButton").GetComponent<Image>().color);
        Assert.Equal(new Color(0, 90 / 255f, 70 / 255f), Find("Background/MainButtons/NetworkButton").GetComponent<Image>().color);
    }

    [Fact]
    public void NetworkListsLinesAndOpensADirectionFramedOnTheMap()
    {
        Kiosk.Boot("Jalrobex");
        Tap("Background/MainButtons/NetworkButton");
        Transform lList = Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport/SimpleListMenu(Clone)");
        Transform lNetwork = lList.Find("NetworkMenuItem(Clone)");
        Assert.Equal("Réseau test", Text(lNetwork, "ItemName"));
        // One colour swatch per line of the network, in order.
        Assert.Equal(new[] { new Color(227 / 255f, 5 / 255f, 27 / 255f), new Color(0, 166 / 255f, 81 / 255f) }, lNetwork.Find("LinesColor").Cast<Transform>().Select(s => s.GetComponent<Image>().color));
        Tap(lNetwork);

        lList = Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport/SimpleListMenu(Clone)");
        Transform lLine = lList.GetChild(0);
        Assert.Equal("1", Text(lLine, "LineBackground/Text"));
        Assert.Equal(new Color(227 / 255f, 5 / 255f, 27 / 255f), lLine.Find("LineBackground").GetComponent<Image>().color);
        Assert.Equal(70, ((RectTransform)lLine).rect.height);
        Kiosk.AssertDrawnOn(lLine.Find("LineBackground/Text"));
        Tap(lLine.Find("FakeButton"));
        // Unfolded: the 70 px header plus two directions of 55 px and 5 px more, 185 px.
        Assert.Equal(70 + 2 * 55 + 5, ((RectTransform)lLine).rect.height);
        // 90 frames for the fiche to open and the camera to frame the trace.
        Tap(lLine.Find("Directions").Cast<Transform>().First(d => d.GetComponentInChildren<Text>().text == "Direction Lac"), 90);

        Transform lFiche = Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport/FicheDirection(Clone)");
        Assert.Equal(new[] { "1", "Ligne 1", "Direction Lac" }, new[] { "FirstLine/LineBackground/Text", "FirstLine/LineName", "FirstLine/Direction" }.Select(p => Text(lFiche, p)));
        Kiosk.AssertDrawnOn(lFiche.Find("FirstLine/LineBackground/Text"));
        Assert.Equal(new[] { "Gare", "Mairie", "Chapelle", "Lac" }, lFiche.Find("Scroll View/Viewport/Content").Cast<Transform>().Select(s => s.GetComponentInChildren<Text>().text));
        // One active stop point per stop of the direction, four here.
        Assert.Equal(4, GameObject.Find("StopPointModule").transform.Cast<Transform>().Count(s => s.name == "StopPoint(Clone)" && s.gameObject.activeSelf));
        // Popups are found in hierarchy order, the reverse of the stop order, hence Reverse.
        Assert.Equal(new[] { "Gare", "Mairie", "Chapelle", "Lac" }, GameObject.Find("JalrobexCanvas(Clone)").GetComponentsInChildren<StopPointPopup>().Select(p => p.GetComponentInChildren<Text>().text).Reverse());
        DataNode lDirection = DataManager.GetInstance().GetNode("L1_lac");
        // Direction objects are named by URL, and only the opened direction's trace is active.
        Assert.Equal(new[] { lDirection.Url }, GameObject.Find("DirectionModule").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Equal(new Color(227 / 255f, 5 / 255f, 27 / 255f), lDirection.MapObject.gameObject.GetComponent<MeshRenderer>().material.color);
        // The camera ends within one unit of the position the trace gives for viewing it whole.
        Assert.True((BaseApplication.GetInstance().CameraMgr.GetPos() - lDirection.MapObject.GetCamPositionToViewObject()).magnitude < 1);

        Tap("Background/BackAndHomeButton/BackButton", 60);
        Assert.NotNull(Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport/SimpleListMenu(Clone)/LineMenuItem(Clone)"));
        // Leaving the fiche leaves no active stop point behind.
        Assert.Null(GameObject.Find("StopPointModule/StopPoint(Clone)"));

        // Un tap sur le tracé d'une autre direction l'ouvre
        DirectionLine lCol = (DirectionLine)DataManager.GetInstance().GetNode("L2_col").MapObject;
        // Midpoint of the trace's first segment, so the tap lands on the line itself.
        TapOnMap((lCol.Points[0] + lCol.Points[1]) / 2);
        Engine.Run(60);
        Assert.Equal("Direction Col", Text(Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport/FicheDirection(Clone)"), "FirstLine/Direction"));
        Assert.Empty(Engine.Errors);
    }

    // Les horaires de la direction choisie seulement (le serveur donne aussi ceux de l'autre direction de la ligne)
    [Fact]
    public void StopRowShowsItsTimesheetForThisDirectionOnly()
    {
        Kiosk.Boot("Jalrobex");
        BaseApplication.GetInstance().MenuMgr.NavigateTo(DataManager.GetInstance().GetNode("L1_gare").Url);
        Engine.Run(90);
        Transform lFiche = Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport/FicheDirection(Clone)");
        // Child 2 is Mairie (Gare, Mairie, ...); exactly one timesheet request must follow the
        // tap.
        string[] lRequests = Requests(() => Tap(lFiche.Find("Scroll View/Viewport/Content").GetChild(2), 60));
        Assert.Single(lRequests);
        // The request names the line and stop area only, so keeping this direction's times happens
        // on the answer.
        Assert.StartsWith("InstantSystemServer: GET /v3/networks/5/lines/L1/stopAreas/SA_mairie/timesheets?key=kiosk-preprod&date=", lRequests[0]);
        Transform lTimes = lFiche.Find("Timesheet");
        Assert.Equal("Mairie", Text(lTimes, "StopAreaSelected/Text"));
        Assert.Equal(1, lTimes.GetComponent<CanvasGroup>().alpha);
        string[] lRows = lTimes.Find("Viewport/Content").Cast<Transform>().Select(r => r.GetComponentInChildren<Text>().text).ToArray();
        // 16 hourly rows with row 2 at 8h, so the grid runs from 6h to 21h, each row showing
        // minute 05 and possibly 35.
        Assert.Equal(16, lRows.Length);
        Assert.Equal("<b>8h</b>\t\t05\t35", lRows[2]);
        Assert.All(lRows, r => Assert.Matches(@"^<b>\d+h</b>\t\t05(\t35)?$", r));
        Kiosk.AssertDrawnOn(lTimes.Find("Date/Text"));
        // La grille s'ouvre sur 6h ; un doigt glissé vers le haut amène 21h dans le cadre
        Transform lContent = lTimes.Find("Viewport/Content");
        // Kiosk.Seen gives the visible part: the 6h row is fully in the frame (40 px) and the 21h
        // row is out of it.
        Assert.Equal((40f, 0f), (Kiosk.Seen(lContent.GetChild(0)).height, Kiosk.Seen(lContent.GetChild(15)).height));
        // global:: is needed because this class's own Tap methods hide the Tap helper class.
        global::Tap.DragUp(lTimes.Find("Viewport"), 30, 330);
        Assert.Equal((0f, 40f), (Kiosk.Seen(lContent.GetChild(0)).height, Kiosk.Seen(lContent.GetChild(15)).height));

        // Un autre jour pris au calendrier : ses horaires sont demandés
        Tap(lTimes.Find("Date"), 5);
        // Assigned inside the lambda so the picked day is still available after Requests returns.
        DateTime lDay = default;
        lRequests = Requests(() => lDay = PickDay(lFiche.Find("Calendar(Clone)")));
        // The date goes out as local midnight with a +01:00 offset, percent-encoded.
        Assert.EndsWith("&date=" + lDay.ToString("yyyy-MM-dd") + "T00%3A00%3A00%2B01%3A00", lRequests.Single());
        // The label uses the long month name of the current culture.
        Assert.Equal(lDay.ToString("dd MMMM yyyy"), Text(lTimes, "Date/Text"));
        // Tapping the fiche's first line hides the timesheet again.
        Tap(lFiche.Find("FirstLine"));
        Assert.False(lTimes.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AddressCompletionLeadsToResultsWithRouteAndFlags()
    {
        Kiosk.Boot("Jalrobex");
        Transform lResults = SearchGare();
        // Each suggestion pairs its text with an icon: the stop area first, then the address.
        Assert.Equal(new[] { "Gare|STOPAREA", "Place de la Gare|ADDRESS" }, lResults.Cast<Transform>().Select(l => l.GetComponentInChildren<Text>().text + "|" + l.Find("Icon").GetComponent<Image>().sprite.name));
        Pick(lResults, "Gare");
        Assert.Equal("Gare", Find(cZone + "Jalrobex_FindItinerary(Clone)/SearchPart/Arrivee").GetComponent<InputField>().text);
        // Picking a suggestion also closes the keyboard.
        Assert.False(FakeKeyboard.Instance.gameObject.activeSelf);

        string[] lRequests = Requests(() => Results());
        // Both ends go out as ADDRESS ids with three-decimal coordinates, the departure being the
        // kiosk.
        Assert.Contains("/journeys?key=kiosk-prod {\"from\": {\"id\": \"ADDRESS|-5.957,-1.366\"},\"to\": {\"id\": \"ADDRESS|-5.956,-1.370\"},\"departureDateTime\": ", lRequests.Single());
        Transform lPage = Find(cZone + "Jalrobex_ResultsItinerary(Clone)");
        Assert.Matches(@"^\d+min$", Text(lPage, "ModesLine/BUS/Time"));
        Transform lBus = Row(lPage, "FirstInfoBUS");
        Assert.Equal("1", Text(lBus, "FirstInfoBUS/LineInfos/Itinerary_LineInfo(Clone)/LineColor/Text"));
        // Le bus part de la Mairie à 05 ou 35 (départs du Lac à 00 et 30, 5 minutes plus tôt)
        Transform lRide = lBus.Find("Details").Cast<Transform>().First(s => s.name == "ItineraryStep(Clone)" && s.Find("InfosTransport/Bus").gameObject.activeSelf);
        Assert.Equal("Arrêt Mairie", Text(lRide, "StartPoint"));
        // Hour reads like "08:05", so Substring(3) keeps the minutes.
        Assert.Contains(Text(lRide, "Hour").Substring(3), new[] { "05", "35" });
        MobilityModule.Itinerary lItinerary = Module().LastResearch.Single(i => i.Modes[0] == MobilityModule.Itinerary.Mode.BUS);
        // For the bus itinerary every path track and both end markers are shown, while the other
        // itineraries keep their start marker hidden.
        Assert.True(lItinerary.Paths.All(p => p.TrackGO.activeSelf) && lItinerary.startObj.activeSelf && lItinerary.endObj.activeSelf);
        Assert.Equal(new Color(227 / 255f, 5 / 255f, 27 / 255f), lItinerary.Paths[1].TrackGO.GetComponent<MeshRenderer>().material.color);
        Assert.True(Module().LastResearch.Where(i => i != lItinerary).All(i => !i.startObj.activeSelf));
        // Un tap sur la ligne cadre son trajet
        CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
        // Framed means every world point is in front of the camera (z > 0) and inside the 1920 x
        // 1080 screen.
        bool Framed() => lItinerary.WorldPoints.Select(p => lCam.WorldToScreenPoint(p)).All(p => p.z > 0 && new Rect(0, 0, 1920, 1080).Contains(p));
        Engine.Run(60);
        // Yaw 180 turns the camera away so the route is out of view before the tap reframes it.
        lCam.transform.rotation = Quaternion.Euler(30, 180, 0);
        Engine.Step();
        Assert.False(Framed());
        Tap(lBus, 90);
        Assert.True(Framed());
        Assert.True(File.Exists("result.json"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PinDroppedOnTheMapGivesResultsAndOnThePanelSnapsBack()
    {
        Kiosk.Boot("Jalrobex");
        Tap("Background/MainButtons/ItineraryButton");
        Tap(cZone + "Jalrobex_SelectItinerary(Clone)/ByMap");
        RectTransform lPin = (RectTransform)Find(cZone + "Jalrobex_SelectByMap(Clone)/Pin");
        // The pin's start position, which a drop on the panel must restore.
        Vector2 lStart = lPin.anchoredPosition;
        // Mouse held on the pin's centre, moved in ten equal steps to pTo, then released; 60
        // frames let the drop be handled.
        void Drop(Vector2 pTo)
        {
            Vector2 lFrom = Center(lPin);
            Engine.SetMouse(lFrom, true);
            Engine.Step();
            for (int i = 1; i <= 10; i++)
            {
                Engine.SetMouse(Vector2.Lerp(lFrom, pTo, i / 10f), true);
                Engine.Step();
            }
            Engine.SetMouse(pTo, false);
            Engine.Run(60);
        }

        // (1600, 300) lies on the panel (x ≥ 1420): no request is sent and the pin snaps back.
        Assert.Empty(Requests(() => Drop(new Vector2(1600, 300))));
        Assert.Equal(lStart, lPin.anchoredPosition);
        // (700, 500) lies on the map: one POST from the kiosk to the dropped point, departure in
        // UTC, all four modes.
        string[] lRequests = Requests(() => Drop(new Vector2(700, 500)));
        Assert.Matches(@"POST /v3/networks/5/journeys\?key=kiosk-prod \{""from"": \{""id"": ""ADDRESS\|-5\.957,-1\.366""\},""to"": \{""id"": ""ADDRESS\|-?\d+\.\d{3},-?\d+\.\d{3}""\},""departureDateTime"": "".+Z"",""modes"": \[""WALK"",""BIKE"",""TRAM"",""BUS""\]\}$", lRequests.Single());
        Engine.Run(60);
        Transform lContent = Find(cZone + "Jalrobex_ResultsItinerary(Clone)/Scroll/Viewport/Content");
        Assert.True(lContent.childCount >= 2);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TabsShowTheirRowsAndRowsUnfoldTheirSteps()
    {
        Kiosk.Boot("Jalrobex");
        Pick(SearchGare(), "Gare");
        Transform lPage = Results();
        // Three active tabs, in this order.
        Assert.Equal(new[] { "BUS", "BIKE", "WALK" }, lPage.Find("ModesLine").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Transform lBus = Row(lPage, "FirstInfoBUS"), lBike = Row(lPage, "FirstInfoBIKE"), lWalk = Row(lPage, "FirstInfoWALK");
        // Header colour of the selected row; unselected headers turn white.
        Color lSelected = new Color(0.95f, 0.95f, 0.95f);
        Assert.True(lBus.gameObject.activeSelf && !lBike.gameObject.activeSelf);
        Assert.Equal(lSelected, lBus.Find("FirstInfoBUS").GetComponent<Image>().color);
        Kiosk.AssertDrawnOn(lBus.Find("FirstInfoBUS/LineInfos/Itinerary_LineInfo(Clone)/LineColor/Text"));

        Tap(lPage.Find("ModesLine/BIKE"), 10);
        Assert.True(lBike.gameObject.activeSelf && !lBus.gameObject.activeSelf && !lWalk.gameObject.activeSelf);
        Assert.Equal(lSelected, lBike.Find("FirstInfoBIKE").GetComponent<Image>().color);
        Assert.Equal(Color.white, lBus.Find("FirstInfoBUS").GetComponent<Image>().color);
        Assert.Equal("Itinéraire recommandé", Text(lBike, "FirstInfoBIKE/BikeType/Text"));
        Assert.Equal("0% de voies aménagées", Text(lBike, "FirstInfoBIKE/RecommendedRoadText"));
        Assert.Equal(Text(lPage, "ModesLine/BIKE/Time"), Text(lBike, "FirstInfoBIKE/Duration"));
        // The bike step names the destination.
        Assert.StartsWith("Rouler jusqu'à Gare ", Text(lBike, "Details/ItineraryStep_WalkAndCycle(Clone)/Text"));

        Tap(lPage.Find("ModesLine/WALK"), 10);
        Assert.True(lWalk.gameObject.activeSelf && !lBike.gameObject.activeSelf); // le trajet en bus, qui marche aussi, reste en tête
        // Distance in km with one decimal.
        Assert.Matches(@"^\d\.\d km$", Text(lWalk, "FirstInfoWALK/Distance"));

        Tap(lPage.Find("ModesLine/BUS"), 10);
        float lHeight = ((RectTransform)lBus).rect.height;
        Tap(lBus.Find("FakeButton"), 20);
        // Unfolding adds exactly the Details height to the row.
        Assert.Equal(lHeight + ((RectTransform)lBus.Find("Details")).rect.height, ((RectTransform)lBus).rect.height);
        Transform[] lSteps = lBus.Find("Details").Cast<Transform>().Where(s => s.name.StartsWith("Itinerary")).ToArray();
        // Three steps then the final one: walk, bus ride, the step from Arrêt Gare, arrival.
        Assert.Equal(new[] { "ItineraryStep(Clone)", "ItineraryStep(Clone)", "ItineraryStep(Clone)", "ItineraryFinalStep(Clone)" }, lSteps.Select(s => s.name));
        Assert.Matches(@"^Marche \d+m$", Text(lSteps[0], "InfosTransport/Walk/Text"));
        Assert.Equal(new[] { "Arrêt Mairie", "1", "Lac - Gare", "Gare" }, new[] { "StartPoint", "InfosTransport/Bus/Number/Text", "InfosTransport/Bus/Name", "InfosTransport/Bus/Direction" }.Select(p => Text(lSteps[1], p)));
        Kiosk.AssertDrawnOn(lSteps[0].Find("InfosTransport/Walk/Text"), lSteps[1].Find("InfosTransport/Bus/Number/Text"));
        Assert.Equal("Arrêt Gare", Text(lSteps[2], "StartPoint"));
        // The header Time reads like "08:00 > 08:20": Substring(8) drops "08:00 > " and keeps the
        // arrival time the final step shows.
        Assert.Equal(new[] { Text(lBus, "FirstInfoBUS/Time").Substring(8), "Gare" }, new[] { Text(lSteps[3], "Hour"), Text(lSteps[3], "StartPoint") });

        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StopsGrowWithTheCameraAltitude()
    {
        Kiosk.Boot("Jalrobex");
        CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
        Transform lStop = GameObject.Find("StopPointModule").transform.GetChild(0), lArea = GameObject.Find("StopAreaModule").transform.GetChild(0);
        foreach (float lAltitude in new[] { lCam.minAltitudeAboveTerrain, lCam.maxAltitude })
        {
            // The camera is placed at each bound, and a step may clamp it, so k is computed from
            // where it really is.
            lCam.transform.position = new Vector3(0, lAltitude, 30);
            Engine.Step();
            // k = 0 at the minimum altitude above terrain and 1 at the maximum; k = 0.5 gives
            // stops at 1.55 and areas at 1.125.
            float k = (lCam.GetCamera().transform.position.y - lCam.minAltitudeAboveTerrain) / (lCam.maxAltitude - lCam.minAltitudeAboveTerrain);
            Assert.Equal(Vector3.Lerp(Vector3.one * 0.1f, Vector3.one * 3, k), lStop.localScale);
            Assert.Equal(Vector3.Lerp(Vector3.one * 0.25f, Vector3.one * 2, k), lArea.localScale);
        }
        // After the loop the camera sits at the maximum altitude, so stops must be larger than 2.
        Assert.True(lStop.localScale.x > 2);
    }

    [Fact]
    public void SearchSendsTheToggledModeAndArrivalTimeAndNothingWithoutArrival()
    {
        Kiosk.Boot("Jalrobex");
        Transform lForm = Form();
        Kiosk.AssertDrawnOn(new[] { "Modes/BUS/Label", "Modes/BIKE/Label", "Modes/WALK/Label", "Itinerary/Text", "Date/FakeButton/FullDate/Label" }.Select(lForm.Find).ToArray());
        // Without an arrival nothing is sent and a single "fail" error is logged.
        Assert.Empty(Requests(() => Tap(lForm.Find("Itinerary"), 5)));
        Assert.Equal(new[] { "fail" }, Engine.Errors);

        Pick(TypeGar(lForm), "Gare");
        // After this tap only BIKE goes into the request's modes.
        Tap(lForm.Find("Modes/BIKE"), 2);
        Choose(lForm.Find("Horaire/DepartOrArrival"), "Arrivée à");
        Choose(lForm.Find("Horaire/Hours"), "9h");
        Choose(lForm.Find("Horaire/Minutes"), "00");
        Tap(lForm.Find("Horaire/Minutes"), 2);
        Assert.True(Engine.Click(new Vector2(700, 500))); // à côté : la liste se referme sans rien choisir
        Assert.Null(GameObject.Find(cList));
        Tap(lForm.Find("Date/FakeButton"), 2);
        // The calendar opens in the form's parent, not in SearchPart, and is removed once
        // validated.
        DateTime lDay = PickDay(lForm.parent.GetComponentInChildren<Calendar>().transform);
        Assert.Equal(lDay.ToString("dd MMMM yyyy"), Text(lForm, "Date/FakeButton/FullDate/Label"));
        Assert.Null(lForm.parent.GetComponentInChildren<Calendar>());
        // Arrival sent: the picked day at 9:00 local time, converted to UTC with a Z suffix.
        string lWhen = lDay.AddHours(9).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        Assert.EndsWith(",\"arrivalDateTime\": \"" + lWhen + "\",\"modes\": [\"BIKE\"]}", Requests(() => Results(1)).Single());
        Transform lPage = Find(cZone + "Jalrobex_ResultsItinerary(Clone)");
        Assert.Equal(new[] { "BIKE" }, lPage.Find("ModesLine").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        // The bike row's time ends on the requested arrival.
        Assert.EndsWith("> 09:00", Text(Row(lPage, "FirstInfoBIKE"), "FirstInfoBIKE/Time"));

        Tap("Background/BackAndHomeButton/BackButton", 60);
        Transform lArrival = Find(cZone + "Jalrobex_FindItinerary(Clone)/SearchPart/Arrivee");
        Assert.Equal("Gare", lArrival.GetComponent<InputField>().text);
        // Reset empties the field and forgets the picked place.
        Tap(lArrival.Find("Reset"), 2);
        Assert.Equal("", lArrival.GetComponent<InputField>().text);
        Assert.Null(lArrival.GetComponent<AutoCompleteAdress>().CurrentInfo);
    }

    // Le serveur injoignable : le formulaire se débloque (bouton actif, plus de chargement) et l'on peut relancer la recherche
    [Fact]
    public void AFailedSearchCanBeSentAgain()
    {
        Kiosk.Boot("Jalrobex");
        Transform lForm = Form();
        Pick(TypeGar(lForm), "Gare");
        string lFile = Path.GetTempFileName();
        // Same configuration with the server moved to port 9 on localhost; the temporary file is
        // deleted right after ChangeConfiguration.
        File.WriteAllText(lFile, File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config", "Jalrobex", "config.json")).Replace("127.0.0.1:8767", "127.0.0.1:9"));
        ConfigurationManager.ChangeConfiguration(lFile);
        File.Delete(lFile);
        Tap(lForm.Find("Itinerary"), 2);
        // The button becoming interactable again within 200 frames marks the end of the failed
        // request.
        Assert.True(Engine.RunUntil(() => lForm.Find("Itinerary").GetComponent<Button>().interactable, 200));
        Assert.False(lForm.Find("Loading").gameObject.activeSelf);
        Assert.Null(Find(cZone + "Jalrobex_ResultsItinerary(Clone)"));
        // A failed search logs no engine error.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackGoesFromResultsToTheLastSearchModeAndUpTheNetwork()
    {
        Kiosk.Boot("Jalrobex");
        MobilityModule lModule = Module();
        // UpdateMenu drives the panel by URL: the map search first, then a result page built from
        // an empty answer.
        lModule.UpdateMenu("/mobility/itinerary_map");
        Engine.Run(60);
        lModule.TextToItineraries("{\"journeys\":[]}");
        lModule.UpdateMenu("/mobility/result_itinerary");
        Engine.Run(60);
        Tap("Background/BackAndHomeButton/BackButton", 60);
        // Back from results returns to the map search it came from.
        Assert.NotNull(Find(cZone + "Jalrobex_SelectByMap(Clone)"));

        lModule.UpdateMenu(DataManager.GetInstance().GetNode("L1").Url);
        Engine.Run(60);
        Transform lView = Find(cZone + "Jalrobex_NetworkMenu(Clone)/Scroll View/Viewport");
        // A line's URL opens its directions as plain menu items; each Back then climbs one level,
        // line list then network list, and a third empties the zone.
        Assert.NotNull(lView.Find("SimpleListMenu(Clone)/SimpleMenuItem(Clone)"));
        foreach (string lItem in new[] { "LineMenuItem(Clone)", "NetworkMenuItem(Clone)" })
        {
            Tap("Background/BackAndHomeButton/BackButton", 60);
            Assert.NotNull(lView.Find("SimpleListMenu(Clone)/" + lItem));
        }
        Tap("Background/BackAndHomeButton/BackButton", 60);
        Assert.Equal(0, Find("Background/MenuZone").childCount);
    }

    [Fact]
    public void ItinerariesReadTramAsBusAndNoModeAsWalk()
    {
        // No boot: a bare MobilityModule is enough to parse an answer.
        Engine.Reset();
        MobilityModule lModule = new GameObject("MobilityModule").AddComponent<MobilityModule>();
        var lItineraries = lModule.TextToItineraries("{\"from\":{\"lat\":45.9,\"lon\":6.12},\"to\":{\"lat\":45.91,\"lon\":6.13},\"journeys\":["
            + "{\"modes\":[\"TRAM\",\"WALK\"],\"arrivaldatetime\":\"2025-01-06T08:20:00\",\"realstartdatetime\":\"2025-01-06T08:00:00\",\"totaltime\":1200,\"paths\":[{\"mode\":\"TRAM\","
            + "\"shape\":\"_p~iF~ps|U_ulLnnqC\",\"startdatetime\":\"2025-01-06T08:05:00\",\"arrivaldatetime\":\"2025-01-06T08:15:00\",\"vehiclejourney\":{\"color\":\"00A651\"}}]},"
            + "{\"modes\":[],\"arrivaldatetime\":\"2025-01-06T08:30:00\",\"realstartdatetime\":\"2025-01-06T08:00:00\",\"totaltime\":1800},"
            + "{\"modes\":[\"FERRY\",\"WALK\"],\"arrivaldatetime\":\"2025-01-06T08:40:00\",\"realstartdatetime\":\"2025-01-06T08:00:00\",\"totaltime\":2400}]}");
        // The returned list is the very object kept as LastResearch.
        Assert.Same(lItineraries, lModule.LastResearch);
        // TRAM among the journey modes is read as BUS, while the path keeps TRAM.
        Assert.Equal(new[] { MobilityModule.Itinerary.Mode.BUS, MobilityModule.Itinerary.Mode.WALK }, lItineraries[0].Modes);
        Assert.Equal(MobilityModule.Itinerary.Mode.TRAM, lItineraries[0].Paths[0].Mode);
        // Colour from hex 00A651: 0, 166, 81.
        Assert.Equal(new Color(0, 166 / 255f, 81 / 255f), lItineraries[0].Paths[0].Color);
        // totaltime 1200 s is 20 min, and the path runs from 08:05 to 08:15, 10 min.
        Assert.Equal((TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(10)), (lItineraries[0].TotalTime, lItineraries[0].Paths[0].TotalTime));
        // An empty modes list becomes WALK.
        Assert.Equal(new[] { MobilityModule.Itinerary.Mode.WALK }, lItineraries[1].Modes);
        // Un mode que l'énumération ne connaît pas : UNKNOWN, les itinéraires restent lus
        Assert.Equal(new[] { MobilityModule.Itinerary.Mode.UNKNOWN, MobilityModule.Itinerary.Mode.WALK }, lItineraries[2].Modes);
    }
}
