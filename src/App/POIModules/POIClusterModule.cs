using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Module POI qui regroupe en un billboard, portant leur nombre, les POI trop proches à l'écran.
/// </summary>
public class POIClusterModule : POIModule
{
    //hiérarchie des POI (regroupement agglomératif sur leurs positions)
    private ClusterHierarchy<DataNode> clusters;

    //billboards des regroupements, réutilisés d'une frame à l'autre
    private List<GameObject> clusterBillboards = new List<GameObject>();

    //largeur d'un billboard de POI
    private float billboardWidth;

    public override IEnumerator Setup(Style pStyle, List<DataNode> pNodes, string pLanguage = "fr")
    {
        yield return StartCoroutine(base.Setup(pStyle, pNodes, pLanguage));

        //Les POI multiples ont plusieurs positions : ils ne sont pas regroupés
        DataNode[] lPoints = poiData.Where(n => !(n.MapObject is MultiPoint)).ToArray();
        if (lPoints.Length == 0)
            yield break;

        billboardWidth = Resources.Load<GameObject>("billPOI").GetComponent<BoxCollider>().size.x;
        Vector3[] lPositions = lPoints.Select(n => n.MapObject.gameObject.transform.position).ToArray();
        DistanceMatrix lMatrix = new DistanceMatrix(lPositions.Select(p => p.x).ToArray(), lPositions.Select(p => p.y).ToArray(), lPositions.Select(p => p.z).ToArray());
        clusters = new ClusterHierarchy<DataNode>(lPoints);
        yield return StartCoroutine(clusters.BuildFromDistanceMatrixAndDataArray(lMatrix, lPoints, LoadingManager.SetSecondCompletion));
    }

    /// <summary>
    /// Après l'orientation des POI (POIModule.Update) : un billboard par plus haut regroupement
    /// dont les enfants sont plus proches à l'écran qu'un billboard, ses POI cachés.
    /// </summary>
    void LateUpdate()
    {
        int lUsed = 0;
        if (clusters != null && clusters.isDone)
        {
            clusters.ResetClustersStates();
            for (int i = 0; i < (clusters.nodes.Length + 1) / 2; i++)
            {
                if (clusters.nodes[i].data.MapObject.Show3D)
                {
                    for (Cluster<DataNode> c = clusters.nodes[i]; c != null; c = c.parent)
                        c.activeDescendantLeavesCounter++;
                }
            }
            ShowClusters(clusters.nodes[clusters.nodes.Length - 1], ref lUsed);
        }

        for (int i = lUsed; i < clusterBillboards.Count; i++)
            clusterBillboards[i].SetActive(false);
    }

    void ShowClusters(Cluster<DataNode> pCluster, ref int pUsed)
    {
        if (pCluster.IsLeaf() || pCluster.activeDescendantLeavesCounter == 0)
            return;

        if (pCluster.firstChild.activeDescendantLeavesCounter > 0 && pCluster.secondChild.activeDescendantLeavesCounter > 0)
        {
            Vector3 lPosition = new Vector3(pCluster.x, pCluster.y, pCluster.z);
            Vector2 lFirst = cam.WorldToScreenPoint(new Vector3(pCluster.firstChild.x, pCluster.firstChild.y, pCluster.firstChild.z));
            Vector2 lSecond = cam.WorldToScreenPoint(new Vector3(pCluster.secondChild.x, pCluster.secondChild.y, pCluster.secondChild.z));
            if ((lFirst - lSecond).magnitude < Mathf.Min(PixelsFor44Units(lPosition), 11f) * billboardWidth / 44f)
            {
                ShowCluster(pCluster, lPosition, pUsed++);
                return;
            }
        }
        ShowClusters(pCluster.firstChild, ref pUsed);
        ShowClusters(pCluster.secondChild, ref pUsed);
    }

    void ShowCluster(Cluster<DataNode> pCluster, Vector3 pPosition, int pIndex)
    {
        if (pIndex == clusterBillboards.Count)
            clusterBillboards.Add(Instantiate(Resources.Load<GameObject>("Cluster"), transform));

        GameObject lGO = clusterBillboards[pIndex];
        List<Vector3> lMembers = new List<Vector3>();
        HideMembers(pCluster, lMembers);
        lGO.GetComponent<ClusterClick>().members = lMembers;
        lGO.GetComponentInChildren<TextMeshPro>(true).text = pCluster.activeDescendantLeavesCounter.ToString();
        lGO.transform.position = pPosition;
        lGO.transform.localScale = Vector3.one / Mathf.Max(PixelsFor44Units(pPosition) / 11f, 1);
        lGO.SetActive(true);
    }

    void HideMembers(Cluster<DataNode> pCluster, List<Vector3> pMembers)
    {
        if (!pCluster.IsLeaf())
        {
            HideMembers(pCluster.firstChild, pMembers);
            HideMembers(pCluster.secondChild, pMembers);
        }
        else if (pCluster.data.MapObject.Show3D)
        {
            pMembers.Add(pCluster.data.MapObject.gameObject.transform.position);
            pCluster.data.MapObject.gameObject.SetActive(false);
        }
    }

    //taille à l'écran de 44 unités à cette position (les billboards en montrent au plus 11 px)
    float PixelsFor44Units(Vector3 pPosition)
    {
        return (cam.WorldToScreenPoint(pPosition + cam.transform.right * 44) - cam.WorldToScreenPoint(pPosition)).magnitude;
    }
}
