/*
 * Builds the first selection screen as a grid of buttons. Init collects the "departement" node
 * followed by every child of the "drarimex_offices" node, and for each it builds an item from the
 * node's template. It reuses a pooled item when one is free, then places it under the "GridButton"
 * child. Clicking an item navigates the menu manager to that item's data URL. The pool is a static
 * dictionary keyed by template name, and an item counts as free when its CurrentData is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DrarimexFirstMenuSelectionStyle : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }
    public override String GetRefClassName() { return "DrarimexFirstMenuSelection"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexFirstMenuSelectionStyle(String name, InfosType type, String desc) : base(name, type, desc) { }
}

public class DrarimexFirstMenuSelectionData : InfosEnum
{
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override String GetRefClassName() { return "DrarimexFirstMenuSelection"; }
    public override MenuType GetMenuType() { return MenuType.Main; }
    public DrarimexFirstMenuSelectionData(String name, InfosType type, String desc) : base(name, type, desc) { }
}

public class DrarimexFirstMenuSelection : MonoBehaviour, IMenu<DrarimexFirstMenuSelectionStyle, DrarimexFirstMenuSelectionData>
{
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();

    /// <summary>
    /// Static, so the pool is shared by every instance of this class, but kept apart from the pool
    /// of the same name in DrarimexMenuList.
    /// </summary>
    private static Dictionary<String, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    #region IMENU METHODES

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        // Zeroing both offsets makes the rect cover exactly its anchor area inside the new parent.
        RectTr.offsetMax = RectTr.offsetMin = Vector2.zero;

        List<DataNode> lChildren = new List<DataNode>();
        // Added without a null check, unlike the offices node, so CreateItem needs this node to
        // exist because it reads its Behaviour.
        lChildren.Add(DataManager.GetInstance().GetNode("departement"));
        DataNode lDrarimexOffices = DataManager.GetInstance().GetNode("drarimex_offices");
        // When "drarimex_offices" is missing, the grid holds only the department entry.
        if(lDrarimexOffices != null)
        {
            lChildren.AddRange(lDrarimexOffices.Children);
        }

        for (int i = 0; i < lChildren.Count; i++)
        {
            mCurrentItems.Add(CreateItem(lChildren[i]));
        }
    }

    private void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
    {
        // Navigation uses the clicked item's current data, so a reused item goes to whatever node
        // it was last initialised with.
        String lUrl = pItem.CurrentData.Url;
        BaseApplication.GetInstance().MenuMgr.NavigateTo(lUrl);
    }

    /// <summary>
    /// Create a new item from a template
    /// </summary>
    protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
    {
        // GetItem also creates the empty list for this template name, so the later Add into
        // MenuItemStock finds the key.
        IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);
        if (lItem == null)
        {
            GameObject lItemGO;
            lItem = Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lItemGO) as IMenu<InfosEnum, InfosEnum>;
            if (lItemGO.GetComponent<Button>() != null)
            {
                // The listener is attached only when the object is first built; a reused item
                // keeps the one added by the menu instance that built it.
                lItemGO.GetComponent<Button>().onClick.AddListener(() => { OnItemClick(lItem); });
            }

            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }
        // Initialised with no parent, then moved under "GridButton" and given a scale of one,
        // because reparenting can leave a scale other than one.
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
        lItem.RectTr.SetParent(RectTr.Find("GridButton"));
        lItem.RectTr.localScale = Vector3.one;

        mCurrentItems.Add(lItem);
        return lItem;
    }

    /// <summary>
    /// Returns the first pooled item of this template whose CurrentData is null, or null when every
    /// pooled item is in use or the pool is new.
    /// </summary>
    protected IMenu<InfosEnum, InfosEnum> GetItem(String pName)
    {
        if (!MenuItemStock.ContainsKey(pName))
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());

        for (int i = 0; i < MenuItemStock[pName].Count; i++)
        {
            if (MenuItemStock[pName][i].CurrentData == null)
            {
                return MenuItemStock[pName][i];
            }
        }
        return null;
    }

    #endregion

    #region IN OUT IMENU

    public IEnumerator OnOpen()
    {
        // Same fade as OnClose except for the target alpha, 1 here and 0 there.
        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 1, false, 0);
        yield return lAnim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(RectTr, 0.3f, 0, false, 0);
        yield return lAnim.DoAnimation();

        // Destruction runs only after the fade-out finishes, and any exception it throws is
        // swallowed.
        try { Destroy(gameObject); }
        catch (Exception) { }
    }

    public void Select(DataNode pNode)
    {
        // Do nothing
    }

    public void Deselect(DataNode pNode)
    {
        // Do nothing
    }

    #endregion
}
