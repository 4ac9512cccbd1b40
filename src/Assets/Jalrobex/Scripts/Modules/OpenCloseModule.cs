/*
 * Keeps an open or closed flag per id, refreshed from every configured URL every ten minutes.
 * Setup starts DownloadInfo as a separate coroutine and returns at once, so flags can be missing
 * until the first downloads finish. GetInfoIfExists reads the flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

public class OpenCloseModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Flags keyed by id. UpdateOpen adds or overwrites entries and never removes them.
    /// </summary>
    private Dictionary<string, bool> mInfosDic = new Dictionary<string, bool>(); 
    /// <summary>
    /// Each module need to have this because it comes from the IModule interface
    /// </summary>
    public bool SetMode(int i)
    {
        return true;
    }

    /// <summary>
    /// this one also
    /// </summary>
    public void UpdateModule()
    {
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        StartCoroutine(DownloadInfo());
        yield break;
    }

    /// <summary>
    /// Returns false, with result set to false, for unknown ids, so callers can tell an unknown id
    /// from a closed one.
    /// </summary>
    public bool GetInfoIfExists(string id, out bool result)
    {
        result = false;
        if (mInfosDic.ContainsKey(id))
        {
            result = mInfosDic[id];
            return true;
        }

        return false;
    }

    private IEnumerator DownloadInfo()
    {
        var lList = ConfigurationManager.GetOpenCloseUrl();
        // URLs are fetched one after another; a failed request is logged and skipped without
        // stopping the rest.
        for (int i = 0; i < lList.Count; i++)
        {
            UnityWebRequest lWWW = UnityWebRequest.Get(lList[i]);
            yield return lWWW.SendWebRequest();
            if (lWWW.error == null)
            {
                UpdateOpen(lWWW.downloadHandler.text);
            }
            else
            {
                Debug.LogError(string.Format("Error with url : {0} (Error : {1})", lList[i], lWWW.error));
            }
        }
        // After a full pass it waits 600 seconds and then starts a new pass.
        yield return new WaitForSeconds(600);
        StartCoroutine(DownloadInfo());
    }

    /// <summary>
    /// Called when the module has been activated
    /// </summary>
    public void Activate()
    {
    }

    /// <summary>
    /// Called when the module has been deactivated
    /// </summary>
    public void Deactivate()
    {
    }

    /// <summary>
    /// Parses a flat object by splitting the text rather than with a JSON parser. Braces are
    /// removed, the text is split on commas, quotes and line breaks are removed, and each piece is
    /// split on colons. Example: {"12":true,"13":false} sets "12" to true and "13" to false. Pieces
    /// that do not split into exactly two parts are ignored, and only the exact text true counts as
    /// open.
    /// </summary>
    void UpdateOpen(string text)
    {
        text = DecodeEncodedNonAsciiCharacters(text);
        try
        {
            var lTab = DecodeEncodedNonAsciiCharacters(text).Replace("{", "").Replace("}", "").Split(',');
            foreach (var item in lTab)
            {
                var lTab2 = item.Replace("\"", "").Replace("\n", "").Replace("\r", "").Split(':');
                if (lTab2.Length == 2)
                {
                    if (!mInfosDic.ContainsKey(lTab2[0]))
                    {
                        mInfosDic.Add(lTab2[0], false);
                    }
                    mInfosDic[lTab2[0]] = (lTab2[1] == "true");
                }
            }

        }
        catch (System.Exception lException)
        {
            Debug.LogError(lException.Message);
        }
    }

    static string DecodeEncodedNonAsciiCharacters(string value)
    {
        return Regex.Replace(
            value,
            @"\\u(?<Value>[a-zA-Z0-9]{4})",
            m =>
            {
                return ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();
            });
    }

    public void UpdateLanguage()
    {
        //language has changed
    }
}
