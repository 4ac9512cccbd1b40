using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class MediaManager
{
    private static MediaManager mInstance;

    public static MediaManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new MediaManager();
        }
        return mInstance;
    }

    private MediaManager()
    {
    }

    public string MediaFolder => Path.Combine(Application.streamingAssetsPath, "medias") + "/";

    public IEnumerator Setup() => throw new NotImplementedException();

    public string GetFile(string pRef) => throw new NotImplementedException();

    public string GetVideo(string pRef) => throw new NotImplementedException();

    public bool IsVideo(string pRef) => throw new NotImplementedException();

    public Texture2D GetTexture(string pRef, FilterMode pFilter = FilterMode.Bilinear, TextureWrapMode pWrap = TextureWrapMode.Clamp, bool pThumbnail = false) => throw new NotImplementedException();

    public string GetTextureFilePath(string pRef) => throw new NotImplementedException();

    public string GetThumbnailPath(string pRef) => throw new NotImplementedException();

    public Sprite GetSprite(string pRef, FilterMode pFilter = FilterMode.Bilinear, TextureWrapMode pWrap = TextureWrapMode.Clamp) => throw new NotImplementedException();

    public Mesh GetMesh(string pRef) => throw new NotImplementedException();

    public Font GetFont(string pRef) => throw new NotImplementedException();

    public GameObject GetGameObjectFromAssetBundle(string pAssetBundleName, string pObjectName) => throw new NotImplementedException();
}
