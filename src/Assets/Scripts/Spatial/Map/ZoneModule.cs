/*
 * Clips every zone outline to the tiles of the world's quadtree and packs the pieces into flat
 * header and data arrays for the world to draw. Setup runs as a coroutine and must finish before
 * anything else is called, because it creates the buffers, tile names and id maps. For each zone
 * it recurses from the root tile, cutting the loops to each tile box, thinning them and adding
 * border segments that close the shape. BuildBufferFromActiveTileSegmentData then writes four ints
 * per active zone per tile and four floats per segment, and passes both arrays to the world. Show,
 * Hide and selection calls edit two id sets and ask the world to update its tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ZoneModule : AMapModule, INodeUpdateListener
{
    /// <summary>
    /// Ids whose segments go into the buffers. Setup puts every zone id in it, and SetZoneSelected
    /// adds every selected id as well.
    /// </summary>
    HashSet<ushort> mActiveZonesIdents = new HashSet<ushort>();
    /// <summary>
    /// Ids written with selection state 1 in the low two bits of header word 3; every other active
    /// zone gets state 2.
    /// </summary>
    HashSet<ushort> mZoneSelected = new HashSet<ushort>();

    /// <summary>
    /// Keyed by quadtree tile name. Each value holds one entry per zone whose bounding box overlaps
    /// that tile. Each entry's listOfSegList stores segments as consecutive point pairs, so a list
    /// of 2k points holds k segments.
    /// </summary>
    public Dictionary<string, List<WindowedZoneData>> perTileSegmentsSoup = null;

    /// <summary>
    /// Entry z is the id given to the z-th zone in Setup. The ids run 0, 1, 2 … in that order.
    /// </summary>
    public ushort[] allZonesIdents = null;

    /// <summary>
    /// Per tile, {index of its first header entry, number of active zones in it}. The index counts
    /// 4-int entries, so the int position is index * 4. It is rebuilt on every buffer build.
    /// </summary>
    Dictionary<string, int[]> perTileHeaderAddress = new Dictionary<string, int[]>();

    /// <summary>
    /// Per id, the two vectors that Geometry.GetCentroidAndMaxRadius returned for the zone outline
    /// after it was projected onto the terrain.
    /// </summary>
    Dictionary<ushort, Vector3[]> perZoneCentroidsAndRadii = new Dictionary<ushort, Vector3[]>();

    /// <summary>
    /// Can map several nodes to one id: Setup adds the twin nodes in other languages under the id
    /// of their French node.
    /// </summary>
    Dictionary<DataNode, ushort> IdByDataNode = new Dictionary<DataNode, ushort>();
    /// <summary>
    /// Holds only the nodes from Setup's main loop, so a lookup by id returns that node and never a
    /// language twin.
    /// </summary>
    Dictionary<ushort, DataNode> DataNodeById = new Dictionary<ushort, DataNode>();

    /// <summary>
    /// Every zone node gathered in Setup. HideAllExcept hides the ones not in the list it is given.
    /// </summary>
    List<DataNode> mAllZones = new List<DataNode>();

    private IWorldManager world;
    private ICoordinatesSystem coordSys;

    /// <summary>
    /// Setup allocates it with room for 64000 floats. At 4 floats per segment that is 16000
    /// segments across all active tiles.
    /// </summary>
    public float[] dataBuffer = null;
    /// <summary>
    /// Setup allocates it with room for 32000 ints. At 4 ints per entry that is 8000 zone-per-tile
    /// entries across all known tiles.
    /// </summary>
    public int[] headersBuffer = null;
    /// <summary>
    /// Ints actually written by the last build: 4 × the total number of active zone entries over
    /// all tiles.
    /// </summary>
    public int headersBufferLen = 0;
    public int dataBufferLen = 0;

    /// <summary>
    /// Tile names in the order Setup first met them. This order fixes the layout of the header
    /// buffer.
    /// </summary>
    string[] tileNames = null;

    bool test = false;

    /// <summary>
    /// Selection through this interface returns success and changes nothing. Selection state is
    /// kept by SetZoneSelected, AddZoneSelected and RemoveZoneSelected.
    /// </summary>
    public override bool Select(DataNode pNode)
    {
        return true;
    }

    public override bool UnselectAll(List<DataNode> pAllNode = null)
    {
        return true;
    }

    public override bool Unselect(DataNode pNode)
    {
        return true;
    }

    public override bool Hide(DataNode pNode)
    {
        // Removes the zone's id from the active set and asks for a tile refresh. A node with no id
        // is logged and skipped.
        SetActiveZone(pNode, false);
        return true;
    }

    public override bool HideAll(List<DataNode> pAllNode = null)
    {
        // Removes every id from Setup and refreshes tiles. The Clear that follows empties the set
        // even of ids that are not in allZonesIdents.
        SetActiveZones(allZonesIdents, false);
        mActiveZonesIdents.Clear();
        return true;
    }

    public override bool HideAllExcept(List<DataNode> pAllNode)
    {
        // Except compares DataNode instances with default equality. Zones in pAllNode are left as
        // they are, not shown, and each hidden zone triggers its own tile refresh.
        foreach(var node in mAllZones.Except<DataNode>(pAllNode))
        {
            Hide(node);
        }
        return true;
    }

    public override bool Show(DataNode pNode)
    {
        SetActiveZone(pNode, true);
        return true;
    }

    public override bool ShowAll(List<DataNode> pAllNode = null)
    {
        // A null list shows every id from Setup in one refresh. A given list shows only the
        // entries whose MapObject is a Zone, with one refresh for each.
        if (pAllNode == null)
        {
            SetActiveZones(allZonesIdents, true);
        }
        else
        {
            for (var i = 0; i < pAllNode.Count; i++)
            {
                if (pAllNode[i].MapObject as Zone != null)
                    Show(pAllNode[i]);
            }
        }
        return true;
    }

    /// <summary>
    /// Accepts any mode and has no effect.
    /// </summary>
    public override bool SetMode(int pMode)
    {
        return true;
    }

    public void SetActiveZone(DataNode pNode, bool add)
    {
        // Wraps the node in a one-element list so the node-to-id lookup and its logging live in a
        // single place.
        List<DataNode> nodes = new List<DataNode>();
        nodes.Add(pNode);
        SetActiveZones(nodes, add);
    }

    public void SetActiveZones(List<DataNode> pNodes, bool add)
    {
        List<ushort> ids = new List<ushort>();
        // Nodes without an id are logged and dropped. The refresh below still happens even when no
        // id is left.
        for(int n=0; n<pNodes.Count; n++)
        {
            if(IdByDataNode.ContainsKey(pNodes[n]))
                ids.Add(IdByDataNode[pNodes[n]]);
            else
                Debug.LogError("IdByDataNode does not contains "+pNodes[n].Url+" => ignoring zone");
        }
        SetActiveZones(ids.ToArray(), add);
    }

    public void SetActiveZones(ushort[] activeZones, bool add)
    {
        // Adding an id that is already present or removing one that is absent leaves the set
        // unchanged. Either way a tile refresh is requested, even for an empty array.
        if (!add)
        {
            for (var i = 0; i < activeZones.Length; i++)
            {
                mActiveZonesIdents.Remove(activeZones[i]);
            }
        }
        else
        {
            for (var i = 0; i < activeZones.Length; i++)
            {
                mActiveZonesIdents.Add(activeZones[i]);
            }
        }

        BaseApplication.GetInstance().WorldMng.ForceUpdateTile();
    }


    /// <summary>
    /// Unknown tiles return 0, which is also the valid start of the first tile. Read it together
    /// with GetNbOfZonesToReadInHeader, which returns 0 for them.
    /// </summary>
    public int GetOffsetOf1stZoneInHeader(string tilename)
    {
        if (perTileHeaderAddress.ContainsKey(tilename))
        {
            return perTileHeaderAddress[tilename][0];
        }
        return 0;
    }

    /// <summary>
    /// Returns 0 both for tiles that hold no active zone and for tiles never seen in Setup.
    /// </summary>
    public int GetNbOfZonesToReadInHeader(string tilename)
    {
        if (perTileHeaderAddress.ContainsKey(tilename))
        {
            return perTileHeaderAddress[tilename][1];
        }
        return 0;
    }

    /// <summary>
    /// The listener entry point: rebuilds both buffers for the given active tiles, in the order
    /// they are listed.
    /// </summary>
    public void UpdateActiveNodes(List<string> activeTiles)
    {
        BuildBufferFromActiveTileSegmentData(activeTiles);
    }

    /// <summary>
    /// With remove false, the ids are merged into the selection whatever append says. With remove
    /// true and append false, the selection becomes exactly these ids. With remove true and append
    /// true, the ids are taken out. AddZoneSelected uses the first form and RemoveZoneSelected the
    /// last.
    /// </summary>
    public void SetZoneSelected(ushort[] zonesToPreview, bool append, bool remove = false)
    {
        if(!remove)
        {
            mZoneSelected.UnionWith(zonesToPreview);
        }
        else
        {
            if(!append)
            {
                mZoneSelected = new HashSet<ushort>(zonesToPreview);
            }
            else
            {
                for (int i = 0; i < zonesToPreview.Length; i++)
                {
                    mZoneSelected.Remove(zonesToPreview[i]);
                }
            }
        }

        // Every selected id also becomes active, so selecting a hidden zone shows it. Deselected
        // ids stay active.
        mActiveZonesIdents.UnionWith(mZoneSelected);
        BaseApplication.GetInstance().WorldMng.ForceUpdateTile();
    }

    public void AddZoneSelected(DataNode pNode)
    {
        // Nodes without an id are ignored without any log.
        if(IdByDataNode.ContainsKey(pNode))
            SetZoneSelected(new ushort[] { IdByDataNode[pNode] }, true);
    }

    public void RemoveZoneSelected(DataNode pNode)
    {
        if (IdByDataNode.ContainsKey(pNode))
            SetZoneSelected(new ushort[] { IdByDataNode[pNode] }, true, true);
    }

    /// <summary>
    /// Runs as a coroutine and yields one frame per zone in each of its two loops. pLanguage is
    /// used only for twin nodes; every node in the main loop gets its game object for "fr".
    /// </summary>
    public override IEnumerator Setup(Style pStyle,
        List<DataNode> pData = null,
        string pLanguage = "fr")
    {
        world = BaseApplication.GetInstance().WorldMng;
        coordSys = BaseApplication.GetInstance().CoordSystem;
        // Fixed capacities. Any later build writes into these same arrays.
        dataBuffer = new float[64000];
        headersBuffer = new int[32000];

        perTileSegmentsSoup = new Dictionary<string, List<WindowedZoneData>>();

        var lZones = DataManager.GetInstance().GetAllNodeByMapObjectType<Zone>().Values;

        List<Zone> zones = new List<Zone>();
        mAllZones = new List<DataNode>();
        foreach (var x in lZones)
        {
            x.MapObject.CreateGameObject(this, "fr");
            zones.Add(x.MapObject as Zone);
            mAllZones.Add(x);
            yield return null;
        }

        // Re-running Setup starts over with every zone active and none selected.
        mActiveZonesIdents = new HashSet<ushort>();
        mZoneSelected = new HashSet<ushort>();
        perZoneCentroidsAndRadii = new Dictionary<ushort, Vector3[]>();

        // Target point count for each clipped polyline piece. See DecimateListOfSegList for how 64
        // turns into a sampling step.
        const int decimation = 64;

        // Ids are given out in order, starting from 0.
        ushort zoneidentNumber = 0;
        allZonesIdents = new ushort[zones.Count];

        IdByDataNode = new Dictionary<DataNode, ushort>();
        DataNodeById = new Dictionary<ushort, DataNode>();

        List<string> tmpTilenames = new List<string>();

        for (var z = 0; z < zones.Count; z++)
        {
            // The style value is used only when present. Otherwise the zone keeps the colorIndex
            // it already had.
            if (zones[z].Data.Behaviour.WorldStyle.InfoExist((InfosEnum)ZoneStyle.colorIndex))
            {
                zones[z].colorIndex = zones[z].Data.Behaviour.WorldStyle.GetInteger(ZoneStyle.colorIndex);
            }

            allZonesIdents[z] = zoneidentNumber;

            float miny = float.MaxValue;
            float maxy = float.MinValue;

            mActiveZonesIdents.Add(zoneidentNumber);

            List<Vector3> fullContourPointsCoords = new List<Vector3>();
            List<List<Vector3>> localZoneMultiLine = zones[z].PointsList;

            for (var i = 0; i < zones[z].PointsList.Count; i++)
            {
                // The terrain-projected points are used only for the centroid and radius. The tile
                // pyramid below is built from the unprojected PointsList.
                Vector3[] localLine = world.VerticalProjectPositionsOnTerrain(localZoneMultiLine[i].ToArray());

                for (var k = 0; k < localLine.Length; k++)
                {
                    var h = localLine[k].y / coordSys.Scale;
                    if (k == 0 && i == 0)
                    {
                        miny = h;
                        maxy = h;
                    }
                    else
                    {
                        miny = Mathf.Min(miny, h);
                        maxy = Mathf.Max(maxy, h);
                    }
                }
                fullContourPointsCoords.AddRange(new List<Vector3>(localLine));
            }

            // Gathers all loops into one point list, so the centroid and radius cover the whole
            // multi-loop outline.
            Vector3[] centroidAndMaxRadius = Geometry.GetCentroidAndMaxRadius(fullContourPointsCoords);
            perZoneCentroidsAndRadii.Add(zoneidentNumber, centroidAndMaxRadius);

            // Starts at root tile "0". The result contains only tiles whose box overlaps the
            // zone's bounding box, with one entry per tile for this zone. A tile's first
            // appearance fixes its place in tileNames.
            foreach (var xx in ComputeLodPyramid("0", localZoneMultiLine, zoneidentNumber, zones[z].colorIndex, decimation))
            {
                string tilename = xx.Key;
                WindowedZoneData winzone = xx.Value;

                if (!perTileSegmentsSoup.ContainsKey(tilename))
                {
                    perTileSegmentsSoup.Add(tilename, new List<WindowedZoneData>());
                    tmpTilenames.Add(tilename);
                }
                perTileSegmentsSoup[tilename].Add(winzone);
            }

            // Both maps use the same id. Add throws if one DataNode appears twice among the zones.
            DataNodeById.Add(zoneidentNumber, zones[z].Data);
            IdByDataNode.Add(zones[z].Data, zoneidentNumber);
            zoneidentNumber++;
            yield return null;
        }
        // Frozen here: later builds walk exactly these tiles, in this order.
        tileNames = tmpTilenames.ToArray();

        // Les zones des autres langues reprennent l'identifiant de leur jumelle française (même id de noeud)
        foreach (var lNode in pData ?? new List<DataNode>())
        {
            DataNode lTwin = DataManager.GetInstance().GetNode(lNode.Id, "fr");
            // Only Zone nodes that are not yet mapped and whose French twin already has an id are
            // mapped. They get no DataNodeById entry.
            if (lNode.MapObject is Zone && !IdByDataNode.ContainsKey(lNode) && lTwin != null && IdByDataNode.ContainsKey(lTwin))
            {
                lNode.MapObject.CreateGameObject(this, pLanguage);
                IdByDataNode.Add(lNode, IdByDataNode[lTwin]);
            }
        }
        // Registers first, then builds once from the tiles already active, so the buffers are
        // filled without waiting for a notification.
        world.RegisterForActiveTilesNotification(this);
        BuildBufferFromActiveTileSegmentData(world.GetActiveTiles());
    }

    /// <summary>
    /// Pass one walks all known tiles and writes a header for each active zone: id, segment offset
    /// 0, segment count, (colorIndex &lt;&lt; 2) | state. Pass two fills offsets and data for the
    /// active tiles only. Example: tile A holds zone 3 (5 segments) and zone 7 (2), tile B holds
    /// zone 7 (4). The map becomes A = {0, 2} and B = {2, 1}. With active tiles A then B, the
    /// offsets are 0, 5 and 7. Headers of inactive tiles keep offset 0.
    /// </summary>
    public int BuildBufferFromActiveTileSegmentData(List<string> activeTiles)
    {
        perTileHeaderAddress.Clear();

        int zoneSegDataOffset = 0;
        int idx = 0;
        for (int t = 0; t < tileNames.Length; t++)
        {
            int correspondingTileZoneCnt = 0;
            for (int zi = 0; zi < perTileSegmentsSoup[tileNames[t]].Count; zi++)
            {
                WindowedZoneData currentZoneToDisplay = perTileSegmentsSoup[tileNames[t]][zi];
                if (mActiveZonesIdents.Contains(currentZoneToDisplay.identNumber))
                {
                    var currentZoneLot = currentZoneToDisplay.listOfSegList;

                    int zoneSegDataCount = 0;

                    for (int l = 0; l < currentZoneLot.Count; l++)
                    {
                        // Count / 2 matches pass two, which steps s by 2 while s < Count - 1. A
                        // trailing odd point is neither counted nor written.
                        zoneSegDataCount += currentZoneLot[l].Count / 2;
                    }

                    {
                        headersBuffer[idx] = currentZoneToDisplay.identNumber;
                        headersBuffer[idx + 1] = 0;
                        headersBuffer[idx + 2] = zoneSegDataCount;

                        // Example: colorIndex 3 gives (3 << 2) | 1 = 13 when selected and (3 << 2)
                        // | 2 = 14 otherwise.
                        int zoneSelected = 0;
                        if(mZoneSelected.Contains(currentZoneToDisplay.identNumber))
                            zoneSelected = 1;
                        else
                            zoneSelected = 2;

                        headersBuffer[idx + 3] = ((int)currentZoneToDisplay.colorIndex << 2) | zoneSelected;//zone index, zone selection state
                        idx += 4;

                        correspondingTileZoneCnt++;
                    }
                }
            }

            // The offset counts header entries, not ints. Pass two multiplies it by 4.
            perTileHeaderAddress.Add(tileNames[t], new int[] { zoneSegDataOffset, correspondingTileZoneCnt });
            zoneSegDataOffset += correspondingTileZoneCnt;

        }
        headersBufferLen = idx;

        // idx now counts floats in dataBuffer, and zoneSegDataOffset counts segments written
        // across all active tiles.
        idx = 0;
        zoneSegDataOffset = 0;
        for (int i=0;i<activeTiles.Count;i++)
        {
            var tilename = activeTiles[i];
            // Active tiles that no zone touches have no entry here and are skipped.
            if (perTileSegmentsSoup.ContainsKey(tilename))
            {
                // headerOffset counts active zones in the same list order as pass one, so entry
                // offsetHeadersBuf + headerOffset is the one pass one wrote for this zone.
                int offsetHeadersBuf = perTileHeaderAddress[tilename][0];
                var currentZoneLots = perTileSegmentsSoup[tilename];
                int headerOffset = 0;
                for (int zi = 0; zi < currentZoneLots.Count; zi++)
                {
                    WindowedZoneData currentZoneToDisplay = currentZoneLots[zi];
                    if (mActiveZonesIdents.Contains(currentZoneToDisplay.identNumber))
                    {
                        // Stored in segments. Multiplying by 4 gives the first float of the zone
                        // in dataBuffer.
                        headersBuffer[offsetHeadersBuf * 4 + headerOffset*4 + 1] = zoneSegDataOffset;

                        int zoneSelected = 0;
                        if (mZoneSelected.Contains(currentZoneToDisplay.identNumber))
                            zoneSelected = 1;
                        else
                            zoneSelected = 2;

                        // Writes the same value as pass one, since both sets are read again here.
                        headersBuffer[offsetHeadersBuf * 4 + headerOffset*4 + 3] = ((int)currentZoneToDisplay.colorIndex << 2) | zoneSelected;//zone index, zone selection state

                        var listsegs = currentZoneToDisplay.listOfSegList;
                        for (int l = 0; l < listsegs.Count; l++)
                        {
                            // Each segment becomes x0, z0, x1, z1. Heights are dropped.
                            for (int s = 0; s < listsegs[l].Count - 1; s += 2)
                            {
                                Vector3 p = listsegs[l][s];
                                dataBuffer[idx] = p.x;
                                dataBuffer[idx + 1] = p.z;
                                p = listsegs[l][s + 1];
                                dataBuffer[idx + 2] = p.x;
                                dataBuffer[idx + 3] = p.z;
                                idx += 4;
                                zoneSegDataOffset ++;
                            }
                        }
                        ++headerOffset;
                    }
                }
            }
        }
        // Floats written for the active tiles. The rest of the array still holds old or zero data.
        dataBufferLen = idx;
        // Passes the whole arrays. headersBufferLen and dataBufferLen say how much of each array
        // is valid.
        world.RefreshZoneBuffer(headersBuffer, dataBuffer);
        // Returns the capacity of dataBuffer, not dataBufferLen.
        return dataBuffer.Length;// floats
    }

    /// <summary>
    /// Expects points along one tile side sorted along that side, with the side's two corners among
    /// them. Consecutive points are tested through their midpoint: if the midpoint is inside the
    /// zone, the gap between them becomes a segment. Example: points at x = 0, 2, 5, 10, with the
    /// zone covering x from 2 to 5. Only the midpoint 3.5 is inside, so the result is (2, 5) as one
    /// flat pair.
    /// </summary>
    private List<Vector3> GetClosingSegmentsOnBorder(List<Vector3> sortedPointsOnSide, ZoneDataAndMinMax zone, bool debug = false)
    {
        List<Vector3> pointsOnSideClosingTheShape = new List<Vector3>();
        for (int np = 0; np < sortedPointsOnSide.Count - 1; np++)
        {
            Vector3 p = sortedPointsOnSide[np];
            Vector3 n = sortedPointsOnSide[np + 1];
            Vector3 m = (p + n) * 0.5f;
            if (InsideShape(m, zone, (test && np == 1 && zone.identNumber == 104)))
            {
                pointsOnSideClosingTheShape.Add(p);
                pointsOnSideClosingTheShape.Add(n);
            }
        }
        return pointsOnSideClosingTheShape;
    }

    /// <summary>
    /// Even-odd test. Returns false outside the zone's bounding box. Otherwise it counts, over
    /// every consecutive point pair of every loop, the edges that Geometry.HorizRightIntersects
    /// reports as crossed by a ray from p.
    /// </summary>
    public static bool InsideShape(Vector3 p, ZoneDataAndMinMax zone, bool debug = false)
    {

        var zoneLoops = zone.listOfListOfPoints;
        // Far point to the right of p at the same z. It is used only in the Intersects check,
        // whose result only drives the debug log.
        Vector3 outer = new Vector3(100000000f, 0.0f, p.z);
        int cnt = 0;

        if (p.x < zone.xmin || p.x > zone.xmax || p.z < zone.zmin || p.z > zone.zmax)
            return false;

        for (var i = 0; i < zoneLoops.Count; i++)
        {
            for (var l = 0; l < zoneLoops[i].Count - 1; l++)
            {
                bool inters = Geometry.Intersects(p, outer, zoneLoops[i][l], zoneLoops[i][l + 1]);
                if (Geometry.HorizRightIntersects(p, zoneLoops[i][l], zoneLoops[i][l + 1]))
                {
                    // Diagnostic only: for one fixed probe point, each crossing spawns a sphere 60
                    // units above the intersection and logs it. The count is unchanged.
                    if (p == new Vector3(175f, 0f, 58f))
                    {
                        Vector3 inter = Geometry.GetIntersectionVector3(p, outer, zoneLoops[i][l], zoneLoops[i][l + 1]);
                        var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        go.transform.position = inter + Vector3.up * 60;
                        Debug.Log("intersection: " + inter + " " + p + " " + outer + " " + zoneLoops[i][l] + " " + zoneLoops[i][l + 1]);
                    }
                    cnt++;
                }
                else
                {
                    if (debug && inters)
                    {
                        Debug.LogError("HorizRightIntersects error");
                        Geometry.HorizRightIntersects(p, zoneLoops[i][l], zoneLoops[i][l + 1], debug);

                    }
                }
            }
        }

        if (p == new Vector3(175f, 0f, 44f))
        {
            Debug.Log("for mid = " + p + " => inside = " + (cnt % 2 != 0) + " with cnt = " + cnt);
        }

        // Example: a point inside a ring-shaped zone, between the outer and inner loops, crosses
        // one outer edge (count 1), so it is inside. A point in the hole crosses an inner edge and
        // an outer edge (count 2), so it is outside.
        return (cnt % 2 != 0);
    }

    private int AddBorderSegmentsClosingTheShape(WindowedListOfSegListPlusBorder windowedZone, ZoneDataAndMinMax zone)
    {
        int added = 0;

        // Sorts the four side lists in place. The same lists are also the ones
        // DecimateListOfSegList checks with Contains.
        windowedZone.pointsOnBottomSideAB.Sort(new Vector3MinXComparer());
        windowedZone.pointsOnTopSideCD.Sort(new Vector3MinXComparer());
        windowedZone.pointsOnRightSideBC.Sort(new Vector3MinZComparer());
        windowedZone.pointsOnLeftSideDA.Sort(new Vector3MinZComparer());

        List<Vector3> bottomSegmentsClosingPoints = GetClosingSegmentsOnBorder(windowedZone.pointsOnBottomSideAB, zone);
        List<Vector3> rightSegmentsClosingPoints = GetClosingSegmentsOnBorder(windowedZone.pointsOnRightSideBC, zone);
        List<Vector3> topSegmentsClosingPoints = GetClosingSegmentsOnBorder(windowedZone.pointsOnTopSideCD, zone);
        List<Vector3> leftSegmentsClosingPoints = GetClosingSegmentsOnBorder(windowedZone.pointsOnLeftSideDA, zone);

        // Each closing pair becomes its own two-point list, so the border pieces join the segment
        // soup as separate segments. A tile lying wholly inside the zone thus gets all four of its
        // sides.
        for (int o = 0; o < bottomSegmentsClosingPoints.Count - 1; o += 2)
        {
            windowedZone.listOfSegList.Add(new List<Vector3>(new Vector3[] { bottomSegmentsClosingPoints[o], bottomSegmentsClosingPoints[o + 1] }));
            added++;
        }

        for (int o = 0; o < rightSegmentsClosingPoints.Count - 1; o += 2)
        {
            windowedZone.listOfSegList.Add(new List<Vector3>(new Vector3[] { rightSegmentsClosingPoints[o], rightSegmentsClosingPoints[o + 1] }));
            added++;
        }

        for (int o = 0; o < topSegmentsClosingPoints.Count - 1; o += 2)
        {
            windowedZone.listOfSegList.Add(new List<Vector3>(new Vector3[] { topSegmentsClosingPoints[o], topSegmentsClosingPoints[o + 1] }));
            added++;
        }

        for (int o = 0; o < leftSegmentsClosingPoints.Count - 1; o += 2)
        {
            windowedZone.listOfSegList.Add(new List<Vector3>(new Vector3[] { leftSegmentsClosingPoints[o], leftSegmentsClosingPoints[o + 1] }));
            added++;
        }

        return added;
    }

    /// <summary>
    /// For each piece with more than two points and more points than the target, it takes the start
    /// of every pair plus the final end point. It keeps every step-th point, every point lying on a
    /// tile side, and the last point, then rejoins them into pairs. Example: 400 points give 201,
    /// and 201 / 63 = 3, so indices 0, 3, … 198 are kept plus the last point: 68 points, or 67
    /// segments.
    /// </summary>
    private int DecimateListOfSegList(WindowedListOfSegListPlusBorder windowedZone, int targetDecimationLevel)
    {
        int finalDecimatedPointCount = 0;

        List<Vector3> tmpDecimatedPointList = new List<Vector3>();
        List<Vector3> smallListOfSegListToAdd = new List<Vector3>();

        for (int listOfSegIdx = 0; listOfSegIdx < windowedZone.listOfSegList.Count; listOfSegIdx++)
        {
            // Two-point lists, including single crossings, are never thinned.
            if (windowedZone.listOfSegList[listOfSegIdx].Count > 2 && targetDecimationLevel < windowedZone.listOfSegList[listOfSegIdx].Count)
            {
                /* ne garder que le départ de chaque segment */
                List<Vector3> allPointsOfSegList = new List<Vector3>();
                for (var segIdx = 0; segIdx < windowedZone.listOfSegList[listOfSegIdx].Count - 1; segIdx += 2)
                {
                    allPointsOfSegList.Add(windowedZone.listOfSegList[listOfSegIdx][segIdx]);
                }
                /* ajouter le dernier point */
                allPointsOfSegList.Add(windowedZone.listOfSegList[listOfSegIdx][windowedZone.listOfSegList[listOfSegIdx].Count - 1]);

                /* dtotal / (d-1) */
                int decimateEveryXPoints = allPointsOfSegList.Count / (targetDecimationLevel - 1);

                for (int pIdx = 0; pIdx < allPointsOfSegList.Count - 1; pIdx += 1)
                {
                    // A step of 0 happens when there are fewer points than the target minus one;
                    // then every point is kept.
                    if ((decimateEveryXPoints > 0 && pIdx % decimateEveryXPoints == 0) ||
                        decimateEveryXPoints == 0 ||
                        windowedZone.pointsOnBottomSideAB.Contains(allPointsOfSegList[pIdx]) ||
                        windowedZone.pointsOnRightSideBC.Contains(allPointsOfSegList[pIdx]) ||
                        windowedZone.pointsOnTopSideCD.Contains(allPointsOfSegList[pIdx]) ||
                        windowedZone.pointsOnLeftSideDA.Contains(allPointsOfSegList[pIdx]))
                    {
                        tmpDecimatedPointList.Add(allPointsOfSegList[pIdx]);
                        finalDecimatedPointCount++;
                    }
                }
                tmpDecimatedPointList.Add(allPointsOfSegList[allPointsOfSegList.Count - 1]);
                finalDecimatedPointCount++;

                /* re-décimé en segments */
                for (var i = 0; i < tmpDecimatedPointList.Count - 1; i++)
                {
                    smallListOfSegListToAdd.Add(tmpDecimatedPointList[i]);
                    smallListOfSegListToAdd.Add(tmpDecimatedPointList[i + 1]);
                }

                /* remplacer tout l'éventail par ces segments */
                windowedZone.listOfSegList[listOfSegIdx] = new List<Vector3>(smallListOfSegListToAdd);

                tmpDecimatedPointList.Clear();
                smallListOfSegListToAdd.Clear();
                allPointsOfSegList.Clear();
            }
        }

        return finalDecimatedPointCount;
    }

    /// <summary>
    /// Cuts each zone loop, flattened to y = 0, against the tile box. An edge fully inside adds its
    /// pair. An edge leaving the box ends the current pair at the crossing point. An edge entering
    /// the box opens a new list at the crossing point. An edge crossing the box twice becomes a
    /// list of its own. Each crossing point is also recorded on its side, next to the corners.
    /// </summary>
    private WindowedListOfSegListPlusBorder MakeWindowedListOfSegListFromZoneMultiLineAndBounds(
                ZoneDataAndMinMax zone,
                Bounds aabb
            )
    {
        var zoneLoops = zone.listOfListOfPoints;

        WindowedListOfSegListPlusBorder windowedZone = new WindowedListOfSegListPlusBorder();

        float x0 = aabb.min.x;
        float x1 = aabb.max.x;
        // z0 is the box's maximum z and z1 its minimum. Corners a, b, c, d are (min x, min z),
        // (max x, min z), (max x, max z), (min x, max z).
        float z0 = aabb.max.z;
        float z1 = aabb.min.z;

        Vector3 aabb_a = new Vector3(x0, 0.0f, z1);
        Vector3 aabb_b = new Vector3(x1, 0.0f, z1);
        Vector3 aabb_c = new Vector3(x1, 0.0f, z0);
        Vector3 aabb_d = new Vector3(x0, 0.0f, z0);

        // Each side list starts with its two corners, so the closing pass always has the corners
        // as the ends of its runs.
        windowedZone.pointsOnBottomSideAB = new List<Vector3>(new Vector3[] { aabb_a, aabb_b });
        windowedZone.pointsOnRightSideBC = new List<Vector3>(new Vector3[] { aabb_b, aabb_c });
        windowedZone.pointsOnTopSideCD = new List<Vector3>(new Vector3[] { aabb_c, aabb_d });
        windowedZone.pointsOnLeftSideDA = new List<Vector3>(new Vector3[] { aabb_d, aabb_a });

        for (int n = 0; n < zoneLoops.Count; n++)
        {

            var zoneLoop = zoneLoops[n];
            List<Vector3> pointsOnAABB = new List<Vector3>();

            // A new list per loop. It stays empty when the loop starts outside the box, and later
            // entries open further lists.
            windowedZone.listOfSegList.Add(new List<Vector3>());

            for (int p = 0; p < zoneLoop.Count - 1; p++)
            {

                int pointsOnAABBCount = 0;
                Vector3 p0 = new Vector3(zoneLoop[p].x, 0.0f, zoneLoop[p].z);
                Vector3 p1 = new Vector3(zoneLoop[p + 1].x, 0.0f, zoneLoop[p + 1].z);

                bool p0_inside = false;
                bool p1_inside = false;

                if (Geometry.InsideAABB(p0, x0, x1, z0, z1))
                {
                    p0_inside = true;
                    pointsOnAABB.Add(p0);
                    windowedZone.listOfSegList[windowedZone.listOfSegList.Count - 1].Add(p0);
                }
                if (Geometry.InsideAABB(p1, x0, x1, z0, z1))
                {
                    p1_inside = true;
                }


                bool inter_ab = Geometry.Intersects(p0, p1, aabb_a, aabb_b);
                bool inter_bc = Geometry.Intersects(p0, p1, aabb_b, aabb_c);
                bool inter_cd = Geometry.Intersects(p0, p1, aabb_c, aabb_d);
                bool inter_da = Geometry.Intersects(p0, p1, aabb_d, aabb_a);

                if (inter_ab)
                {
                    pointsOnAABBCount++;
                    pointsOnAABB.Add(Geometry.GetIntersectionVector3(p0, p1, aabb_a, aabb_b));
                    windowedZone.pointsOnBottomSideAB.Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                }
                if (inter_bc)
                {
                    pointsOnAABBCount++;
                    pointsOnAABB.Add(Geometry.GetIntersectionVector3(p0, p1, aabb_b, aabb_c));
                    windowedZone.pointsOnRightSideBC.Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                }
                if (inter_cd)
                {
                    pointsOnAABBCount++;
                    pointsOnAABB.Add(Geometry.GetIntersectionVector3(p0, p1, aabb_c, aabb_d));
                    windowedZone.pointsOnTopSideCD.Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                }
                if (inter_da)
                {
                    pointsOnAABBCount++;
                    pointsOnAABB.Add(Geometry.GetIntersectionVector3(p0, p1, aabb_d, aabb_a));
                    windowedZone.pointsOnLeftSideDA.Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                }

                if (pointsOnAABBCount == 1)
                {
                    if (p0_inside)
                    {
                        // p0 inside with one crossing means the edge leaves the box: the crossing
                        // point ends the pair started by p0.
                        windowedZone.listOfSegList[windowedZone.listOfSegList.Count - 1].Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                    }
                    else if (p1_inside)
                    {
                        windowedZone.listOfSegList.Add(new List<Vector3>());
                        windowedZone.listOfSegList[windowedZone.listOfSegList.Count - 1].Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                    }
                }

                if (p1_inside)
                {
                    pointsOnAABB.Add(p1);
                    windowedZone.listOfSegList[windowedZone.listOfSegList.Count - 1].Add(p1);
                }

                if (pointsOnAABBCount == 2)
                {
                    // Both ends lie outside and the edge crosses two sides. The two crossing
                    // points form a separate segment, in reverse order of detection.
                    windowedZone.listOfSegList.Add(new List<Vector3>());
                    windowedZone.listOfSegList[windowedZone.listOfSegList.Count - 1].Add(pointsOnAABB[pointsOnAABB.Count - 1]);
                    windowedZone.listOfSegList[windowedZone.listOfSegList.Count - 1].Add(pointsOnAABB[pointsOnAABB.Count - 2]);
                }
            }

        }
        return windowedZone;
    }

    private List<List<Vector3>> AABBCutAndDecimate(Bounds aabb, ZoneDataAndMinMax zone, int decimation, bool debug = false)
    {
        // Cut first, then thin, then close. The closing segments are two-point lists, which
        // thinning would leave alone anyway.
        WindowedListOfSegListPlusBorder w = MakeWindowedListOfSegListFromZoneMultiLineAndBounds(zone, aabb);
        DecimateListOfSegList(w, decimation);
        AddBorderSegmentsClosingTheShape(w, zone);
        return w.listOfSegList;
    }



    /// <summary>
    /// Recurses over the quadtree. A tile whose box misses the zone's bounding box gets no entry,
    /// and its subtree is skipped. A tile that overlaps gets an entry and passes the test on to its
    /// four children until a leaf. Each level cuts the original full loops and thins them to the
    /// same target, so smaller tiles keep more detail per unit of area.
    /// </summary>
    private void ComputeLodPyramidNode(string nodeIdent, ZoneDataAndMinMax zone, Dictionary<string, WindowedZoneData> result, int decimation)
    {
        Bounds aabb = world.Qt.GetAABB(nodeIdent);

        List<List<Vector3>> listOfSegList = new List<List<Vector3>>();

        // The test uses the bounding box only. A tile inside the box but outside the zone still
        // gets an entry, with empty or crossing-only lists and no closing segments.
        if (zone.xmin > aabb.max.x || zone.xmax < aabb.min.x || zone.zmin > aabb.max.z || zone.zmax < aabb.min.z)
        {
            /* AABB n'intersecte pas l'enveloppe de la zone */

        }
        else
        {
            /* AABB intersecte l'enveloppe de la zone */
            listOfSegList = AABBCutAndDecimate(aabb, zone, decimation, true);
            result.Add(nodeIdent, new WindowedZoneData(listOfSegList, zone.identNumber, zone.colorIndex));

            if (!world.Qt.IsLeaf(nodeIdent))
            {
                for (int l = 0; l < 4; l++)
                {
                    ComputeLodPyramidNode(world.Qt.GetChild(nodeIdent, l), zone, result, decimation);
                }
            }
        }
    }

    /*
     * compute for each tile the corresponding list of segment
     */


    private Dictionary<string, WindowedZoneData> ComputeLodPyramid(
                string rootIdent,
                List<List<Vector3>> zoneMultiLine,
                ushort zoneIdentNumber,
                int colorIndex,
                int decimation
        )
    {
        Dictionary<string, WindowedZoneData> result = new Dictionary<string, WindowedZoneData>();
        ZoneDataAndMinMax zoneData = new ZoneDataAndMinMax(zoneMultiLine, zoneIdentNumber, colorIndex);
        // Setup passes "0" as rootIdent, the tile checked below.
        ComputeLodPyramidNode(rootIdent, zoneData, result, decimation);

        try
        {
            // Logs when the root entry's first list holds fewer than two points. An exception from
            // a missing root entry or an empty list is swallowed.
            if (result["0"].listOfSegList[0].Count < 2)
            {
                Debug.LogError("zone " + zoneIdentNumber + ": tileNameToWindowedZoneData[tile0].listOfSegList[0].Count " + result["0"].listOfSegList[0].Count + " but org zone loop[0] count = " + zoneMultiLine[0].Count);
            }
        }
        catch
        { }
        return result;
    }

    /// <summary>
    /// Runs the even-odd test on the tile's stored segments, closing segments included, for each
    /// active zone. A point in a tile lying wholly inside a zone still crosses that tile's right
    /// side once. With fast set it returns the first hit; otherwise it returns every hit in list
    /// order. Unknown tiles or tiles with no active zone return an empty array.
    /// </summary>
    public DataNode[] GetHorizontallyNearestZoneFromWorldPoint(Vector3 p, string tilename, float thresholdDistance, bool fast = false)
    {
        List<ushort> allIdentZonesNumbersIntersected = new List<ushort>();
        if(GetNbOfZonesToReadInHeader(tilename) > 0)
        {
            for (int l = 0; l < perTileSegmentsSoup[tilename].Count; l++)
            {
                var currentZone = perTileSegmentsSoup[tilename][l];
                uint numberOfIntersections = 0;

                if(mActiveZonesIdents.Contains(currentZone.identNumber))
                {
                    var currentZoneLot = currentZone.listOfSegList;

                    for (int n = 0; n < currentZoneLot.Count; n++)
                    {
                        for (int s = 0; s < currentZoneLot[n].Count - 1; s += 2)
                        {
                            Vector3 pp0 = currentZoneLot[n][s];
                            Vector3 pp1 = currentZoneLot[n][s + 1];

                            if (Geometry.HorizRightIntersects(p, pp0, pp1))
                            {
                                numberOfIntersections++;
                            }
                        }
                    }
                    if (numberOfIntersections % 2 == 1)
                    {
                        if (fast)
                        {
                            // Returns the node from Setup's main loop, never a language twin.
                            return new DataNode[] { DataNodeById[currentZone.identNumber] };
                        }
                        else
                        {
                            allIdentZonesNumbersIntersected.Add(currentZone.identNumber);
                        }
                    }
                }
            }
        }
        List<DataNode> dataNodes = new List<DataNode>();
        for (var z = 0; z < allIdentZonesNumbersIntersected.Count; z++)
        {
            dataNodes.Add(DataNodeById[allIdentZonesNumbersIntersected[z]]);
        }
        return dataNodes.ToArray();
    }

    public Vector3[] GetCentroidAndMaxRadius(ushort identNumber)
    {
        if (perZoneCentroidsAndRadii.ContainsKey(identNumber))
        {
            return perZoneCentroidsAndRadii[identNumber];
        }
        // Unknown ids give two zero vectors rather than throwing.
        return new Vector3[] { Vector3.zero, Vector3.zero };
    }

    /// <summary>
    /// Builds a new root object with one child per zone and one LineRenderer child per segment.
    /// Lines are drawn at height 50, and the seven colours cycle per zone. An unknown tile is
    /// logged and returns an empty root. The caller owns the returned object.
    /// </summary>
    public GameObject DebugDisplay(string tilename)
    {
        List<Color> colors = new List<Color>();
        colors.Add(Color.red);
        colors.Add(Color.green);
        colors.Add(Color.gray);
        colors.Add(Color.blue);
        colors.Add(Color.magenta);
        colors.Add(Color.cyan);
        colors.Add(Color.yellow);
        int col = 0;

        GameObject shapedefromTexture = new GameObject("debug SkiAlpin");

        if (perTileSegmentsSoup.ContainsKey(tilename))
        {
            for (int zone = 0; zone < perTileSegmentsSoup[tilename].Count; zone++)
            {
                var currentZoneLot = perTileSegmentsSoup[tilename][zone].listOfSegList;
                GameObject zoneContainer = new GameObject("zonesegments " + perTileSegmentsSoup[tilename][zone].identNumber);
                zoneContainer.transform.SetParent(shapedefromTexture.transform);
                zoneContainer.transform.localPosition = Vector3.zero;

                for (int l = 0; l < currentZoneLot.Count; l++)
                {
                    for (int s = 0; s < currentZoneLot[l].Count - 1; s += 2)
                    {
                        /* draw */
                        GameObject subchild = new GameObject("loop " + (l + 1) + " seg " + s);
                        subchild.transform.SetParent(zoneContainer.transform);
                        subchild.transform.localPosition = Vector3.zero;
                        LineRenderer lineRenderer = subchild.AddComponent<LineRenderer>();
                        lineRenderer.positionCount = 2;
                        lineRenderer.positionCount = 2;
                        lineRenderer.startWidth = 0.05f;
                        lineRenderer.endWidth = 0.01f;
                        lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
                        lineRenderer.startColor = colors[col];
                        lineRenderer.endColor = colors[col];

                        Vector3[] lop =
                                {
                                new Vector3(currentZoneLot[l][s].x, 50f, currentZoneLot[l][s].z),
                                new Vector3(currentZoneLot[l][s+1].x, 50f, currentZoneLot[l][s+1].z),
                                };
                        lineRenderer.SetPositions(lop);
                    }
                }
                col = (col + 1) % colors.Count;
            }
        }
        else
        {
            Debug.LogError("perTileSegmentsSoup does not contains " + tilename + " data");
        }
        return shapedefromTexture;
    }

    /// <summary>
    /// Reads the buffers back for one fixed tile name. It spawns a small sphere at height 40 at the
    /// start point of each of that tile's segments. The tile must be in perTileHeaderAddress or the
    /// lookup throws, and the data is meaningful only if the tile was active at the last build.
    /// </summary>
    public void hop(bool draw = false)
    {
        if (draw)
        {
            var offset = perTileHeaderAddress["0032321"][0];
            var count = perTileHeaderAddress["0032321"][1];

            for (int a = offset * 4; a < offset * 4 + count * 4; a += 4)
            {
                int zoneIdent = headersBuffer[a];
                int zoneSegDataOffset = headersBuffer[a + 1];
                int zoneSegDataCount = headersBuffer[a + 2];

                Debug.LogError("zoneIdent " + zoneIdent + " zoneSegDataOffset " + zoneSegDataOffset + " zoneSegDataCount " + zoneSegDataCount);

                // Shows how the buffers are read: the segment offset and count are multiplied by 4
                // to give float positions in dataBuffer.
                for (int z = zoneSegDataOffset * 4; z < zoneSegDataOffset * 4 + zoneSegDataCount * 4; z += 4)
                {
                    Vector3 np = new Vector3(dataBuffer[z], 40f, dataBuffer[z + 1]);
                    var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    go.transform.position = np;
                    go.transform.localScale = Vector3.one * .1f;
                }
            }
        }
    }
}
