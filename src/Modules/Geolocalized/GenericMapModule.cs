/*
 * Manages the map objects of one type T through the generic module interface. Setup creates a game
 * object for each node whose map object is a T, parents it under the module and indexes it by
 * node, then hides them all. Show, Hide, Select and Unselect act only on indexed nodes and return
 * false for any other, so callers can pass nodes that belong to other modules.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class GenericMapModule<T> : AMapModule where T : MapObject
{
    /// <summary>
    /// Snapshot of the created objects, taken at the end of Setup.
    /// </summary>
    protected GameObject[] gameObjects = new GameObject[0];
    /// <summary>
    /// Node to created object. Add throws if pNodes holds the same node twice.
    /// </summary>
    protected Dictionary<DataNode, GameObject> mAllObjects = new Dictionary<DataNode, GameObject>();

    public override IEnumerator Setup(Style pStyle, List<DataNode> pNodes, string pLanguage = "fr")
    {
        ICoordinatesSystem lCoordSystem = BaseApplication.GetInstance().CoordSystem;
        IWorldManager lWorldMgr = BaseApplication.GetInstance().WorldMng;

        for (int i = 0; i < pNodes.Count; i++)
        {
            T lMapObject = pNodes[i].MapObject as T;
            if (lMapObject == null)
            {
                continue;
            }

            // Positions are projected onto the terrain before CreateGameObject, so each object is
            // built at ground level.
            lMapObject.WorldCoordinates = lWorldMgr.VerticalProjectPositionsOnTerrain(lCoordSystem.GPSToWorld(lMapObject.GPSCoord));
            GameObject lGO = lMapObject.CreateGameObject(this, pLanguage);
            lGO.transform.SetParent(transform);
            mAllObjects.Add(pNodes[i], lGO);
            // Each object starts in the default mode.
            Unselect(pNodes[i]);
            // One object per frame, spreading creation over several frames.
            yield return null;
        }

        gameObjects = mAllObjects.Values.ToArray();
        // Everything stays hidden until it is shown.
        HideAll();
    }

    public override bool SetMode(int pMode)
    {
        // Modes are not supported by this module.
        return false;
    }

    public override bool Select(DataNode pNode)
    {
        if (!mAllObjects.ContainsKey(pNode))
        {
            return false;
        }
        pNode.MapObject.SetMode(MapObject.Mode.Selected);
        return true;
    }

    public override bool Unselect(DataNode pNode)
    {
        if (!mAllObjects.ContainsKey(pNode))
        {
            return false;
        }
        pNode.MapObject.SetMode(MapObject.Mode.Default);
        return true;
    }

    public override bool Show(DataNode pNode)
    {
        if (!mAllObjects.ContainsKey(pNode))
        {
            return false;
        }
        mAllObjects[pNode].SetActive(true);
        return true;
    }

    public override bool Hide(DataNode pNode)
    {
        if (!mAllObjects.ContainsKey(pNode))
        {
            return false;
        }
        mAllObjects[pNode].SetActive(false);
        return true;
    }

    public override bool ShowAll(List<DataNode> pAllNode = null)
    {
        // A null list means every indexed node; nodes that are not indexed are skipped because
        // Show returns false for them.
        foreach (DataNode lNode in pAllNode ?? mAllObjects.Keys.ToList())
        {
            Show(lNode);
        }
        return true;
    }

    public override bool HideAll(List<DataNode> pAllNode = null)
    {
        foreach (DataNode lNode in pAllNode ?? mAllObjects.Keys.ToList())
        {
            Hide(lNode);
        }
        return true;
    }

    public override bool HideAllExcept(List<DataNode> pAllNode)
    {
        // Nodes in the list keep their current state; they are not shown.
        foreach (DataNode lNode in mAllObjects.Keys.Except(pAllNode))
        {
            Hide(lNode);
        }
        return true;
    }
}
