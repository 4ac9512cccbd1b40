using UnityEngine;

namespace Terrain_AutoDDS
{
    public class NodeStaticData
    {
        // Paths of important files
        public string rgbPath;
        public string tagPath;
        public string hPath;
        // Node data on disk
        public bool heightmapExistsOnDisk;
        public bool rgbExistsOnDisk;
        public Bounds bounds;
        public BoxCollider collider;
        /// <summary>
        /// Both altitudes start at the same -1000, so min equals max until something assigns them.
        /// </summary>
        public int minAltitude = -1000;
        public int maxAltitude = -1000;

        /// <summary>Create a NodeStaticData with no data on disk.
        /// </summary>
        public NodeStaticData()
        {
            // Bools already default to false; these lines only spell out the no-data state.
            heightmapExistsOnDisk = false;
            rgbExistsOnDisk = false;
        }

    }
}
