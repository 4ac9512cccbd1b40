/*
 * Pairs an identifier string with a file name in one mutable record.
 */
namespace Terrain_AutoDDS
{
    public class ByteLoaderThreadInfo
    {

        public string Ident
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }



    }
}
