/*
 * Fills one itinerary step row from a path JSON node: the start time, the duration, the start
 * point name, and either the walking distance or the vehicle line's name, colours and direction.
 * After filling, HackLine moves the row's "Line" child up to the row's parent once layout has
 * settled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItineraryStep : MonoBehaviour
{
    public void Init(SimpleJSON.JSONNode pPathNode)
    {
        var lDate = System.DateTime.Parse(pPathNode["startdatetime"]);
        transform.Find("Hour").GetComponent<Text>().text = lDate.ToString("HH:mm");
        // duration is in seconds. For example, 4000 s shows "1h6" with unpadded minutes, and 30 s
        // shows "1 min" because zero minutes is raised to one.
        var t = new System.TimeSpan(0, 0, pPathNode["duration"].AsInt);
        string duration;
        if (t.Hours > 0)
            duration = t.Hours.ToString() + "h" + t.Minutes.ToString();
        else
            duration = (t.Minutes == 0 ? 1 : t.Minutes).ToString() + " min";

        transform.Find("Duration").GetComponent<Text>().text = duration;

        string StartString = pPathNode["start"]["name"];
        if (pPathNode["start"]["type"] == "STOPPOINT")
            StartString = "Arrêt " + StartString;

        transform.Find("StartPoint").GetComponent<Text>().text = StartString;

        bool iswalk = pPathNode["mode"] == "WALK";

        transform.Find("InfosTransport/Walk").gameObject.SetActive(iswalk);
        transform.Find("InfosTransport/Bus").gameObject.SetActive(!iswalk);

        if (iswalk)
        {
            transform.Find("InfosTransport/Walk/Text").GetComponent<Text>().text = string.Format("Marche {0}m", pPathNode["distance"]);
        }
        else
        {
            var vehicleInfos = pPathNode["vehiclejourney"];
            transform.Find("InfosTransport/Bus/Name").GetComponent<Text>().text = vehicleInfos["linelname"];
            Color c;
            // Colours arrive as hex without '#'. The same c colours both the number badge and the
            // row's Line image before it is reused for the text colour.
            ColorUtility.TryParseHtmlString("#" + vehicleInfos["color"], out c);
            transform.Find("InfosTransport/Bus/Number").GetComponent<Image>().color = c;
            transform.Find("Line").GetComponent<Image>().color = c;
            transform.Find("InfosTransport/Bus/Number/Text").GetComponent<Text>().text = vehicleInfos["linesname"];
            ColorUtility.TryParseHtmlString("#" + vehicleInfos["textColor"], out c);
            transform.Find("InfosTransport/Bus/Number/Text").GetComponent<Text>().color = c;
            transform.Find("InfosTransport/Bus/Direction").GetComponent<Text>().text = vehicleInfos["destinationdisplay"];
        }
        StartCoroutine(HackLine());
    }

    IEnumerator HackLine()
    {
        yield return null;
        // YERK. But getting weird displayment by doing the reparenting before the layout rebuild
        yield return null;
        yield return null;

        // Reparenting takes the line out of this row's layout. As the parent's last sibling, it
        // draws above the rows.
        Transform t = transform.Find("Line");
        t.SetParent(transform.parent);
        t.SetAsLastSibling();
    }
}
