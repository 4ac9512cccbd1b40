/*
 * A circuit sheet built on the hiking sheet. The style and data classes only file the inherited
 * keys under "FicheCircuit". Init creates one menu item under "POIContent" for each child node and
 * shows each child's map object through its module. OnClose closes the items one after another,
 * then the sheet itself, then hides the children's map objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FicheCircuitStyle : FicheRandoStyle
{
	public override string GetRefClassName()
	{
		return "FicheCircuit";
	}

	public FicheCircuitStyle(string name, InfosType type, string desc) : base(name, type, desc)
	{

	}
}

public class FicheCircuitData : FicheRandoData
{
	public override string GetRefClassName()
	{
		return "FicheCircuit";
	}

	public FicheCircuitData(string name, InfosType type, string desc) : base(name, type, desc)
	{

	}
}

public class FicheCircuit : FicheRando, IMenu<FicheCircuitStyle,FicheCircuitData>
{
	private RectTransform menuPart;
	private Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>> mMenusByData;
	private List<IMenu<InfosEnum, InfosEnum>> mItems;
	public override void Init(DataNode pData, Transform pParent, Style pStyle)
	{
        // The same-node guard keeps a repeated Init from building the items twice.
        if(pData == CurrentData)
        {
            return;
        }

		base.Init(pData, pParent, pStyle);
		menuPart = transform.Find("POIContent").GetComponent<RectTransform>();

		mItems = new List<IMenu<InfosEnum, InfosEnum>>();
		mMenusByData = new Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>>();

		for (int i = 0; i < CurrentData.Children.Count; i++)
		{
			DataNode lData = CurrentData.Children[i];
			IMenu<InfosEnum, InfosEnum> menu = CreateItem(lData);

			if (menu != null)
			{
				// Dictionary.Add throws if the same DataNode appears twice among the children.
				mMenusByData.Add(lData, menu);
			}

			// A child's map object is shown only when both it and its RefModule exist.
			if (lData.MapObject != null)
			{
				if (lData.MapObject.RefModule != null)
				{
					lData.MapObject.RefModule.Show(lData);
				}
			}
		}
	}

	protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
	{
		GameObject go;
		IMenu<InfosEnum, InfosEnum> lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out go);

		// When no object was created, the child gets no item and is left out of mItems and
		// mMenusByData.
		if (go == null)
		{
			return null;
		}

		if (go.GetComponent<Button>() != null)
		{
            // Only templates that carry a Button get a click listener; it captures this item so a
            // click navigates to its own node.
            go.GetComponent<Button>().onClick.AddListener(() => { OnItemClick(lItem); });
		}

		lItem.Init(pNode, menuPart, pNode.Behaviour.MenuItemStyle);
		go.transform.SetParent(menuPart);
		go.transform.localScale = Vector3.one;
		// After the item's own Init, its height is forced to 60 whatever the item set.
		lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

		mItems.Add(lItem);


		return lItem;
	}

	private void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
	{
		BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData);
	}

	/// <summary>
	/// A nested IEnumerator in a Unity coroutine finishes before the next line, so each item's
	/// close animation ends before the next one starts. Errors while hiding, such as a child
	/// without a map object, are caught so the other children are still hidden.
	/// </summary>
	public override IEnumerator OnClose()
	{
		for (int i = 0; i < mItems.Count; i++)
		{
			yield return mItems[i].OnClose();
		}

		yield return base.OnClose();

		for (int i = 0; i < CurrentData.Children.Count; i++)
		{
			try
			{
				CurrentData.Children[i].MapObject.Hide();
			}
			catch
			{
				
			}
		}
	}
}
