/*
 * Builds and drives the itinerary results page. Init creates the panel and wires one button per
 * travel mode. It also starts a separate coroutine that makes a list item and map tracks for each
 * itinerary in MobilityModule.LastResearch, one per frame, while the panel fades in. Once all
 * items exist, each mode button shows the shortest total time of the itineraries that begin with
 * that mode. Unused modes are hidden and a starting mode is selected. Selecting a mode or clicking
 * an item decides which itinerary's tracks and flags are visible, and Closing destroys them all.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItineraryResultState : Jalrobex_Mobility.IState
{
    RectTransform menu;
    /// <summary>
    /// Filled from the ModesLine children in InitModesButtons; only BUS, WALK and BIKE can appear.
    /// </summary>
    Dictionary<MobilityModule.Itinerary.Mode, Button> buttonsByModes = new Dictionary<MobilityModule.Itinerary.Mode, Button>();
    Dictionary<MobilityModule.Itinerary.Mode, Text> textByModes = new Dictionary<MobilityModule.Itinerary.Mode, Text>();
    /// <summary>
    /// Filter applied to items while they are created, before SelectMode sets the starting mode.
    /// </summary>
    MobilityModule.Itinerary.Mode selectedMode = MobilityModule.Itinerary.Mode.BUS;
    /// <summary>
    /// SelectMode and ItineraryClicked look up every itinerary here, so they rely on all items
    /// already existing.
    /// </summary>
    Dictionary<MobilityModule.Itinerary, RectTransform> itemsByItineraries = new Dictionary<MobilityModule.Itinerary, RectTransform>();
    List<MobilityModule.Itinerary> mItineraries = new List<MobilityModule.Itinerary>();

    public IEnumerator Init(RectTransform menuSpace, string url)
    {
        GameObject lMenu = GameObject.Instantiate(Resources.Load<GameObject>("Jalrobex_ResultsItinerary"));
        menu = lMenu.GetComponent<RectTransform>();
        menu.SetParent(menuSpace);
        menu.offsetMax = Vector2.zero;
        menu.offsetMin = Vector2.zero;
        menu.GetComponent<CanvasGroup>().alpha = 0f;

        InitModesButtons();

        // Runs on a shared coroutine runner, not inside Init, so Init ends after the fade without
        // waiting for the items.
        CoroutineObject.GetInstance().StartCoroutine(CreateItineraryButtonAndTrack());

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 1f, false);
        yield return lAnim.DoAnimation();
    }

    void InitModesButtons()
    {
        Transform lModesLine = menu.Find("ModesLine");
        for (int i = 0; i < lModesLine.childCount; i++)
        {
            // Child names are matched by substring in the order BUS, WALK, BIKE; a second child
            // matching the same mode makes Dictionary.Add throw.
            if (lModesLine.GetChild(i).name.Contains("BUS"))
            {
                textByModes.Add(MobilityModule.Itinerary.Mode.BUS, lModesLine.GetChild(i).GetComponentInChildren<Text>());
                buttonsByModes.Add(MobilityModule.Itinerary.Mode.BUS, lModesLine.GetChild(i).GetComponent<Button>());
            }
            else if (lModesLine.GetChild(i).name.Contains("WALK"))
            {
                textByModes.Add(MobilityModule.Itinerary.Mode.WALK, lModesLine.GetChild(i).GetComponentInChildren<Text>());
                buttonsByModes.Add(MobilityModule.Itinerary.Mode.WALK, lModesLine.GetChild(i).GetComponent<Button>());
            }
            else if (lModesLine.GetChild(i).name.Contains("BIKE"))
            {
                textByModes.Add(MobilityModule.Itinerary.Mode.BIKE, lModesLine.GetChild(i).GetComponentInChildren<Text>());
                buttonsByModes.Add(MobilityModule.Itinerary.Mode.BIKE, lModesLine.GetChild(i).GetComponent<Button>());
            }
        }

        foreach (var lmod in buttonsByModes.Keys)
        {
            // The foreach variable is fresh on each iteration in C#, so each listener selects its
            // own mode.
            buttonsByModes[lmod].onClick.AddListener(() =>
            {
                SelectMode(lmod);
            });
        }
    }

    void SelectMode(MobilityModule.Itinerary.Mode pMode, bool init = false)
    {
        // Picking the current mode again does nothing unless init forces a full refresh.
        if (pMode == selectedMode && !init)
            return;

        selectedMode = pMode;
        foreach (var lMode in textByModes.Keys)
        {
            // The chosen mode's label and icon are drawn white; the others are black at 30% alpha.
            Color lColor = pMode == lMode ? Color.white : new Color(0f, 0f, 0f, 0.3f);
            textByModes[lMode].color = lColor;
            textByModes[lMode].transform.parent.Find("Image").GetComponent<Image>().color = lColor;
        }

        bool lFirstItemDisplayed = false; ;
        for (int i = 0; i < mItineraries.Count; i++)
        {
            bool lHasModeSelected = mItineraries[i].Modes.Contains(selectedMode);
            itemsByItineraries[mItineraries[i]].gameObject.SetActive(lHasModeSelected);
            // Only the first itinerary using the mode has its tracks shown and its item selected.
            // Later matches stay in the list but their tracks are hidden.
            if (lHasModeSelected && !lFirstItemDisplayed)
            {
                mItineraries[i].Show();
                itemsByItineraries[mItineraries[i]].GetComponent<ItineraryMenuItem>().Select();
                lFirstItemDisplayed = true;
            }
            else
            {
                itemsByItineraries[mItineraries[i]].GetComponent<ItineraryMenuItem>().Unselect();
                mItineraries[i].Hide();
            }
        }
    }

    IEnumerator CreateItineraryButtonAndTrack()
    {
        if (!BaseApplication.GetModule<MobilityModule>(out var lModule))
            yield break;

        // Same list object as the module's: TextToItineraries later assigns a new list to the
        // module and leaves this one unchanged.
        mItineraries = lModule.LastResearch;
        Transform lParent = menu.Find("Scroll/Viewport/Content");

        Dictionary<MobilityModule.Itinerary.Mode, float> timeByMode = new Dictionary<MobilityModule.Itinerary.Mode, float>();
        for (int i = 0; i < mItineraries.Count; i++)
        {
            GameObject lObj = GameObject.Instantiate(Resources.Load<GameObject>("ItineraryMenuItem"));
            lObj.transform.SetParent(lParent);
            MobilityModule.Itinerary lIt = mItineraries[i];
            lObj.GetComponent<ItineraryMenuItem>().Init(lIt);
            // Builds this itinerary's tracks and flags, which start hidden.
            lIt.CreateTracks();
            
            lObj.GetComponent<Button>().onClick.AddListener(() => ItineraryClicked(lIt));

            itemsByItineraries.Add(mItineraries[i], lObj.GetComponent<RectTransform>());
            lObj.SetActive(mItineraries[i].Modes.Contains(selectedMode));

            if (mItineraries[i].Modes.Count > 0)
            {
                // Keeps the shortest total seconds for each first mode: two itineraries starting
                // with BUS at 900 s and 1200 s leave BUS at 900.
                if (!timeByMode.ContainsKey(mItineraries[i].Modes[0]))
                    timeByMode.Add(mItineraries[i].Modes[0], float.MaxValue);

                if (mItineraries[i].TotalTime.TotalSeconds < timeByMode[mItineraries[i].Modes[0]])
                    timeByMode[mItineraries[i].Modes[0]] = (float)mItineraries[i].TotalTime.TotalSeconds;
            }
            else
            {
                Debug.LogError(mItineraries[i].ArrivalTime);
            }

            // One item per frame spreads instantiation across frames.
            yield return null;
        }

        foreach (var lMode in timeByMode.Keys)
        {
            if (textByModes.ContainsKey(lMode))
                textByModes[lMode].text = Utils.SecondsToDisplayMinutes((int)timeByMode[lMode]);
        }

        foreach (var lMode in buttonsByModes.Keys)
        {
            if (!timeByMode.ContainsKey(lMode))
            {
                buttonsByModes[lMode].gameObject.SetActive(false);
            }
        }

        // Starting mode prefers BUS, then BIKE, then WALK; WALK is picked even when no itinerary
        // has it, in which case no item matches.
        MobilityModule.Itinerary.Mode firstMode = MobilityModule.Itinerary.Mode.BUS;
        if (!timeByMode.ContainsKey(firstMode))
        {
            firstMode = MobilityModule.Itinerary.Mode.BIKE;
            if (!timeByMode.ContainsKey(firstMode))
            {
                firstMode = MobilityModule.Itinerary.Mode.WALK;
            }
        }

        // init set to true forces the refresh even when BUS is already the selected mode.
        SelectMode(firstMode, true);
    }

    void ItineraryClicked(MobilityModule.Itinerary pIt)
    {
        for (int i = 0; i < mItineraries.Count; i++)
        {
            if (mItineraries[i] == pIt)
            {
                // Only the clicked itinerary's tracks and flags stay visible; which items the list
                // shows is unchanged.
                mItineraries[i].Show();
                itemsByItineraries[mItineraries[i]].GetComponent<ItineraryMenuItem>().Select();
            }
            else
            {
                mItineraries[i].Hide();
                itemsByItineraries[mItineraries[i]].GetComponent<ItineraryMenuItem>().Unselect();
            }
        }
    }

    public IEnumerator UpdateState(string url)
    {
        yield break;
    }

    public IEnumerator Closing()
    {
        // Tracks and flags live in the world, not under the panel, so they are destroyed one by
        // one before the panel is.
        for (int i = 0; i < mItineraries.Count; i++)
        {
            mItineraries[i].Destroy();
        }

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(menu, 0.2f, 0f, false);
        yield return lAnim.DoAnimation();

        GameObject.Destroy(menu.gameObject);
    }
    
}
