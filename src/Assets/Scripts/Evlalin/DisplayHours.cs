/*
 * Every frame, writes the current local time as HH:mm into one label, and a French long date with
 * the weekday and month names capitalised into the other.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DisplayHours : MonoBehaviour {
    public Text hourTxt;
    public Text dateTxt;

    void Update () {
        hourTxt.text = DateTime.Now.ToString("HH:mm");
        string tmp = DateTime.Now.ToString("dddd d ", new CultureInfo("fr-FR"));
        // Capitalises only the first character, so "lundi 3 " becomes "Lundi 3 ".
        tmp = tmp.ToUpper()[0] + tmp.Substring(1);
        string dateBis = DateTime.Now.ToString("MMMM yyyy", new CultureInfo("fr-FR"));
        dateBis = tmp + dateBis.ToUpper()[0] + dateBis.Substring(1);
        dateTxt.text = dateBis;
    }
}
