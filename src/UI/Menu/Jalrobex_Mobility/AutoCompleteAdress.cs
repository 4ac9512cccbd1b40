/*
 * Drives an address input field that searches a places service shortly after typing stops, and
 * lists the matching stop areas and addresses as clickable lines. Init must run first: it picks
 * the production or preprod endpoint, finds the InputField and reset button, and subscribes
 * TextValueChanged. Each text change restarts the delayed SearchAddress coroutine. Its response
 * goes through OnRequest into SearchReceive, which rebuilds the result lines and maps each line to
 * its SearchAdressInfo in Infos. Clicking a line sets CurrentInfo, while SetHere, SetSelection and
 * Reset write the text with the listener detached so that no search starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AutoCompleteAdress : MonoBehaviour, ISelectHandler
{
    public SearchAdressInfo CurrentInfo { get; private set; }

    /// <summary>
    /// {0} receives the URL-escaped search text. Init swaps this for the production endpoint when
    /// that module flag is on.
    /// </summary>
    string cLocalSearch = MobilityModule.preprodUrl + "/places?search={0}&key=" + MobilityModule.preprodKey;
    public Transform ListResult;
    public Transform loadingInfo;

    /// <summary>
    /// mLines and Infos always hold the same line objects, and ClearCompletion empties both
    /// together.
    /// </summary>
    private List<GameObject> mLines = new List<GameObject>();
    private Dictionary<GameObject, SearchAdressInfo> Infos = new Dictionary<GameObject, SearchAdressInfo>();
    private InputField mField;
    private GameObject resetButton;
    /// <summary>
    /// This delay runs before each search. It is cached so every restart of SearchAddress reuses
    /// one yield instruction.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(0.4f);
    /// <summary>
    /// This is the earliest date sent to the search service (see SearchAddress).
    /// </summary>
    System.DateTime limit = new System.DateTime(2021, 1, 4);

    public void Init()
    {
        if (ConfigurationManager.GetModuleActivation("IS_Places_prod"))
        {
            cLocalSearch = MobilityModule.prodUrl + "/places?search={0}&key=" + MobilityModule.prodKey;
        }

        resetButton = transform.Find("Reset").gameObject;
        resetButton.SetActive(false);
        mField = GetComponent<InputField>();
        loadingInfo.gameObject.SetActive(false);
        mField.onValueChanged.AddListener(TextValueChanged);
    }

    public void SetHere()
    {
        // The listener is detached while the text is written, so the programmatic change does not
        // start a search.
        mField.onValueChanged.RemoveAllListeners();
        CurrentInfo = ConfigurationManager.GetMobilityHere();
        if (CurrentInfo != null)
            mField.text = CurrentInfo.Name;
        resetButton.SetActive(true);
        mField.onValueChanged.AddListener(TextValueChanged);
    }

    void TextValueChanged(string text)
    {
        resetButton.SetActive(!string.IsNullOrEmpty(text));
        // This stops every coroutine on this component, including a request already sent, whose
        // result is then dropped. Typing "abc" quickly therefore sends one request for "abc" only.
        StopAllCoroutines();
        StartCoroutine(SearchAddress(text));
    }

    public void Reset()
    {
        mField.onValueChanged.RemoveAllListeners();
        mField.text = "";
        CurrentInfo = null;
        resetButton.SetActive(false);
        mField.onValueChanged.AddListener(TextValueChanged);
    }

    public void OnSelect(BaseEventData data)
    {
        FakeKeyboard.Instance.Display(mField);
    }

    void ClearCompletion()
    {
        for (int i = 0; i < mLines.Count; i++)
            Destroy(mLines[i]);
        mLines.Clear();
        Infos.Clear();
    }

    void OnSelectionCompletion(GameObject lGo)
    {
        mField.text = lGo.GetComponentInChildren<Text>().text;
        // This throws if lGo is not a key. Lines only come from SearchReceive, which adds each one
        // to Infos.
        CurrentInfo = Infos[lGo];

        Debug.Log(CurrentInfo);

        ClearCompletion();
        // Writing the line text above fired TextValueChanged, because the listener is still
        // attached. Stopping the coroutines here cancels that search.
        StopAllCoroutines();
        loadingInfo.gameObject.SetActive(false);
        FakeKeyboard.Instance.Hide();
    }

    public void SetSelection(SearchAdressInfo infos)
    {
        mField.onValueChanged.RemoveAllListeners();
        CurrentInfo = infos;
        mField.text = CurrentInfo.Name;
        resetButton.SetActive(true);
        mField.onValueChanged.AddListener(TextValueChanged);
    }

    /// <summary>
    /// pRequestError is not checked. Whatever text arrives is parsed, and if no places come out of
    /// it, SearchReceive just clears the list.
    /// </summary>
    void OnRequest(bool pRequestError, string pResult)
    {
        Debug.Log(pResult);
        loadingInfo.gameObject.SetActive(false);
        List<SearchAdressInfo> infos = new List<SearchAdressInfo>();
        SimpleJSON.JSONNode achievement = SimpleJSON.JSON.Parse(pResult);
        if (achievement != null)
        {
            if (achievement["places"] != null)
            {
                for (int i = 0; i < achievement["places"].Count; i++)
                {
                    var current = achievement["places"][i];
                    string[] modes = null;
                    Vector2 p = Vector2.zero;
                    // Only STOPAREA and ADDRESS entries are kept. A STOPAREA carries its transport
                    // modes, while an ADDRESS leaves modes null. Latitude goes into x and
                    // longitude into y.
                    if (current["type"].Value == "STOPAREA")
                    {
                        modes = new string[current["stopArea"]["modes"].Count];
                        for (int j = 0; j < modes.Length; j++)
                            modes[j] = current["stopArea"]["modes"][j].Value;
                        p.x = current["stopArea"]["lat"].AsFloat;
                        p.y = current["stopArea"]["lon"].AsFloat;
                    } else if(current["type"].Value == "ADDRESS")
                    {
                        p.x = current["address"]["lat"].AsFloat;
                        p.y = current["address"]["lon"].AsFloat;
                    }
                    else
                        continue;

                    infos.Add(new SearchAdressInfo(current["label"], current["id"], current["type"], modes, p, "ADDRESS"));
                }
            }
        }
        SearchReceive(infos);
    }

    void SearchReceive(List<SearchAdressInfo> infos)
    {
        ClearCompletion();

        // Results are sorted by the Info enum in descending order. Entries whose Info is Unknown
        // get no line.
        infos = infos.OrderByDescending(i => i.Info).ToList();
        for (int i = 0; i < infos.Count; i++)
        {
            if (infos[i].Info != SearchAdressInfo.TypeInfo.Unknown)
            {
                // Each line comes from the "Line" prefab in Resources. Its icon sprite is loaded
                // from Resources by the entry's Type string.
                GameObject lNew = Instantiate(Resources.Load<GameObject>("Line"));
                lNew.transform.SetParent(ListResult);
                lNew.GetComponentInChildren<Text>().text = infos[i].Name;
                // lNew is declared inside the loop, so each button's lambda captures its own line.
                lNew.GetComponent<Button>().onClick.AddListener(() => { OnSelectionCompletion(lNew); });
                mLines.Add(lNew);
                Infos.Add(lNew, infos[i]);

                lNew.transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(infos[i].Type);
            }
        }
    }

    IEnumerator SearchAddress(string search)
    {
        yield return wait;
        string request = string.Format(cLocalSearch, UnityEngine.Networking.UnityWebRequest.EscapeURL(search));
        // Local time is formatted with a literal +01:00 offset, and the limit date is used instead
        // while now is earlier than it. The ':' and '+' are then percent-encoded, so
        // "12:30:00+01:00" becomes "12%3A30%3A00%2B01%3A00".
        string date = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss+01:00");
        if (System.DateTime.Now < limit)
            date = limit.ToString("yyyy-MM-ddTHH:mm:ss+01:00");
        date = "&date=" + date.Replace(":", "%3A").Replace("+", "%2B");
        request += date;
        StartCoroutine(WebRequestUtils.SendRequest(request, "GET", "", OnRequest));
        // The loading indicator stays visible until OnRequest or a selection hides it.
        loadingInfo.gameObject.SetActive(true);
    }
}
