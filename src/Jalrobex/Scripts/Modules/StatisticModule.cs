using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StatisticModule : MonoBehaviour, IModule
{
    string urlPrefix;
    /// <summary>
    /// Called during module initialisation, put at coroutine because of the surcharge of this function in other module
    /// </summary>
    /// <param name="pStyle">The UI style of the module, if null the module will try to get the default style from the template file </param>
    /// <param name="pNode">The node successors of the module parent</param>
    /// <param name="pLanguage">The language use by the module</param>
    /// <returns></returns>
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        // Creates the folder for the stats files; this has no effect if the folder already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(GetFilePath()));
        yield break;
    }

    /// <summary>
    /// Called at every Monobehaviour Update, avoid logic usage if not necessary 
    /// </summary>
    public void UpdateModule()
    {

    }

    /// <summary>
    /// Activate the module
    /// </summary>
    public void Activate()
    {
    }

    /// <summary>
    /// Deactivate the module
    /// </summary>
    public void Deactivate()
    {
    }

    /// <summary>
    /// Set the module mode
    /// </summary>
    /// <param name="pMode"> Custom character for override this function </param>
    /// <returns></returns>
    public bool SetMode(int pMode)
    {
        return true;
    }

    /// <summary>
    /// Register a track consultation
    /// </summary>
    /// <param name="url">url of the region , waypoints, .... </param>
    public void RegisterConsultation(string url)
    {
        RegisterUserAction(url, "consultation");
    }

    /// <summary>
    /// Registers a simulation
    /// </summary>
    /// <param name="url">url of the track</param>
    public void RegisterSimulation(string url)
    {
        RegisterUserAction(url, "simulation");
    }

    /// <summary>
    /// Registers the sending of track information by an email address
    /// </summary>
    /// <param name="url">url of the track</param>
    public void SendInfo(string url)
    {
        RegisterUserAction(url, "mail");
    }

    private void RegisterUserAction(string url, string actionTypeIdentifier)
    {
        string name = "";
        // An unknown url still gets a line, with empty id, idNum and name.
        DataNode node = DataManager.GetInstance().GetNode(url);
        string id = "";
        string idNum = "";
        if (node != null)
        {
            name = node.Name;
            id = node.Id;
            idNum = (string)node.ContentNode["id"];
        }

        // One semicolon-separated line: timestamp;id;idNum;url;action;name. In .NET custom
        // formats, "/" and ":" are the current culture's date and time separators.
        string subline = DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss")
            + ";" + id
            + ";" + idNum
            + ";" + url
            + ";" + actionTypeIdentifier
            + ";" + name;

        // Append mode creates the file if needed; it is opened and closed for each action.
        using (StreamWriter sw = new StreamWriter(GetFilePath(), true))
        {
            sw.WriteLine(subline);
        }
    }

    private string GetFilePath()
    {
        // The file name is taken at call time, so actions after midnight go to a new daily file in
        // the same folder.
        return Path.Combine(Application.streamingAssetsPath, "../../Stats/stats_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
    }
    public void UpdateLanguage()
    {
    }
}
