/*
 * Shows and hides the map objects of DataNode trees, either one node at a time through its
 * MapObject or in bulk through the map modules that BaseApplication.GetModule finds. Nodes can be
 * registered under named groups. Any show or hide call made with a group id skips the nodes of
 * every other group, and a call with no id skips all grouped nodes. ShowAll and HideAll pass null
 * to the modules, while HideGroup passes the group's node list.
 */
using System.Collections.Generic;

public class Displayer3D
{
    /// <summary>
    /// Group id, then nodes; a list may hold the same node more than once.
    /// </summary>
    Dictionary<string, List<DataNode>> mDataByGroup = new Dictionary<string, List<DataNode>>();
    /// <summary>
    /// Calls ShowAll(null) on each of seven module types that GetModule finds; missing modules are
    /// skipped.
    /// </summary>
    public void ShowAll()
    {
        POIModule poiModule;

        if (BaseApplication.GetModule<POIModule>(out poiModule))
        {
            poiModule.ShowAll(null);
        }

        ZoneModule zoneModule;

        if (BaseApplication.GetModule<ZoneModule>(out zoneModule))
        {
            zoneModule.ShowAll(null);
        }

        TrackModule trackModule;

        if (BaseApplication.GetModule<TrackModule>(out trackModule))
        {
            trackModule.ShowAll(null);
        }

        Object3DModule object3D;

        if (BaseApplication.GetModule<Object3DModule>(out object3D))
        {
            object3D.ShowAll(null);
        }

        DirectionModule direction;

        if (BaseApplication.GetModule<DirectionModule>(out direction))
        {
            direction.ShowAll(null);
        }
        
        StopPointModule stopPoint;

        if (BaseApplication.GetModule<StopPointModule>(out stopPoint))
        {
            stopPoint.ShowAll(null);
        }

        StopAreaModule stopArea;

        if (BaseApplication.GetModule<StopAreaModule>(out stopArea))
        {
            stopArea.ShowAll(null);
        }
    }

    /// <summary>
    /// Shows each listed node alone, without its children, skipping nodes of other groups; the
    /// ignore list is computed once for the whole batch.
    /// </summary>
    public void ShowData(List<DataNode> pNodes, string id = null)
    {
        System.Collections.Generic.List<DataNode> lIgnoreData = GetIgnoreData(id);

        for (int i = 0; i < pNodes.Count; ++i)
        {
            if (!lIgnoreData.Contains(pNodes[i]))
            {
                ShowData(pNodes[i], false, false, id);
            }
        }
    }

    /// <summary>
    /// With hideOther, every module is hidden first. With showChildren, the walk descends the
    /// subtree, leaving out any child whose id is in its parent's IgnoreDisplay3DChildren, together
    /// with that child's subtree. A node without a MapObject is not shown, but its children still
    /// are.
    /// </summary>
    public void ShowData(DataNode pNode, bool showChildren = false, bool hideOther = false, string id = null)
    {
        if (GetIgnoreData(id).Contains(pNode))
        {
            return;
        }

        if (hideOther) HideAll();

        // Affichage de le node courant
        if (pNode.MapObject != null)
        {
            pNode.MapObject.Show();
        }
        if (showChildren)
        {
            for (int i = 0; i < pNode.Children.Count; ++i)
            {
                if (!pNode.IgnoreDisplay3DChildren.Contains(pNode.Children[i].Id))
                {
                    ShowData(pNode.Children[i], true, false, id);
                }
            }
        }
    }

    /// <summary>
    /// Same walk as ShowData, but it collects only nodes that have a MapObject and ignores groups.
    /// Example: a root without a map object and two mapped children yields those two children.
    /// </summary>
    public List<DataNode> GetShowData(DataNode pNode, bool showChildren = false )
    {
        var result = new List<DataNode>();
        // Affichage de le node courant
        if (pNode.MapObject != null)
        {
            result.Add(pNode);
        }
        if (showChildren)
        {
            for (int i = 0; i < pNode.Children.Count; ++i)
            {
                if (!pNode.IgnoreDisplay3DChildren.Contains(pNode.Children[i].Id))
                {
                    result.AddRange(GetShowData(pNode.Children[i], true));
                }
            }
        }
        return result;
    }

    public void HideAll()
    {
        POIModule poiModule;

        if (BaseApplication.GetModule<POIModule>(out poiModule))
        {
            poiModule.HideAll(null);
        }

        ZoneModule zoneModule;

        if (BaseApplication.GetModule<ZoneModule>(out zoneModule))
        {
            zoneModule.HideAll(null);
        }

        TrackModule trackModule;

        if (BaseApplication.GetModule<TrackModule>(out trackModule))
        {
            trackModule.HideAll(null);
        }

        Object3DModule object3D;

        if (BaseApplication.GetModule<Object3DModule>(out object3D))
        {
            object3D.HideAll(null);
        }

        DirectionModule direction;

        if (BaseApplication.GetModule<DirectionModule>(out direction))
        {
            direction.HideAll(null);
        }

        StopPointModule stopPoint;

        if (BaseApplication.GetModule<StopPointModule>(out stopPoint))
        {
            stopPoint.HideAll(null);
        }

        StopAreaModule stopArea;

        if (BaseApplication.GetModule<StopAreaModule>(out stopArea))
        {
            stopArea.HideAll(null);
        }
    }

    /// <summary>
    /// An unknown group id does nothing; otherwise each module hides the group's nodes.
    /// </summary>
    public void HideGroup(string id)
    {
        if (!mDataByGroup.ContainsKey(id))
        {
            return;
        }
        var data = mDataByGroup[id];
        POIModule poiModule;
        if (BaseApplication.GetModule<POIModule>(out poiModule))
        {
            poiModule.HideAll(data);
        }

        ZoneModule zoneModule;

        if (BaseApplication.GetModule<ZoneModule>(out zoneModule))
        {
            zoneModule.HideAll(data);
        }

        TrackModule trackModule;

        if (BaseApplication.GetModule<TrackModule>(out trackModule))
        {
            trackModule.HideAll(data);
        }

        Object3DModule object3D;

        if (BaseApplication.GetModule<Object3DModule>(out object3D))
        {
            object3D.HideAll(data);
        }

        DirectionModule direction;

        if (BaseApplication.GetModule<DirectionModule>(out direction))
        {
            direction.HideAll(data);
        }

        StopPointModule stopPoint;

        if (BaseApplication.GetModule<StopPointModule>(out stopPoint))
        {
            stopPoint.HideAll(data);
        }

        StopAreaModule stopArea;

        if (BaseApplication.GetModule<StopAreaModule>(out stopArea))
        {
            stopArea.HideAll(data);
        }
    }

    public void HideData(List<DataNode> pNodes, string id = null)
    {
        System.Collections.Generic.List<DataNode> lIgnoreData = GetIgnoreData(id);

        for (int i = 0; i < pNodes.Count; ++i)
        {
            if (!lIgnoreData.Contains(pNodes[i]))
            {
                HideData(pNodes[i], false, id);
            }
        }
    }

    /// <summary>
    /// Unlike ShowData, the recursive hide does not consult IgnoreDisplay3DChildren. A descendant
    /// owned by another group stops the walk on that branch.
    /// </summary>
    public void HideData(DataNode pNode, bool hideChildren = false, string id = null)
    {
        if (GetIgnoreData(id).Contains(pNode))
        {
            return;
        }

        // Masquage de la node courante
        if (pNode.MapObject != null)
        {
            pNode.MapObject.Hide();
        }

        if (hideChildren)
        {
            for (int i = 0; i < pNode.Children.Count; ++i)
            {
                HideData(pNode.Children[i], true, id);
            }
        }
    }

    /// <summary>
    /// Appends other groups' nodes to the caller's toShow list itself, so those nodes are spared
    /// too and the caller's list grows. Only the POI, zone, track and 3D-object modules are asked.
    /// </summary>
    public void HideAllExcept(List<DataNode> toShow, string id = null)
    {
        toShow.AddRange(GetIgnoreData(id));
        POIModule poiModule;

        if (BaseApplication.GetModule<POIModule>(out poiModule))
        {
            poiModule.HideAllExcept(toShow);
        }

        ZoneModule zoneModule;

        if (BaseApplication.GetModule<ZoneModule>(out zoneModule))
        {
            zoneModule.HideAllExcept(toShow);
        }

        TrackModule trackModule;

        if (BaseApplication.GetModule<TrackModule>(out trackModule))
        {
            trackModule.HideAllExcept(toShow);
        }

        Object3DModule object3D;

        if (BaseApplication.GetModule<Object3DModule>(out object3D))
        {
            object3D.HideAllExcept(toShow);
        }
    }

    /// <summary>
    /// Collects the nodes of every group whose key differs from id; with id null, that is every
    /// grouped node.
    /// </summary>
    List<DataNode> GetIgnoreData(string id = null)
    {
        List<DataNode> result = new List<DataNode>();
        foreach (var key in mDataByGroup.Keys)
        {
            // Si l'id ne correspond pas on ajoute le groupe courant aux données à exclure
            if (key != id)
            {
                result.AddRange(mDataByGroup[key]);
            }
        }
        return result;
    }

    /// <summary>
    /// Creates the list on first use and adds nodes without checking for duplicates.
    /// </summary>
    public void AddGroup(string id, List<DataNode> pNode)
    {
        if (!mDataByGroup.ContainsKey(id))
        {
            mDataByGroup.Add(id, new List<DataNode>());
        }
        mDataByGroup[id].AddRange(pNode);
    }

    /// <summary>
    /// List.Remove drops one occurrence per listed node, e.g. a group holding [n, n] keeps one n
    /// after removing [n]. An emptied group is deleted, and unknown ids are ignored.
    /// </summary>
    public void RemoveGroup(string id, List<DataNode> pNode)
    {
        if (mDataByGroup.ContainsKey(id))
        {
            for (int i = 0; i < pNode.Count; ++i)
            {
                mDataByGroup[id].Remove(pNode[i]);
            }
            if (mDataByGroup[id].Count == 0)
            {
                mDataByGroup.Remove(id);
            }
        }
    }
}
