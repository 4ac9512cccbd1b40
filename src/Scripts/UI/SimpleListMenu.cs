using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a menu that displays data in a simple list format
/// </summary>
public class SimpleListMenu : MonoBehaviour, IMenu<SimpleListMenuStyle,SimpleListMenuData> {
    /// <summary>
    /// Current data
    /// </summary>
    public DataNode CurrentData { get; set; }
    /// <summary>
    /// Parent rect Tr that contains items
    /// </summary>
    public RectTransform RectTr { get; set; }

    /// <summary>
    /// A list menu is never a popup
    /// </summary>
    public bool IsPopup
    {
        get
        {
            return false;
        }
    }
    
    /// <summary>
    /// static dictionnary which contains the scroll value for specific data
    /// </summary>
    protected static Dictionary<DataNode, float> saveScrollPositionByData = new Dictionary<DataNode, float>();

    /// <summary>
    /// Separator labels used by the duration pack mode
    /// </summary>
    private string[] mDureeSeparator = new string[] { "Jusqu'à 2h", "Entre 2h et 4h", "4h et plus", "Plusieurs jours" };

    /// <summary>
    /// Height of each items in the menu
    /// </summary>
    protected const int itemHeight = 60;
    /// <summary>
    /// Style that was used in the current menu
    /// </summary>
    Style _UsedStyle;
    /// <summary>
    /// Used for waiting all item are created
    /// </summary>
    protected bool mItemCreated = false;
    /// <summary>
    /// Running coroutine that creates all items
    /// </summary>
    private Coroutine mCreateItemsRoutine;
    /// <summary>
    /// List of all data openned in this menu
    /// </summary>
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Save all menu instantiate for a data
    /// </summary>
    protected Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>> mCurrentItemsByData = new Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// static list used for the stock
    /// </summary>
    protected static Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();
    /// <summary>
    /// counter for the heavy instantiation
    /// </summary>
    protected int openItemCount;

    /// <summary>
    /// Clear for all menu the scroll position saving
    /// </summary>
    public static void ClearSavePosition()
    {
        // The dictionary is static, so this clears saved positions for every list menu; the next
        // OnOpen of any data starts at the top again (value 1).
        saveScrollPositionByData.Clear();
    }

    /// <summary>
    /// Clear all stock
    /// </summary>
    public static void ClearStock() {
        // The stock is shared by every list menu; clearing it only drops the references and does
        // not destroy the pooled item objects.
        MenuItemStock.Clear();
    }

    /// <summary>
    /// Initialise the menu with the data and style
    /// </summary>
    /// <param name="pDesc">Sent data</param>
    /// <param name="pParent">Parent Tr</param>
    /// <param name="pStyle">Style wished</param>
    public virtual void Init(DataNode pDesc, Transform pParent, Style pStyle) {
        // Initialising again with the same data does nothing, so the style and position are kept.
        if (pDesc == CurrentData) return;
        _UsedStyle = pStyle;
        GetComponent<Image>().color = pStyle.GetColor(SimpleListMenuStyle.BackgroundColor);
        mCurrentItems.Clear();
        CurrentData = pDesc;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        // Starts 500 units left of its final place; OnOpen slides it from here to zero offsets.
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);
        RectTr.localScale = Vector3.one;
    }

    /// <summary>
    /// Coroutine that creating all item
    /// </summary>
    /// <returns>IEnumerator for unity implementation</returns>
    protected virtual IEnumerator CreateAllItems()
    {
        mItemCreated = false;
        mCurrentItems.Clear();

        Dictionary<string, List<DataNode>> lDicData = SortAndPack();

        foreach(KeyValuePair<string, List<DataNode>> kvp in lDicData) {

            // A separator is drawn only when packing produced groups, the group is not empty, and
            // it is not the "nopack" group, which never gets a heading.
            if (lDicData.Keys.Count > 1 && kvp.Value.Count > 0 && kvp.Key != "nopack") CreateSeparator(kvp.Key);

            foreach(DataNode d in kvp.Value) {
                // Count adds each node to mCurrentItemsByData, and a second Add would throw, so a
                // repeated node is skipped with a warning.
                if (mCurrentItemsByData.ContainsKey(d)) {
                    Debug.LogWarning("SimpleList : The same data is defined twice : " + d.Url);
                    continue;
                }
                // Count increments openItemCount before its first yield, so this loop keeps at
                // most six items opening at once and resumes when one finishes its OnOpen.
                StartCoroutine(Count(d));
                while (openItemCount > 5) {
                    yield return null;
                }
            }
        }

        // OnOpen keeps reapplying the saved scroll position until this flag is set.
        mItemCreated = true;
    }

    /// <summary>
    /// order the nodes with the MapObject(if it exist) and the gps
    /// </summary>
    /// <param name="pNodes">nodes to order</param>
    /// <returns>the list ordered</returns>
    private List<DataNode> OrderWithDistance(List<DataNode> pNodes)
    {
        // Unless this module is enabled in configuration, the child order is returned as it came.
        if (ConfigurationManager.GetModuleActivation("OrderingWithDistance", false))
        {
            // Without a user location module, distances are measured from the world origin.
            Vector3 refPoint = Vector3.zero;
            YouAreHerePOI lUserLocation;
            if (BaseApplication.GetModule(out lUserLocation))
            {
                refPoint = lUserLocation.WorldCoordinates;
            }
            // A track uses its first point and a point uses its coordinates; anything else gets
            // float.MaxValue so it sorts last. Squared distance gives the same order without a
            // square root.
            pNodes = pNodes.OrderBy(node => { if (!(node.MapObject is Track)) { if (!(node.MapObject is Point)) return float.MaxValue; else return ((node.MapObject as Point).WorldCoordinates - refPoint).sqrMagnitude; } else return ((node.MapObject as Track).Points[0] - refPoint).sqrMagnitude; }).ToList();
        }

        return pNodes;
    }

    /// <summary>
    /// Sorting the children and pack them if its possible
    /// </summary>
    /// <returns>Dictionnary (string, list datanode) with the separator in string and the list of data pack in</returns>
    private Dictionary<string, List<DataNode>> SortAndPack()
    {
        // Distance order comes first. The key_order sorts below are stable, so nodes with equal
        // keys keep their distance order.
        List<DataNode> lChildren = OrderWithDistance(CurrentData.Children);

        if (CurrentData.JSONNode["key_order"] != null) {
            string lOrderKey = (string)CurrentData.JSONNode["key_order"];
            try {
                // First try the value as a duration in minutes; a node without the key sorts as
                // -1, before all others. ToList forces the sort here, so a parse failure is caught
                // by this try.
                lChildren = lChildren.OrderBy(lnode => { return lnode.ContentNode[lOrderKey] != null ? Utils.StrDurationToMinutes((string)lnode.ContentNode[lOrderKey]) : -1; }).ToList();
            }
            catch (Exception e) {
                Debug.Log(e.Message);
                try
                {
                    // If the duration parse throws, fall back to a numeric sort, then to a string
                    // sort where a missing key sorts as "".
                    lChildren = lChildren.OrderBy(lnode => { return lnode.ContentNode[lOrderKey] != null ? lnode.ContentNode[lOrderKey].AsFloat : -1; }).ToList();
                }
                catch
                {
                    lChildren = lChildren.OrderBy(lnode => { return lnode.ContentNode[lOrderKey] != null ? lnode.ContentNode[lOrderKey].Value : ""; }).ToList();
                }
            }
        }

        Dictionary<string, List<DataNode>> lResult = new Dictionary<string, List<DataNode>>();
        // Every child starts in "nopack"; a pack mode that applies clears it and keeps there only
        // the children it could not place.
        lResult.Add("nopack", new List<DataNode>(lChildren));

        JSONNode lNode = CurrentData.JSONNode["pack_mode"];
        // An unknown pack_type leaves everything in "nopack", so no separator is drawn.
        if (lNode != null && lNode["pack_type"] != null) {
            switch (lNode["pack_type"].Value) {
                case "enum":
                    string lEnumKey = "";
                    if (CurrentData.JSONNode["pack_mode"]["key"] != null) {
                        lEnumKey = CurrentData.JSONNode["pack_mode"]["key"].Value;
                    }
                    // Without a key, the enum mode leaves the unpacked list as it is.
                    if (string.IsNullOrEmpty(lEnumKey)) {
                        break;
                    }
                    JSONNode lEnum = CurrentData.JSONNode["pack_mode"]["type_desc"];
                    if (lEnum != null) {
                        Dictionary<string, string> lLinkNameStrokey = new Dictionary<string, string>();
                        lResult["nopack"].Clear();
                        // Each type_desc entry maps a group label (its key) to the content value
                        // it collects. A repeated label, or a label equal to "nopack", makes Add
                        // throw.
                        for (int i = 0; i < lEnum.Count; i++) {
                            lLinkNameStrokey.Add(lEnum[i].Key, lEnum[i].Value);
                            lResult.Add(lEnum[i].Key, new List<DataNode>());
                        }
                        for (int i = 0; i < lChildren.Count; i++) {

                            if (lChildren[i].ContentNode[lEnumKey] != null) {
                                bool lFinded = false;
                                foreach (KeyValuePair<string, string> kvp in lLinkNameStrokey) {
                                    // The first matching entry wins; a node with no matching value
                                    // or without the key stays in "nopack".
                                    if (lChildren[i].ContentNode[lEnumKey].Value == kvp.Value) {
                                        lFinded = true;
                                        lResult[kvp.Key].Add(lChildren[i]);
                                        break;
                                    }
                                }
                                if (!lFinded) lResult["nopack"].Add(lChildren[i]);
                            } else {
                                lResult["nopack"].Add(lChildren[i]);
                            }
                        }
                    }
                    break;
                case "string":
                    string lStringKey = "";
                    if (CurrentData.JSONNode["pack_mode"]["key"] != null) {
                        lStringKey = CurrentData.JSONNode["pack_mode"]["key"].Value;
                    }
                    if (string.IsNullOrEmpty(lStringKey)) break;
                    lResult["nopack"].Clear();
                    for (int i = 0; i < lChildren.Count; i++) {
                        if (lChildren[i].ContentNode[lStringKey] != null) {
                            // One group per distinct value, created the first time it appears in
                            // sorted order. A value equal to "nopack" joins the unpacked group.
                            if (!lResult.ContainsKey(lChildren[i].ContentNode[lStringKey])) {
                                lResult.Add(lChildren[i].ContentNode[lStringKey].Value, new List<DataNode>());
                            }
                            lResult[lChildren[i].ContentNode[lStringKey].Value].Add(lChildren[i]);
                        } else {
                            lResult["nopack"].Add(lChildren[i]);
                        }
                    }
                    break;
                case "duration":
                case "duree":
                    lResult["nopack"].Clear();
                    // Defaults to the "duration" content field when pack_mode has no key.
                    string lDureeKey = "duration";
                    if (CurrentData.JSONNode["pack_mode"]["key"] != null) {
                        lDureeKey = CurrentData.JSONNode["pack_mode"]["key"].Value;
                    }
                    // All four groups are always created in this order, and each one gets its
                    // separator whenever it holds nodes.
                    for (int i = 0; i < mDureeSeparator.Length; i++) {
                        lResult.Add(mDureeSeparator[i], new List<DataNode>());
                    }
                    for (int i = 0; i < lChildren.Count; i++) {
                        if (lChildren[i].ContentNode[lDureeKey] != null) {
                            // The bounds are inclusive: 120 goes into the first group and 121 into
                            // the second. A string that parses to 0 also lands in the first group.
                            int lTempDuree = ConvertDurationInMinutes((string)lChildren[i].ContentNode[lDureeKey]);
                            if (lTempDuree <= 120) {
                                lResult[mDureeSeparator[0]].Add(lChildren[i]);
                            }
                            else if (lTempDuree <= 240) {
                                lResult[mDureeSeparator[1]].Add(lChildren[i]);
                            } else if (lTempDuree <= 1440) {// si le contenu dure moins d'un jour
                                lResult[mDureeSeparator[2]].Add(lChildren[i]);
                            } else {
                                lResult[mDureeSeparator[3]].Add(lChildren[i]);
                            }
                        } else {
                            lResult["nopack"].Add(lChildren[i]);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        return lResult;
    }

    /// <summary>
    /// Parse the lDureeStr into int in minutes
    /// </summary>
    /// <param name="pDureeStr">Duration string</param>
    /// <returns>Value in minutes</returns>
    private int ConvertDurationInMinutes(string pDureeStr) {
        // A plain integer is read as minutes. "1h30" splits on 'h' into "1" and "30", giving 1 *
        // itemHeight + 30 = 90. "2 jours" takes the first run of digits, giving 2 * 24 *
        // itemHeight = 2880. More than one 'h' or any other text gives 0.
        int lRes = 0;
        int lTmpInt = 0;
        if (!int.TryParse(pDureeStr, out lRes)) {
            if (pDureeStr.Contains("h")) {
                string[] lSplit = pDureeStr.Split('h');
                if (lSplit.Length == 2) {
                    if (int.TryParse(lSplit[0], out lTmpInt)) lRes += lTmpInt * itemHeight;
                    if (int.TryParse(lSplit[1], out lTmpInt)) lRes += lTmpInt;
                }
            } else if (pDureeStr.ToLower().Contains("jour")) {
                if(int.TryParse(Regex.Match(pDureeStr, @"\d+").Value, out lTmpInt)){
                    lRes += lTmpInt * 24 * itemHeight;
                }
            }
        }
        return lRes;
    }

    /// <summary>
    /// Create a MenuItem and return it after and init on it with a (DataNode) SimpleItemMenu
    /// </summary>
    /// <param name="pNode">Node we want to create an item in the menu</param>
    /// <returns>Item created</returns>
    protected virtual IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
    {
        // Reuses a pooled item of the same template whose data was cleared. GetItem also creates
        // this template's stock list, which the Add below relies on.
        IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);
        if (lItem == null) {
            GameObject lMenuObject;
            lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lMenuObject);
            if (lMenuObject.GetComponent<Button>() != null)
            {
                // The listener is added only when the item is created. The closure reads lItem's
                // CurrentData at click time, so it stays right after the item is reused for other
                // data.
                lMenuObject.GetComponent<Button>().onClick.AddListener(() => { OnItemClick(lItem); });
            }
            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }
        // Runs for pooled and new items alike, binding the item to this node.
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
        lItem.RectTr.SetParent(RectTr);
        lItem.RectTr.localScale = Vector3.one;
        mCurrentItems.Add(lItem);
        return lItem;
    }

    /// <summary>
    /// Try an get an IMenu item in the static stock, with the name of the item (built with the url or the simpletext name)
    /// </summary>
    /// <param name="pName">Name of the item</param>
    /// <returns>IMenu instance if an item was available</returns>
    protected IMenu<InfosEnum, InfosEnum> GetItem(string pName) {
        if (!MenuItemStock.ContainsKey(pName)) {
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());
        }
        for (int i = 0; i < MenuItemStock[pName].Count; i++) {
            // An item is free when its CurrentData is null; OnClose clears it when an item is
            // given back.
            if (MenuItemStock[pName][i].CurrentData == null) {
                return MenuItemStock[pName][i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Just for pack mode when the pack is complete(by enum type now)
    /// </summary>
    /// <param name="pName">Name we want to give to the packing separator</param>
    private void CreateSeparator(string pName) {
        // Needs a "Separator" prefab under Resources with an Image and a child Text. Its height is
        // fixed to 40, and it is dark grey unless the style sets colours.
        GameObject lSep = Instantiate(Resources.Load<GameObject>("Separator"));
        lSep.transform.SetParent(transform);
        lSep.transform.localScale = Vector3.one;
        lSep.GetComponent<RectTransform>().sizeDelta = new Vector2(lSep.GetComponent<RectTransform>().sizeDelta.x, 40);
        lSep.GetComponentInChildren<Text>().text = pName;
        lSep.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1f);

        if (_UsedStyle.InfoExist(SimpleListMenuStyle.SeparatorColor))
            lSep.GetComponent<Image>().color = _UsedStyle.GetColor(SimpleListMenuStyle.SeparatorColor);
        if (_UsedStyle.InfoExist(SimpleListMenuStyle.SeparatorTextColor))
            lSep.GetComponentInChildren<Text>().color = _UsedStyle.GetColor(SimpleListMenuStyle.SeparatorTextColor);
    }

    /// <summary>
    /// Callback for click on item. Just navigate to the asked url
    /// </summary>
    /// <param name="pItem">Item cliked</param>
    private void OnItemClick(IMenu<InfosEnum,InfosEnum> pItem)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData.Url);
    }

    /// <summary>
    /// Closing the menu
    /// </summary>
    /// <returns>IEnumerator for unity implementation</returns>
    public virtual IEnumerator OnClose()
    {
        // Stops item creation so no new items are added while closing.
        if (mCreateItemsRoutine != null) StopCoroutine(mCreateItemsRoutine);
        Deselect(CurrentData);

        try
        {
            // The entry exists only if OnOpen ran. The try covers a menu with no ScrollRect above
            // it.
            if (saveScrollPositionByData.ContainsKey(CurrentData))
            {
                saveScrollPositionByData[CurrentData] = GetComponentInParent<ScrollRect>().verticalNormalizedPosition;
            }
        }
        catch { }

        float lStartTime = Time.time;
        float lTime = 0;
        // Slides back to -500 over 0.2 s; Lerp clamps t, so the last frame lands on the end value.
        while (lTime < 1)
        {
            lTime = (Time.time - lStartTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(0, 0), new Vector2(-500, 0), lTime);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(0, 0), new Vector2(-500, 0), lTime);
            yield return null;
        }

        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);

        // Items go back to the static stock: null data marks them free, and they are parked under
        // Trash instead of being destroyed with this menu.
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            StopCoroutine(mCurrentItems[i].OnOpen());
            mCurrentItems[i].CurrentData = null;
            mCurrentItems[i].RectTr.SetParent(BaseApplication.GetInstance().MenuMgr.Trash);
        }
        mCurrentItems.Clear();

        yield return null;

        // The items were reparented first, so destroying this object leaves them alive.
        Destroy(gameObject);
    }

    /// <summary>
    /// Opening the menu
    /// </summary>
    /// <returns>IEnumerator for unity implementation</returns>
    public virtual IEnumerator OnOpen()
    {
        // Items are created while the slide-in animation runs.
        mCreateItemsRoutine = StartCoroutine(CreateAllItems());
        // A value of 1 is the top of a vertical ScrollRect, so the first visit to a data starts at
        // the top.
        if (!saveScrollPositionByData.ContainsKey(CurrentData)) saveScrollPositionByData.Add(CurrentData, 1);

        float lStartTime = Time.time;
        float lTime = 0;
        while (lTime < 1)
        {
            lTime = (Time.time - lStartTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500, 0), new Vector2(0, 0), lTime);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500, 0), new Vector2(0, 0), lTime);
            // The layout is rebuilt each frame so the saved position applies to the content height
            // as it grows.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr.parent as RectTransform);
            try
            {
              GetComponentInParent<ScrollRect>().verticalNormalizedPosition = saveScrollPositionByData[CurrentData];
            }
            catch { }
           yield return null;
        }

        // Keeps reapplying the position while items are still being added, since each new item
        // changes what the normalised value points at.
        while (!mItemCreated) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr.parent as RectTransform);
            try
            {
                GetComponentInParent<ScrollRect>().verticalNormalizedPosition = saveScrollPositionByData[CurrentData];
            }
            catch { }
            yield return null;
        }

        RectTr.offsetMin = new Vector2(0, 0);
        RectTr.offsetMax = new Vector2(0, 0);

        LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr.parent as RectTransform);

        try
        {
            GetComponentInParent<ScrollRect>().verticalNormalizedPosition = saveScrollPositionByData[CurrentData];
        }
        catch { }
    }

    /// <summary>
    /// Creates and opens the item of a data while counting the items being opened
    /// </summary>
    /// <param name="lRp">Data of the item to create</param>
    /// <returns>IEnumerator for unity implementation</returns>
    private IEnumerator Count(DataNode lRp) {
        // The item is registered before its OnOpen runs, so Select can find it while it opens.
        openItemCount++;
        mCurrentItemsByData.Add(lRp, CreateItem(lRp));
        yield return StartCoroutine(mCurrentItemsByData[lRp].OnOpen());
        openItemCount--;
    }

    /// <summary>
    /// Select the item based on its DataNode
    /// </summary>
    /// <param name="pNode">item we want to select</param>
    public virtual void Select(DataNode pNode)
    {
        // A node with no item in this menu is ignored.
        if (mCurrentItemsByData.ContainsKey(pNode)) {
            IMenu<InfosEnum, InfosEnum> lCurrentItem = mCurrentItemsByData[pNode];
            IMenu<InfosEnum, InfosEnum> lNext = null;
            for (int i = 0; i < mCurrentItems.Count; i++)
            {
                if (mCurrentItems[i] == lCurrentItem)
                {
                    lNext = mCurrentItems[i];
                }
                else
                {
                    mCurrentItems[i].Deselect(pNode);
                }
            }
            if (lNext != null)
            {
                lNext.Select(pNode);
            }

            if (lCurrentItem != null)
            {
                // The layout is rebuilt first so the item position and the content size are
                // current before the scroll value is computed.
                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
                LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<ScrollRect>().GetComponent<RectTransform>());

                try
                {
                    float listHeigth = (GetComponentInParent<ScrollRect>().transform as RectTransform).rect.size.y;
                    float posY = lCurrentItem.RectTr.anchoredPosition.y;
                    float itemHeigth = lCurrentItem.RectTr.rect.size.y * 4;
                    float ContentHeigth = RectTr.rect.size.y;
                    float OverSize = RectTr.rect.size.y - listHeigth;
                    float lPos = ContentHeigth + posY - listHeigth + itemHeigth/2;
                    GetComponentInParent<ScrollRect>().verticalNormalizedPosition = lPos / OverSize;
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Deselect currently selected item(s)
    /// </summary>
    /// <param name="pNode">item we want to deselect</param>
    public void Deselect(DataNode pNode)
    {
        // pNode is not used; every item is deselected with its own data.
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            mCurrentItems[i].Deselect(mCurrentItems[i].CurrentData);
        }
    }

    /// <summary>
    /// is(or are) item(s) has to be selected
    /// </summary>
    public bool IsSelected { get; set; }
}
