// Stand-in for Unity's UnityEngine.AssetBundle: here a bundle is a folder of assets in the Resources format (engine not available here).
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string folder;
        AssetBundle() { }

        // Loads at once; a missing bundle gives a null assetBundle and an error in the log, as Unity.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest();
            if (Directory.Exists(path)) r.assetBundle = new AssetBundle { folder = path, name = Path.GetFileName(path) };
            else Debug.LogError("Unable to open archive file: " + path);
            r.Complete();
            return r;
        }

        // <folder>/<name>.prefab.json, <name>.png, … read as Resources.Load reads them.
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var r = new AssetBundleRequest { asset = Resources.LoadFile(Path.Combine(folder, name), typeof(T)) };
            r.Complete();
            return r;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest() { }
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() { }
        public Object asset { get; internal set; }
    }
}
