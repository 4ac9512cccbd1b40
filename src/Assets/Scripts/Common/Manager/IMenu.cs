/*
 * Contract for a menu bound to a DataNode: it is initialised with a parent and style, opened and
 * closed as coroutines, and told which node is selected or deselected.
 */
using System.Collections;
using UnityEngine;

public interface IMenu<out TStyle, out TData>
{
	DataNode CurrentData { get; set; }
	RectTransform RectTr { get; }
	bool IsPopup { get; }
	bool IsSelected { get; set; }

	void Init(DataNode pData, Transform pParent, Style pStyle);
	IEnumerator OnOpen();
	IEnumerator OnClose();
	void Select(DataNode pNode);
	void Deselect(DataNode pNode);
}
