/*
 * Plain value struct holding an identifier, two on-disk flags and integer elevation bounds.
 */
namespace Terrain_AutoDDS
{
    public struct NodeSummaryStruct
    {
        public uint identifierData;
        public bool mntOnDisk;
        public bool rgbOnDisk;
        public int min_elevation;
        public int max_elevation;
    }
}
