/*
 * Fills a final itinerary row with the arrival time as HH:mm and the end point's name, prefixed
 * with "Arrêt " when that end is a stop point.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItineraryFinalStep : MonoBehaviour
{
    public void Init(SimpleJSON.JSONNode pPathNode, bool isFinal = false)
    {
        var lDate = System.DateTime.Parse(pPathNode["arrivaldatetime"]);
        transform.Find("Hour").GetComponent<Text>().text = lDate.ToString("HH:mm");


        string StartString = pPathNode["end"]["name"];
        if (pPathNode["end"]["type"] == "STOPPOINT")
            StartString = "Arrêt " + StartString;

        transform.Find("StartPoint").GetComponent<Text>().text = StartString;
    }
}
