/*
 * Owns the game objects built for Track map objects and switches them between selected and
 * unselected modes and between visible and hidden. Setup is a coroutine that builds one object per
 * Track node and parents it under this module. It records each object in mAllTracks, puts it in
 * mode 0, updates the loading bar and yields a frame before the next one. When all are built it
 * hides them. The show and hide methods only act on nodes recorded in that dictionary, so they
 * need Setup to have created it first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrackModule : AMapModule
{
    public Dictionary<DataNode, GameObject> mAllTracks;

    public override bool Select (DataNode pNode)
	{
        // Nodes whose map object is not a Track are ignored, yet true is still returned.
        if (pNode.MapObject is Track)
        {
            pNode.MapObject.SetMode(1);
        }

        return true;
    }

    public override bool UnselectAll (List<DataNode> pAllNode = null){
        base.UnselectAll (pAllNode);

        // Only the no-argument form walks every built track; with a list, just the base call runs.
        if (pAllNode == null) {
            foreach (var lNode in this.mAllTracks.Keys)
            {
                this.Unselect(lNode);
            }
        }

        return true;
    }
    public override bool Unselect (DataNode pNode)
	{
        pNode.MapObject.SetMode(0);
        return true;
    }

    public override bool SetMode (int pMode)
	{
		return false;
	}

	public override IEnumerator Setup (Style pStyle, List<DataNode> pNodes, string pLanguage = "fr")
	{
        this.mAllTracks = new Dictionary<DataNode, GameObject>();

        // Initialisation de la barre de chargement
        LoadingManager.SetSecondCompletion(0f);

        // Progress uses the index among all nodes, so with 10 nodes the fifth gives 0.4 and the
        // bar never reaches 1 inside this loop.
        for (int i = 0; i < pNodes.Count; i++)
        {
            if (pNodes[i].MapObject != null && pNodes[i].MapObject is Track)
            {
                var lGameObject = (pNodes[i].MapObject as Track).CreateGameObject(this, pLanguage);

                lGameObject.transform.SetParent(this.transform);
                this.mAllTracks.Add(pNodes[i], lGameObject);               
                this.Unselect(pNodes[i]);

                // Mise a jour de la barre de chargement
                LoadingManager.SetSecondCompletion((float)i / (float)pNodes.Count);
                // On attend 1 frame 
                yield return null;
            }
        }
        this.HideAll();
    }

    public override bool Show (DataNode pNode)
	{
        if (this.mAllTracks.ContainsKey(pNode))
        {
            this.mAllTracks[pNode].SetActive(true);
            return true;
        }
        return false;
    }

    public override bool Hide (DataNode pNode)
	{
        if (this.mAllTracks.ContainsKey(pNode))
        {
            // A node whose function data sets always_display to true is never hidden by any of the
            // hide methods; a missing key counts as false.
            if (pNode.FunctionNode["always_display"] == null || !pNode.FunctionNode["always_display"].AsBool)
            {
                this.mAllTracks[pNode].SetActive(false);
                return true;
            }
        }
        return false;
    }

	public override bool HideAll (List<DataNode> pAllNode = null)
	{
        var lAllTrack = pAllNode;
        if (pAllNode == null)
        {
            lAllTrack = this.mAllTracks.Keys.ToList<DataNode>();
        }

        foreach (var lNode in lAllTrack)
        {
            this.Hide(lNode);
        }
        return true;
    }

	public override bool HideAllExcept (List<DataNode> pAllNode)
	{
        // Nodes in the list are left as they are, not shown.
        foreach (var lNode in this.mAllTracks.Keys.Except(pAllNode))
        {
            this.Hide(lNode);
        }
        return true;
    }

    public override bool ShowAll(List<DataNode> pAllNode = null)
    {
        var lAllTrack = pAllNode;
        if (pAllNode == null)
        {
            lAllTrack = this.mAllTracks.Keys.ToList<DataNode>();
        }

        foreach (var lNode in lAllTrack)
        {
            this.Show(lNode);
        }
        return true;
    }
}
