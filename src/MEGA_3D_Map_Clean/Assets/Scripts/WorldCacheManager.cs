/*
 * Keeps a fixed pool of GPU texture-array slots for terrain tiles (compressed RGB, RGBA tag data,
 * 16-bit heightmaps) and streams tile files into them through thread-pool workers. The constructor
 * builds dummy tiles and the arrays. BuildStaticData reads a binary summary file into per-node
 * paths, altitudes and flags, and fills the free-slot queue. The returned states give the order:
 * PrepareRequests, PrepareThreads, LaunchThreads, WaitForRequestedData until retrieved,
 * MakeTexturesFromRetrievedData until TexturesReady, then UpdateTextureArray. Workers return bytes
 * through three shared dictionaries and a lock-guarded counter, and all texture calls stay on the
 * calling thread.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using System.Threading;
using System.IO;
using System.Text;


namespace Terrain_AutoDDS{
    /// <summary>
    /// Each data kind has a live array and a dirty array of textureArraySize slots. A node's slot
    /// index is the same in all six arrays, and slot 0 holds the dummy tile shared by nodes without
    /// RGB data.
    /// </summary>
    public class WorldCacheManager
    {   
        /// <summary>
        /// Number of slots per texture array. Slot 0 is reserved, so BuildStaticData offers only
        /// 511 slots to nodes.
        /// </summary>
        private int textureArraySize = 512;
        /// <summary>
        /// PrepareRequests rejects a node list longer than this before it touches the cache.
        /// </summary>
        public int cacheSize = 512;
        public int maxTilesPerFrame = 20;
        public float fpskept = 1.0f;
        
        // static fields
        public Texture2DArray rgbTextureArrayDirty;
        /// <summary>
        /// Arrays read for rendering. UpdateTextureArray copies slots into them from the matching
        /// dirty array, which MakeTexturesFromRetrievedData fills.
        /// </summary>
        public Texture2DArray rgbTextureArray;
        
        /// <summary>
        /// Tag data is 512x512 RGBA32 without mipmaps and is loaded by the same worker as the
        /// node's RGB data.
        /// </summary>
        public Texture2DArray tagTextureArrayDirty;
        public Texture2DArray tagTextureArray;

        // dynamic fields
        public Texture2DArray heightmapTextureArrayDirty;
        /// <summary>
        /// R16 heightmaps, mntSideSize texels per side, one mip level.
        /// </summary>
        public Texture2DArray heightmapTextureArray;

        /// <summary>
        /// Slots written to the dirty arrays since the last UpdateTextureArray, which promotes them
        /// and then clears this list.
        /// </summary>
        public List<int> writtenIndices;
        
        // ident == name of current node
        // handling the "texture pool"
        public Dictionary<string, int> ident2texarrayMapper;
        /// <summary>
        /// Slots 1 to textureArraySize-1 that no node holds. It stays empty until BuildStaticData
        /// fills it.
        /// </summary>
        private Queue<int> freeTexArrayIndices;

        // size of tile is equal for MNT and RGB

        public DDSInfoAndData ddsInfoAndData;
        /// <summary>
        /// Side of the square heightmaps, derived in the constructor from the byte size of the
        /// dummy heightmap.
        /// </summary>
        public int mntSideSize;

        /// <summary>
        /// Mapped nodes in the order they were added. PrepareRequests evicts from the head when no
        /// slot is free, so eviction is first-in first-out, and nodes still requested go back to
        /// the tail.
        /// </summary>
        private Queue<string> idCachedQueue;

        /// <summary>
        /// CPU copy of each mapped node's heightmap bytes. It starts as the dummy bytes and is
        /// replaced once the node's heightmap file is loaded.
        /// </summary>
        public Dictionary<string, byte[]> nodeStreamedElevationDataDict;

        /// <summary>
        /// Per-node paths, altitude range and existence flags keyed by ident, filled once by
        /// BuildStaticData.
        /// </summary>
        public SyncDictionary<string, NodeStaticData> nodeStaticDataDict;
        /// <summary>
        /// Binary summary file of 8-byte records, parsed by BuildStaticData.
        /// </summary>
        public string minmaxfilepath;

        public Texture2D dummyRawHeightmapTex;
        public byte[] dummyRawHeightmapBytes;
        public Texture2D dummyRGBTex;
        /// <summary>
        /// Fallback tag bytes, all zero, used when a node's tag file is absent or cannot be read.
        /// </summary>
        public byte[] dummyTagBytes;

        public Texture2D forestText;
        public Texture2D waterText;
        /// <summary>
        /// The constructor loads at most one of dataText, waterText and forestText, depending on
        /// which paths are non-empty.
        /// </summary>
        public Texture2D dataText;
        
        /// <summary>
        /// Thread-pool workers write these, keyed by ident. MakeTexturesFromRetrievedData reads
        /// them on the calling thread and removes the entries.
        /// </summary>
        private SyncDictionary<string, byte[]> rgbRequestsSyncDict;
        private SyncDictionary<string, byte[]> tagRequestsSyncDict;
        private SyncDictionary<string, byte[]> hRequestsSyncDict;
        /// <summary>
        /// Nodes newly mapped by PrepareRequests that have static data.
        /// MakeTexturesFromRetrievedData removes them from the front as it writes them.
        /// </summary>
        public List<string> requestedNodes;

        public string msg;
        public string dbg;
        public string strNbOfRequestedNodes;
        ByteLoaderThreadInfo threadInfoMNT;
        ByteLoaderThreadInfo threadInfoRGB;
        /// <summary>
        /// Completion count. Each requested node adds exactly two, one per data kind: LaunchThreads
        /// adds it when the file is absent, otherwise the worker's finally block does. Increments
        /// happen under counterSyncLock, and volatile lets WaitForRequestedData read the latest
        /// value without locking.
        /// </summary>
        private volatile int threadCounter;

        private string mntRootPath;
        private string rgbRootPath;
        private string tagRootPath;

        /// <summary>
        /// Set when BuildStaticData finishes, whether or not the summary file existed.
        /// </summary>
        public bool isReady;

        string[] prefetchedArray;

        /// <summary>
        /// Staging textures. Raw bytes are copied into them on the CPU and uploaded with Apply,
        /// then Graphics.CopyTexture moves them into a dirty array slot.
        /// </summary>
        Texture2D textureMNT;
        Texture2D textureRGB;
        Texture2D textureTAG;
        private int addedNodes;
        private int lastThreadIdxLaunched;

        /// <summary>
        /// Counts RGB tiles written during the texture phase. WaitForRequestedData resets it.
        /// </summary>
        public int lastProcessedNodeIdx;

        /// <summary>
        /// Guards the threadCounter increments shared by LaunchThreads and the worker threads.
        /// </summary>
        private readonly object counterSyncLock = new object();
        

        /// <summary>
        /// A manager to handle the textureArrays and their GPU -> CPU -> GPU write/read/write cycles
        /// </summary>
        public WorldCacheManager(
            string summaryFilePath,
            string mnt,
            string rgb, 
            string tag,
            string mntNodataFilePath, 
            string rgbNodataFilePath,
            string forestFilePath,
            string waterFilePath,
            string forest_water_filepath
            ){

            // fill paths to root folders where mnt and rgb files are stored
            this.mntRootPath = mnt;
            this.rgbRootPath = rgb;
            this.tagRootPath = tag;
            this.minmaxfilepath = summaryFilePath;

            // creation of caching structures, queue to prevent duplicates, dictionary to handle performances
            idCachedQueue = new Queue<string>();
            this.nodeStreamedElevationDataDict = new Dictionary<string, byte[]>();

            
            // meta data
            this.nodeStaticDataDict = new SyncDictionary<string, NodeStaticData>(10);


            // dictionaries containing byte data written by threads
            this.rgbRequestsSyncDict = new SyncDictionary<string, byte[]>(10);
            this.tagRequestsSyncDict = new SyncDictionary<string, byte[]>(10);
            this.hRequestsSyncDict = new SyncDictionary<string, byte[]>(10);

            // stores names of nodes which need to be loaded
            this.requestedNodes = new List<string>();
            this.freeTexArrayIndices = new Queue<int>();

            // textures loaded locally for initialized already loaded data, direct reference to this data for speed
            this.ddsInfoAndData = DDSHandler.ReadDDSInfoAndDataFromFile(rgbNodataFilePath);
            // This will load all the BC7 compressed data to the GPU since the GPU will handle it in textureArray formats.
            this.dummyRGBTex = new Texture2D(
                this.ddsInfoAndData.width,
                this.ddsInfoAndData.height,
                this.ddsInfoAndData.format,
                true);
            // dummyRGBTex takes its size, format and mip chain from the no-data DDS. Every RGB
            // array and textureRGB use the same values, which Graphics.CopyTexture needs in order
            // to copy mips between them.
            this.dummyRGBTex.wrapMode = TextureWrapMode.Clamp;
            // The DDS bytes are passed in as already-compressed blocks, so nothing is decoded on
            // the CPU.
            this.dummyRGBTex.LoadRawTextureData(this.ddsInfoAndData.imageDataBytes);
            this.dummyRGBTex.Apply();
            // overkill memory to store 512x512x4
            this.dummyTagBytes = new byte[512 * 512 * 4];


            // for heightmap, load in CPU then create native texture 2d to load L16 textures on the GPU
            
            this.dummyRawHeightmapBytes = File.ReadAllBytes(mntNodataFilePath);
            // The no-data heightmap is square with 2 bytes per texel, so side = sqrt(length / 2).
            // For example, a 526338-byte file holds 263169 texels and gives a side of 513. Every
            // loaded heightmap must have this same byte count, because it is copied into a texture
            // of this size.
            this.mntSideSize = (int)Mathf.Sqrt((int) (this.dummyRawHeightmapBytes.Length / 2));

            this.dummyRawHeightmapTex = new Texture2D(
                this.mntSideSize,
                this.mntSideSize,
                TextureFormat.R16,
                false); 
            // Point filtering keeps height samples from being blended.
            this.dummyRawHeightmapTex.filterMode = FilterMode.Point;
            this.dummyRawHeightmapTex.wrapMode = TextureWrapMode.Clamp;
            this.dummyRawHeightmapTex.LoadRawTextureData(this.dummyRawHeightmapBytes);
            this.dummyRawHeightmapTex.Apply();



            // A non-empty combined forest/water path takes precedence. Otherwise waterFilePath is
            // loaded if given, and forestFilePath only when waterFilePath is empty.
            bool fwmodeOn = (forest_water_filepath.Length == 0) ? false : true;
            if (fwmodeOn){
                // Added this block to try to accomodate less individual upsampled textures for alpha attribute block
                if (!dataText) {
                    string dataPath = forest_water_filepath;

                    Assert.IsTrue(File.Exists(dataPath));
                    // this is a NEW object
                    byte[] data = File.ReadAllBytes(dataPath);
                    // The 2x2 size is only a start, because LoadImage resizes the texture to the
                    // decoded image. The last argument marks the data as linear rather than sRGB.
                    dataText = new Texture2D(2, 2, TextureFormat.RGBA32, true, true); // create avoid dupe as we're not writing to the same 2d texture
                    dataText.LoadImage(data);
                    dataText.Apply();
                }

            } else {
                // water/forest masks
                if (waterFilePath.Length != 0) {
                    if (!waterText) {
                        // read byte[] and create those textures natively
                        Assert.IsTrue(File.Exists(waterFilePath));
                        byte[] textureBytes = File.ReadAllBytes(waterFilePath);
                        // start on a tiny texture - will be resized on load
                        waterText = new Texture2D(2, 2, TextureFormat.RGBA32, true, true);
                        if(!waterText.LoadImage(textureBytes)){
                            Debug.Assert(waterText);
                        }
                        waterText.Apply();
                    }
                } else {
                    if (forestFilePath.Length != 0) {
                        if (!forestText) {
                            // read byte[] and create those textures natively
                            Assert.IsTrue(File.Exists(forestFilePath));
                            byte[] textureBytes = File.ReadAllBytes(forestFilePath);
                            // start on a tiny texture - will be resized on load
                            forestText = new Texture2D(2, 2, TextureFormat.Alpha8, true, true);
                            forestText.LoadImage(textureBytes);
                            forestText.Apply();
                        }
                    }
                }
            }
            // background threads object to handle reading of files
            threadInfoMNT = new ByteLoaderThreadInfo();
            threadInfoRGB = new ByteLoaderThreadInfo();

            // ============================
            // RGB TextureArrays and writers to their "dirty" == not yet applied/ waiting to be loaded 
            this.rgbTextureArray = new Texture2DArray(
                this.ddsInfoAndData.width,
                this.ddsInfoAndData.height,
                textureArraySize,
                this.ddsInfoAndData.format,
                true);
            this.rgbTextureArray.filterMode = FilterMode.Trilinear;
            this.rgbTextureArray.wrapMode = TextureWrapMode.Clamp;

            // Live and dirty RGB arrays share dimensions, format and mip count with dummyRGBTex,
            // so any mip of any slot can be copied between them.
            this.rgbTextureArrayDirty = new Texture2DArray(
                this.ddsInfoAndData.width,
                this.ddsInfoAndData.height,
                textureArraySize,
                this.ddsInfoAndData.format,
                true);
            this.rgbTextureArrayDirty.filterMode = FilterMode.Trilinear;
            this.rgbTextureArrayDirty.wrapMode = TextureWrapMode.Clamp;


            // Tag arrays are fixed at 512x512 RGBA32 with one mip, matching textureTAG and the
            // 512*512*4 zero tag bytes.
            this.tagTextureArray = new Texture2DArray(512, 512, textureArraySize, TextureFormat.RGBA32, false);
            this.tagTextureArray.filterMode = FilterMode.Point;
            this.tagTextureArray.wrapMode = TextureWrapMode.Clamp;

            this.tagTextureArrayDirty = new Texture2DArray(512, 512, textureArraySize, TextureFormat.RGBA32, false);
            this.tagTextureArrayDirty.filterMode = FilterMode.Point;
            this.tagTextureArrayDirty.wrapMode = TextureWrapMode.Clamp;

            this.heightmapTextureArray = new Texture2DArray(
                this.mntSideSize,
                this.mntSideSize,
                textureArraySize,
                TextureFormat.R16,
                false);
            this.heightmapTextureArray.filterMode = FilterMode.Point;
            this.heightmapTextureArray.wrapMode = TextureWrapMode.Clamp;

            // The dirty heightmap array mirrors the live one so slots can be copied across at mip
            // 0.
            this.heightmapTextureArrayDirty = new Texture2DArray(
                this.mntSideSize,
                this.mntSideSize,
                textureArraySize,
                TextureFormat.R16,
                false);
            this.heightmapTextureArrayDirty.filterMode = FilterMode.Point;
            this.heightmapTextureArrayDirty.wrapMode = TextureWrapMode.Clamp;

            this.writtenIndices = new List<int>();
            // Capacity matches the slot count.
            this.ident2texarrayMapper = new Dictionary<string, int>(textureArraySize);

            // textureRGB has mips, so each DDS payload read by a worker must hold the full mip
            // chain to match its raw data length.
            this.textureRGB = new Texture2D(
                this.ddsInfoAndData.width, 
                this.ddsInfoAndData.height, 
                this.ddsInfoAndData.format, 
                true);
            this.textureRGB.filterMode = FilterMode.Trilinear;
            this.textureRGB.wrapMode = TextureWrapMode.Clamp;

            this.textureTAG = new Texture2D(
                512, 
                512, 
                TextureFormat.RGBA32, 
                false);
            this.textureTAG.filterMode = FilterMode.Trilinear;
            this.textureTAG.wrapMode = TextureWrapMode.Clamp;

            // size per pixels differ so right now we only allow writing at full resolution
            this.textureMNT = new Texture2D(
                this.mntSideSize,
                this.mntSideSize,
                TextureFormat.R16,
                false);

            // load dummyRGBtex textures to the temp texturearrays
            for (int i = 0; i < this.dummyRGBTex.mipmapCount; i++) {
                // Fills slot 0 of the live RGB array with the dummy tile, mip by mip.
                // BuildStaticData never hands out slot 0, and UpdateTextureArray never overwrites
                // it.
                Graphics.CopyTexture(
                    this.dummyRGBTex, 
                    0, 
                    i,
                    this.rgbTextureArray, 
                    0, 
                    i);
            }
           

            // Slot 0 of the live heightmap array gets the dummy heightmap. Slot 0 of the tag array
            // is left as created.
            Graphics.CopyTexture(
                this.dummyRawHeightmapTex, 
                0,
                0,
                this.heightmapTextureArray,
                0,
                0);

        }

        /// <summary>
        /// Coroutine that fills the free-slot queue and then parses the summary file into
        /// nodeStaticDataDict. It yields every 10000 records to spread the work across frames and
        /// sets isReady at the end. PrepareRequests needs it to finish first, since it depends on
        /// the free slots and the static data.
        /// </summary>
        public IEnumerator BuildStaticData(){
            // free texture array slots, slot 0 holds the dummy data
            for (int i = 1; i < textureArraySize; i++) {
                this.freeTexArrayIndices.Enqueue(i);
            }

            // full masks binary
            uint maskLevel = 0x3;
            System.Text.StringBuilder pathBuilderCommon = new System.Text.StringBuilder("", 40);

            StringBuilder identStrBuilder = new StringBuilder("");


            int counter = 0;
            // A missing summary file leaves nodeStaticDataDict empty, but the manager is still
            // marked ready.
            if (File.Exists(this.minmaxfilepath)) {
                using (BinaryReader reader = new BinaryReader(File.Open(this.minmaxfilepath, FileMode.Open))) {
                    int byteRead = 0;
                    int length = (int) reader.BaseStream.Length;
                    

                    // Each record is one 64-bit word, read in little-endian order by BinaryReader.
                    while (byteRead < length) {
                        counter++;
                        if (counter % 10000 == 0) {
                            yield return null;
                        }
                        byteRead += 8;
                        ulong minmaxw2 = reader.ReadUInt64();

                        // lowest 32 bits -> MINMAX flags + LOD
                        uint flags = (uint)(minmaxw2 & 0xFFFFFFFF);

                        // These are the top 4 flag bits. RGB is bit 28. The heightmap flag holds
                        // only when bits 29 to 31 read exactly 1, that is bit 29 set and bits 30
                        // and 31 clear. So flags >> 28 = 3 means both files, 2 means heightmap
                        // only, and 1 means RGB only.
                        uint flagsAfterTypeLod = (flags >> 28);
                        bool heightmapExistsOnDisk = (flagsAfterTypeLod >> 1) == 1;
                        bool rgbExistsOnDisk = ((flagsAfterTypeLod & 1) == 1);

                        // Records with neither file present are dropped entirely.
                        if (heightmapExistsOnDisk || rgbExistsOnDisk){
                            NodeStaticData holder = new NodeStaticData();

                            // The high 32 bits encode the ident. Bits 24 to 31 hold the digit
                            // count, and the lower bits hold base-4 digits of two bits each, with
                            // digit i at bits 2i and 2i+1.
                            uint identBits = (uint)(minmaxw2 >> 32);

                            uint identNbOfBits = identBits >> 24;

                            identStrBuilder.Clear();

                            maskLevel = 0x3;
                            // Each digit is inserted at the front, so digit 0 ends up last. For
                            // example, a count of 3 with low bits 10 01 11 yields 3, then 1, then
                            // 2, which builds "213".
                            for (int i = 0; i < (int)identNbOfBits; i++) {
                                uint val = (identBits & maskLevel) >> 2 * i;
                                maskLevel = maskLevel << 2;
                                identStrBuilder.Insert(0, val);
                            }

                            string identstr = identStrBuilder.ToString();

                            uint flagsu32 = (uint)flags;
                            // Bits 14 to 27 and bits 0 to 13 are two 14-bit fields (0 to 16383),
                            // each storing altitude plus 1000. So 1500 decodes to 500 and 0
                            // decodes to -1000.
                            int halfMinRes = (int)((flagsu32 >> 14) & 0x3FFF);
                            int halfMaxRes = (int)(flagsu32 & 0x3FFF);


                            int minAlt = halfMinRes - 1000;
                            int maxAlt = halfMaxRes - 1000;


                            holder.minAltitude = minAlt;
                            holder.maxAltitude = maxAlt;

                            pathBuilderCommon.Clear();
                            // Each ident digit becomes one directory level. "213" becomes
                            // separator 2 separator 1 separator 3, so the RGB file is
                            // rgbRoot/2/1/3.dds where the separator is a slash.
                            for (int i = 0; i < identstr.Length; i++) {
                                pathBuilderCommon.Append(Path.DirectorySeparatorChar)
                                .Append(identstr.ToCharArray()[i]);
                            }

                            string commonPath = pathBuilderCommon.ToString();

                            holder.rgbPath = this.rgbRootPath + commonPath + ".dds";
                            holder.tagPath = this.tagRootPath + commonPath + ".raw";
                            holder.hPath = this.mntRootPath + commonPath + ".raw";
                            
                            holder.rgbExistsOnDisk = rgbExistsOnDisk;
                            holder.heightmapExistsOnDisk = heightmapExistsOnDisk;

                            // If the summary file repeats an ident, the first record is kept.
                            if (!this.nodeStaticDataDict.ContainsKey(identstr)){
                                this.nodeStaticDataDict.Add(identstr, holder);
                            }

                        }
                        
                    }
                }
            }
            this.isReady = true;
            yield return null;
        }

        /// <summary>
        /// Returns the node's slot and assigns one on first use. Nodes with RGB data take the next
        /// free slot, and others share slot 0 with the dummy tile. Later calls for the same ident
        /// return the same slot without using another. When the free queue is empty, the error is
        /// logged and no mapping is added.
        /// </summary>
        private int MapIdentToTexArrayIdx(string ident, bool hasRGBData = true) {
            if (!this.ident2texarrayMapper.ContainsKey(ident)) {
                try{
                    int freetexindex = 0;
                    if (hasRGBData) {
                        freetexindex = this.freeTexArrayIndices.Dequeue();
                    }
                    this.ident2texarrayMapper.Add(ident, freetexindex);
                } catch(System.InvalidOperationException) {
                    Debug.LogError("freeTexArrayIndices is empty => need larger texArray");
                    Debug.LogError("===========");
                }
            }
            return this.ident2texarrayMapper[ident];
        }

        /// <summary>
        /// Releases a node's slot. Slot 0 is shared, so it is never returned to the free queue,
        /// where it could be handed to a real tile.
        /// </summary>
        private void UnmapIdentToTexArrayIdx(string ident) {
            if (this.ident2texarrayMapper.ContainsKey(ident)) {
                if (this.ident2texarrayMapper[ident] != 0) {
                    this.freeTexArrayIndices.Enqueue(this.ident2texarrayMapper[ident]);
                }
                this.ident2texarrayMapper.Remove(ident);
            }
        }


        /// <summary>
        /// Maps each node in the list that is not yet cached, evicting older cached nodes when
        /// slots run out, and queues the new nodes that have static data for loading. Nodes already
        /// mapped are cache hits and need no work. Returns CacheSizeError if the list exceeds
        /// cacheSize or no slot can be freed.
        /// </summary>
        public WorldModuleState PrepareRequests(List<string> nodes) {
            addedNodes = 0;
            requestedNodes.Clear();
            // size is defined by NECESSARY CACHE = NUMBER OF TILES w fake KEY 
            if (this.cacheSize < nodes.Count) {
                Debug.LogError("Cache size is too small: " + this.cacheSize + " slots in cache, " + nodes.Count + " needed");
                return WorldModuleState.CacheSizeError;
            }
            for (int i = 0; i < nodes.Count; i++) {
                string ident = nodes[i];
                
                if (!this.ident2texarrayMapper.ContainsKey(ident)){
                    // Free up previously used slot 
                    int requeuedCount = 0;
                    // Takes the oldest cached ident. If the current list does not contain it, its
                    // heightmap bytes and slot are released. Otherwise it goes back to the tail,
                    // and requeuedCount stops the loop once every queued ident has been skipped.
                    // For example, with no free slot and a queue [a, b] where both are in nodes,
                    // two requeues make the count 2, and CacheSizeError is returned.
                    while(this.freeTexArrayIndices.Count <= 0){
                        if (requeuedCount >= this.idCachedQueue.Count) {
                            Debug.LogError("Cache size is too small: no texture array slot can be freed for " + nodes.Count + " nodes");
                            return WorldModuleState.CacheSizeError;
                        }
                        string cachedIdent = this.idCachedQueue.Dequeue();
                        
                        // may only Dequeue one but add two entries per for each iteration
                        if (!nodes.Contains(cachedIdent)) {
                            this.nodeStreamedElevationDataDict.Remove(cachedIdent);
                            this.UnmapIdentToTexArrayIdx(cachedIdent);
                        } else {
                            // we need to add again
                            this.idCachedQueue.Enqueue(cachedIdent);
                            requeuedCount += 1;
                        }
                    }
                    // by mapping ident to texarray idx it will take an free indice
                    this.MapIdentToTexArrayIdx(ident, this.nodeStaticDataDict.ContainsKey(ident) && this.nodeStaticDataDict[ident].rgbExistsOnDisk);
                    // Enqueued after mapping, so the new node is the last candidate for eviction.
                    idCachedQueue.Enqueue(ident);
                    
                    // Until its heightmap file is read, the node's CPU heightmap is the dummy
                    // bytes. Eviction removes this entry together with the mapping, which keeps
                    // this Add from meeting an existing key.
                    this.nodeStreamedElevationDataDict.Add(ident, dummyRawHeightmapBytes);

                    // Nodes without static data are mapped and cached but never loaded.
                    if (nodeStaticDataDict.ContainsKey(ident)){
                        requestedNodes.Add(ident);
                    }
                    
                    this.addedNodes +=1;
                } 
                
                // launch will need all the necessary data but shouldn't be slower than loop
            }
            return WorldModuleState.ReadyToRequest;
        }
        
        
        /// <summary>
        /// Thread-pool worker that reads a node's DDS payload and its tag file into the shared
        /// dictionaries. On failure, any missing entry falls back to the dummy RGB bytes or the
        /// zero tag bytes. The finally block increments threadCounter once, so WaitForRequestedData
        /// counts this data kind as done even after an error.
        /// </summary>
        private void LoadRGBBytesFromFile(object obj) {
            string ident = obj as string;
            try {
                string path = this.nodeStaticDataDict[ident].rgbPath;
                if (path != "") {
                    using (FileStream sourceStream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                        // Skips the 128-byte DDS preamble (4-byte magic plus 124-byte header), so
                        // only pixel data remains to match textureRGB's raw size.
                        sourceStream.Position = 128;
                        using (BinaryReader reader = new BinaryReader(sourceStream)){
                            this.rgbRequestsSyncDict.Add(ident, reader.ReadBytes((int)sourceStream.Length - 128));
                        }
                    }

                    // Now for the TAG datatype
                    path = this.nodeStaticDataDict[ident].tagPath;

                    // A missing tag file is not an error; the zero tag bytes are used instead.
                    if (File.Exists(path)){
                        this.tagRequestsSyncDict.Add(ident, File.ReadAllBytes(path));
                    }else{
                        this.tagRequestsSyncDict.Add(ident, this.dummyTagBytes);
                    }

                }
            } catch (System.Exception e) {
                Debug.LogError("Could not read RGB/TAG data for " + ident + ": " + e.Message);
                // These checks prevent a duplicate Add when the RGB read succeeded but the tag
                // read failed.
                if (!this.rgbRequestsSyncDict.ContainsKey(ident)) {
                    this.rgbRequestsSyncDict.Add(ident, this.ddsInfoAndData.imageDataBytes);
                }
                if (!this.tagRequestsSyncDict.ContainsKey(ident)) {
                    this.tagRequestsSyncDict.Add(ident, this.dummyTagBytes);
                }
            } finally {
                lock(counterSyncLock){
                    this.threadCounter +=1;
                }
            }
        }
        
        /// <summary>
        /// Heightmap counterpart of the RGB worker. It reads the whole raw file, falls back to the
        /// dummy heightmap bytes on error, and counts itself done in finally.
        /// </summary>
        private void LoadMNTBytesFromFile(object obj) {
            string ident = obj as string;
            try {
                string hPath = this.nodeStaticDataDict[ident].hPath;
                if (hPath != "") {
                    
                    this.hRequestsSyncDict.Add(ident, File.ReadAllBytes(hPath));
                }
            } catch (System.Exception e) {
                Debug.LogError("Could not read heightmap data for " + ident + ": " + e.Message);
                if (!this.hRequestsSyncDict.ContainsKey(ident)) {
                    this.hRequestsSyncDict.Add(ident, this.dummyRawHeightmapBytes);
                }
            } finally {
                lock(counterSyncLock){
                    this.threadCounter +=1;
                }
            }
        }
        
        
        // Pass obj manually to threadpool worker
        private void TryAddByteLoaderThread(string ident){
            // Queues one worker for each data kind present on disk. LaunchThreads has already
            // counted the kinds that are absent.
            if (this.nodeStaticDataDict[ident].heightmapExistsOnDisk) {
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadMNTBytesFromFile), ident);
            }

            if (this.nodeStaticDataDict[ident].rgbExistsOnDisk) {
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadRGBBytesFromFile), ident);
            }
        }


        public WorldModuleState PrepareThreads() {
            // w guard conditions set at first run
            this.lastThreadIdxLaunched = 0;
            this.threadCounter = 0;
            return WorldModuleState.ThreadsReady;
        }


        /// <summary>
        /// Starts loading every requested node at once. threadCounter is zeroed before any worker
        /// is queued, and absent data kinds are counted immediately so each node totals two. For
        /// example, a node with only a heightmap adds one here and one from its worker.
        /// </summary>
        public WorldModuleState LaunchThreads(int nbOfThreadsToProcess = 1) {
            this.threadCounter = 0;
            for (int i = 0; i < this.requestedNodes.Count; i++) {
                string ident = this.requestedNodes[i];
                
                if (this.nodeStaticDataDict.ContainsKey(ident)) {
                    // NbOfNodes * 2 sync dict write access
                    if (!(this.nodeStaticDataDict[ident].heightmapExistsOnDisk)){
                        lock(counterSyncLock){
                            this.threadCounter += 1;
                        }
                    }

                    if (!(this.nodeStaticDataDict[ident].rgbExistsOnDisk)){
                        lock(counterSyncLock){
                            this.threadCounter += 1;
                        }
                    }

                    // Files may exist but not exist in the dict
                    this.TryAddByteLoaderThread(ident);
                } else {
                    // A node without static data counts both kinds at once.
                    lock(counterSyncLock){
                        this.threadCounter += 2;
                    }
                }

                this.lastThreadIdxLaunched = i + 1;

            }
            return WorldModuleState.ThreadsLaunched;
        }


        public WorldModuleState WaitForRequestedData() {

            // Polled until every requested node has reported both data kinds (2 per node). With no
            // requested nodes the target is 0, so it succeeds at once.
            if (this.threadCounter != this.requestedNodes.Count * 2) {
                return WorldModuleState.WaitingForRequestedData;
            }

            this.lastProcessedNodeIdx = 0;
            return WorldModuleState.RequestedDataRetrieved;
        }

        /// <summary>
        /// Writes up to nbOfNodesToProcess nodes from the front of requestedNodes into the dirty
        /// arrays and removes them, so repeated calls spread uploads across frames. For example, 50
        /// requested nodes in batches of 20 take three calls, leaving 30, then 10, then returning
        /// TexturesReady.
        /// </summary>
        public WorldModuleState MakeTexturesFromRetrievedData(int nbOfNodesToProcess = 1) {
            nbOfNodesToProcess = Mathf.Min(nbOfNodesToProcess, this.requestedNodes.Count);
            for (int i = 0; i < nbOfNodesToProcess; i++) {

                string ident = this.requestedNodes[i];

                if ( this.nodeStaticDataDict.ContainsKey(ident)){
                    // Each processed node's slot is recorded, including slot 0, which
                    // UpdateTextureArray skips.
                    this.writtenIndices.Add(this.ident2texarrayMapper[ident]);

                    if ( this.nodeStaticDataDict[ident].rgbExistsOnDisk){
                        // CopyFrom needs the loaded byte count to equal the staging texture's raw
                        // size, so RGB files must match the no-data DDS in size, format and mips.
                        // Apply uploads the data before the GPU mip copies.
                        var rawRGB = this.textureRGB.GetRawTextureData<byte>();
                        rawRGB.CopyFrom(this.rgbRequestsSyncDict[ident]);
                        this.textureRGB.Apply();

                        for (int j = 0; j < this.textureRGB.mipmapCount; j++) {
                            Graphics.CopyTexture(
                                this.textureRGB, 
                                0, 
                                j, 
                                this.rgbTextureArrayDirty,
                                this.ident2texarrayMapper[ident],
                                j);
                        }
                        this.rgbRequestsSyncDict.Remove(ident);


                        // Tag bytes are written here because the RGB worker loaded them, so nodes
                        // without RGB get no tag write.
                        var rawTag = this.textureTAG.GetRawTextureData<byte>();
                        rawTag.CopyFrom(this.tagRequestsSyncDict[ident]);
                        this.textureTAG.Apply();
                        for (int j = 0; j < this.textureTAG.mipmapCount; j++) {
                            Graphics.CopyTexture(
                                this.textureTAG, 
                                0, 
                                j, 
                                this.tagTextureArrayDirty,
                                this.ident2texarrayMapper[ident],
                                j);
                        }
                        this.tagRequestsSyncDict.Remove(ident);
                        this.lastProcessedNodeIdx += 1;
                    }
                    

                    if (this.nodeStaticDataDict[ident].heightmapExistsOnDisk) {
                        
                        // The loaded bytes replace the dummy entry, so the CPU copy matches the
                        // GPU heightmap.
                        this.nodeStreamedElevationDataDict[ident] = this.hRequestsSyncDict[ident];
                        var rawMNT = this.textureMNT.GetRawTextureData<byte>();
                        rawMNT.CopyFrom(this.nodeStreamedElevationDataDict[ident]);
                        this.textureMNT.Apply();
                        Graphics.CopyTexture(
                                this.textureMNT,
                                0, 
                                0, 
                                this.heightmapTextureArrayDirty,
                                this.ident2texarrayMapper[ident],
                                0);
                        
                        this.hRequestsSyncDict.Remove(ident);
                        //otherwise dirty texture will keep default
                    }
                    else {
                        // Without a heightmap file, the slot's dirty heightmap is set to the dummy
                        // heightmap instead of keeping its earlier contents.
                        Graphics.CopyTexture(
                                this.dummyRawHeightmapTex, 
                                0, 
                                0, 
                                this.heightmapTextureArrayDirty,
                                this.ident2texarrayMapper[ident],
                                0);
                    }
                
                }

            }

            // Processed nodes are removed only after the loop, because the loop indexes from 0.
            this.requestedNodes.RemoveRange(0, nbOfNodesToProcess);


            //update on last batch
            if (this.requestedNodes.Count == 0) {
                return WorldModuleState.TexturesReady;
            }
            else {
                
                return WorldModuleState.RequestedDataRetrieved;
            }


        }
        /// <summary>
        /// Promotes each slot written since the last call from the dirty arrays to the live arrays:
        /// all mips for RGB and tag, one mip for heightmaps. The live arrays keep their earlier
        /// contents until this runs. Slot 0 is skipped, so the live dummy tile stays intact.
        /// </summary>
        public void UpdateTextureArray() {
            for(int i =0; i < this.writtenIndices.Count; i++){
                if ( this.writtenIndices[i] != 0)
                {
                    for (int id_lmip = 0; id_lmip < this.textureRGB.mipmapCount; id_lmip++) {
                        Graphics.CopyTexture(
                            this.rgbTextureArrayDirty, 
                            this.writtenIndices[i],
                            id_lmip, 
                            this.rgbTextureArray,
                            this.writtenIndices[i],
                            id_lmip);
                    }

                    for (int id_lmip = 0; id_lmip < this.textureTAG.mipmapCount; id_lmip++) {
                        Graphics.CopyTexture(
                            this.tagTextureArrayDirty, 
                            this.writtenIndices[i], 
                            id_lmip, 
                            this.tagTextureArray,
                            this.writtenIndices[i], 
                            id_lmip);
                    }

                    Graphics.CopyTexture(
                        this.heightmapTextureArrayDirty, 
                        this.writtenIndices[i], 
                        0, 
                        this.heightmapTextureArray,
                        this.writtenIndices[i], 
                        0);

                }
            }
            
            this.writtenIndices.Clear();
        }
    }

    
    /// <summary>
    /// Pairs a tile name with a two-element UV array allocated for each instance.
    /// </summary>
    public struct TileNameAndUV {
        public string name;
        public float[] uv;

        public TileNameAndUV(string n, float u, float v) {
            this.name = n;
            this.uv = new float[2];
            this.uv[0] = u;
            this.uv[1] = v;
        }
    }

    /// <summary>
    /// Holds a segment from start to end together with a tile GameObject. ToString prints the
    /// object's name and both end points.
    /// </summary>
    public struct RaymarchingStruct {
        public GameObject tileGameObject;
        public Vector3 start;
        public Vector3 end;

        public RaymarchingStruct(GameObject tileGameObj, Vector3 startPoint, Vector3 endPoint) {
            this.tileGameObject = tileGameObj;
            this.start = startPoint;
            this.end = endPoint;
        }
        public override string ToString(){

            return this.tileGameObject.name + " in [ " + this.start + "; " + this.end + " ]";
        }

    }

    /// <summary>
    /// Holds a point together with a tile GameObject. ToString formats it as the name, " @ ", then
    /// the point.
    /// </summary>
    public struct RaymarchingResultStruct {
        public GameObject tileGameObject;
        public Vector3 point;

        public RaymarchingResultStruct(GameObject tileGameObj, Vector3 p) {
            this.tileGameObject = tileGameObj;
            this.point = p;
        }

        public override string ToString(){

            return this.tileGameObject.name + " @ " + this.point;
        }
    }
}
