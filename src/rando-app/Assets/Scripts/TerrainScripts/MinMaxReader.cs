/*
 * Decodes a binary file of packed 64-bit node records into a caller-supplied array in file order.
 * The high 32 bits of each record hold an identifier. The low 32 bits pack flag bits in their top
 * four and two 14-bit elevations below them. NodeSummary carries the same fields as a serializable
 * class with a plain constructor. A missing file leaves the array untouched.
 */
using System;
using System.IO;

namespace Terrain_AutoDDS
{
    // IdentifierData √, mntDisk, rgbDisk, min_ele, max_ele
    [Serializable]public class NodeSummary
    {
        public string identifier;
        public bool mntOnDisk;
        public bool rgbOnDisk;
        public int min_elevation;
        public int max_elevation;

        public NodeSummary(string ident, bool mnt, bool rgb, int min, int max)
        {
            identifier = ident;
            mntOnDisk = mnt;
            rgbOnDisk = rgb;
            min_elevation = min;
            max_elevation = max;
        }
    }

    public class MinMaxReader
    {

        /// <summary>
        /// Builds the base-2 digits most significant first by repeated division by 2, so 6 gives
        /// "110" and 0 gives an empty string; the uint overload below runs the same loop.
        /// </summary>
        string toBinaryString(ulong data)
        {
            ulong mod;
            string bstr = string.Empty;
            while(data > 0){
                mod = data % 2;
                data /= 2;
                bstr = mod.ToString() + bstr;
            }
            return bstr;
        }

        string toBinaryString(uint data)
        {
            uint mod;
            string bstr = string.Empty;
            while (data > 0)
            {
                mod = data % 2;
                data /= 2;
                bstr = mod.ToString() + bstr;
            }
            return bstr;
        }

        public void ReadNodesSummary(string filePath, NodeSummaryStruct[] nodeSummaries)
        {
            if (File.Exists(filePath))
            {
                using (BinaryReader br = new BinaryReader(File.Open(filePath, FileMode.Open)))
                {
                    ulong data;

                    // One record per 8 bytes, so j counts records and the array needs at least
                    // length / 8 entries.
                    int brlength = (int)br.BaseStream.Length;
                    for (int i = 0, j = 0; i < brlength; i += 8, ++j ){
                        data = br.ReadUInt64();
                        // Extract the identifier
                        nodeSummaries[j].identifierData = (uint)(data >> 32);
                        // Extract data related to min and max elevation and flags
                        uint eleData = (uint)(data & 0x00000000FFFFFFFF);
                        // Bits 28 to 31 form flagData: mntOnDisk requires bits 31 to 29 to read
                        // 001, and rgbOnDisk tests bit 28. min_elevation is bits 14 to 27 and
                        // max_elevation bits 0 to 13, each 0 to 16383. A low word of 0x30000000 +
                        // 100 * 16384 + 200 gives flags 3 (both true), min 100 and max 200.
                        uint flagData = eleData >> 28;
                        // Check the two first bits
                        nodeSummaries[j].mntOnDisk = (flagData>>1) == 1;
                        // Check the second bit
                        nodeSummaries[j].rgbOnDisk = (flagData & 0x00000001) == 1;
                        // Get min elevation by removing first and second bits, and shifting to the right
                        nodeSummaries[j].min_elevation = (int)(eleData>>14) & 0x00003FFF;
                        // Get max elevation using a mask
                        nodeSummaries[j].max_elevation = (int)(eleData & 0x00003FFF);
                    }
                }
            }
        }
    }
}
