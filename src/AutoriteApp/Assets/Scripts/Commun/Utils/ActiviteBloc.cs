/*
 * Fills a container with one entry per activity code. Each entry is built from the ActivityEntry
 * resource, gets a pictogram from the media folder and a label from a static lookup table, and is
 * placed under activiteEntries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActiviteBloc : MonoBehaviour
{
    public static Dictionary<string, string> activityName = new Dictionary<string, string>
    {
        {"chientraineau", "Chien de traîneau" },
        {"randovelo", "Randonnée en VTT" }
    };
    public GameObject activiteEntries;

    private string resourcesFolder = "pictogrammes/";

    /// <summary>
    /// Codes missing from activityName keep their pictogram but get an empty label. Lookups use the
    /// dictionary's default case-sensitive comparer.
    /// </summary>
    public void setActivite(string[] activites)
    {
        foreach (Transform child in activiteEntries.transform) {
            Destroy(child.gameObject);
        }

        foreach (string activity in activites) {
            GameObject entry = Instantiate(Resources.Load<GameObject>("ActivityEntry"));
                       
            // For "randovelo" the path is MediaFolder + "pictogrammes/activite_randovelo", with no
            // extension added.
            entry.GetComponentInChildren<UnityEngine.UI.Image>().sprite = TexturesUtils.SpriteFromFile(MediaManager.GetInstance().MediaFolder + resourcesFolder + "activite_" + activity);

            if (activityName.ContainsKey(activity)) {
                entry.GetComponentInChildren<UnityEngine.UI.Text>().text = activityName[activity];
            } else {
                entry.GetComponentInChildren<UnityEngine.UI.Text>().text = "";
            }
            entry.transform.SetParent(activiteEntries.transform);
        }
    }
}
