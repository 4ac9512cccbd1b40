/*
 * Resolves media references to files in the streaming-assets media folder and loads them as
 * textures, sprites, meshes, fonts or asset-bundle objects. Setup indexes every file under that
 * folder by name, with and without extension. GetFile looks references up in that index, and runs
 * Setup itself if the index is still null; every loader reaches its file through GetFile. Textures
 * are cached by path, filter and wrap, sprites by texture and bundles by name, so repeated calls
 * return the same objects until Setup clears the texture and sprite caches. Meshes and fonts are
 * built anew on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class MediaManager
{
    /// <summary>
    /// Created by the first GetInstance call; the private constructor keeps it the only instance.
    /// </summary>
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

    /// <summary>
    /// Ends with "/", so the paths that Directory.GetFiles returns, and so every indexed path,
    /// start with this prefix.
    /// </summary>
    public string MediaFolder => Path.Combine(Application.streamingAssetsPath, "medias") + "/";

    /// <summary>
    /// Compared lower-cased by IsVideo; files with these extensions are never loaded as textures.
    /// </summary>
    private static readonly string[] cVideoExtensions = { ".mp4", ".webm", ".mov", ".avi", ".m4v", ".ogv", ".mkv" };

    // Fichiers du dossier des médias (sous-dossiers compris) par nom, avec et sans extension
    private Dictionary<string, string> mFiles;
    /// <summary>
    /// Keyed by "path|filter|wrap", so one file requested with Point and with Bilinear filtering
    /// gives two separate textures.
    /// </summary>
    private Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();
    /// <summary>
    /// Keyed by texture instance, so a given texture gets one sprite.
    /// </summary>
    private Dictionary<Texture2D, Sprite> mSprites = new Dictionary<Texture2D, Sprite>();
    /// <summary>
    /// Keyed by the name as given, with null stored as "" because dictionary keys cannot be null.
    /// </summary>
    private Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();

    public IEnumerator Setup()
    {
        // The case-insensitive comparer lets "photo.jpg" find "Photo.JPG".
        mFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        mLoaded.Clear();
        mSprites.Clear();
        if (Directory.Exists(MediaFolder))
        {
            // Paths are sorted ordinally before TryAdd, so the first path wins a name clash
            // whatever order the file system gives: with a.jpg and a.png in one folder, "a" maps
            // to a.jpg.
            foreach (string lFile in Directory.GetFiles(MediaFolder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                mFiles.TryAdd(Path.GetFileName(lFile), lFile);
                mFiles.TryAdd(Path.GetFileNameWithoutExtension(lFile), lFile);
            }
        }
        // All the indexing runs before this yield, so a single MoveNext is enough to complete it.
        yield return null;
    }

    // Chemin du fichier d'une référence (nom de fichier, avec ou sans extension, ou url/chemin dont on garde le nom), null si absent
    public string GetFile(string pRef)
    {
        if (mFiles == null)
        {
            // Runs Setup synchronously up to its only yield, which builds the full index.
            IEnumerator lSetup = Setup();
            lSetup.MoveNext();
        }
        string lFile;
        // Only the last path segment is looked up, so "dir/photo.jpg" resolves as "photo.jpg". A
        // null or empty reference gives null.
        return !string.IsNullOrEmpty(pRef) && mFiles.TryGetValue(Path.GetFileName(pRef), out lFile) ? lFile : null;
    }

    public string GetVideo(string pRef) => GetFile(pRef);

    public bool IsVideo(string pRef)
    {
        // Falls back to the reference itself when no file matches, so an unindexed "clip.mp4"
        // still counts as a video by its extension.
        string lFile = GetFile(pRef) ?? pRef;
        return lFile != null && cVideoExtensions.Contains(Path.GetExtension(lFile).ToLowerInvariant());
    }

    public Texture2D GetTexture(string pRef, FilterMode pFilter = FilterMode.Bilinear, TextureWrapMode pWrap = TextureWrapMode.Clamp, bool pThumbnail = false)
    {
        // The thumbnail path can be the full image when no thumbnail could be made.
        string lPath = pThumbnail ? GetThumbnailPath(pRef) : GetTextureFilePath(pRef);
        if (lPath == null)
        {
            return null;
        }
        // For example "…/photo.jpg|Bilinear|Clamp".
        string lKey = lPath + "|" + pFilter + "|" + pWrap;
        Object lTexture;
        // Unity's == also treats a destroyed texture as null, so a texture destroyed elsewhere is
        // loaded again.
        if (!mLoaded.TryGetValue(lKey, out lTexture) || lTexture == null)
        {
            Texture2D lNew = TexturesUtils.TextureFromFile(lPath);
            if (lNew == null)
            {
                // A failed load is not cached, so it is retried on the next call.
                return null;
            }
            lNew.name = Path.GetFileNameWithoutExtension(lPath);
            lNew.filterMode = pFilter;
            lNew.wrapMode = pWrap;
            mLoaded[lKey] = lTexture = lNew;
        }
        return (Texture2D)lTexture;
    }

    /// <summary>
    /// Videos never resolve to a texture path, so GetTexture and GetSprite return null for them.
    /// </summary>
    public string GetTextureFilePath(string pRef) => IsVideo(pRef) ? null : GetFile(pRef);

    // Miniature (256 px) générée au premier appel dans le dossier persistant ; l'image elle-même si elle n'a pu être faite
    public string GetThumbnailPath(string pRef)
    {
        string lFile = GetTextureFilePath(pRef);
        if (lFile == null)
        {
            return null;
        }
        // Thumbnails sit flat in the persistent "thumbnails" folder, named after the source file.
        string lThumbnail = Path.Combine(Application.persistentDataPath, "thumbnails", Path.GetFileName(lFile));
        Directory.CreateDirectory(Path.GetDirectoryName(lThumbnail));
        // A thumbnail older than its source is deleted so that it is generated again from the
        // newer image.
        if (File.Exists(lThumbnail) && File.GetLastWriteTimeUtc(lThumbnail) < File.GetLastWriteTimeUtc(lFile))
        {
            File.Delete(lThumbnail);
        }
        TexturesUtils.GenerateThumbnail(lFile, lThumbnail, 256, 256);
        // Checked after generation: if no thumbnail exists, the full image path is used.
        return File.Exists(lThumbnail) ? lThumbnail : lFile;
    }

    public Sprite GetSprite(string pRef, FilterMode pFilter = FilterMode.Bilinear, TextureWrapMode pWrap = TextureWrapMode.Clamp)
    {
        Texture2D lTexture = GetTexture(pRef, pFilter, pWrap);
        if (lTexture == null)
        {
            return null;
        }
        Sprite lSprite;
        // The null test also catches a destroyed sprite. Because textures are cached per filter
        // and wrap, the same arguments give the same sprite.
        if (!mSprites.TryGetValue(lTexture, out lSprite) || lSprite == null)
        {
            // Covers the whole texture, with the pivot at its centre.
            lSprite = Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f));
            lSprite.name = lTexture.name;
            mSprites[lTexture] = lSprite;
        }
        return lSprite;
    }

    // Fichier .obj : sommets (v), coordonnées de texture (vt) et faces (f, découpées en triangles)
    public Mesh GetMesh(string pRef)
    {
        string lFile = GetFile(pRef);
        if (lFile == null)
        {
            return null;
        }
        List<Vector3> lPositions = new List<Vector3>();
        List<Vector2> lUVs = new List<Vector2>();
        List<Vector3> lVertices = new List<Vector3>();
        List<Vector2> lVertexUVs = new List<Vector2>();
        List<int> lTriangles = new List<int>();
        foreach (string lLine in File.ReadAllLines(lFile))
        {
            string[] lValues = lLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (lValues.Length == 0)
            {
                continue;
            }
            // Values after the keyword. Only the part before a "/" is parsed, in invariant culture
            // so "1.5" reads the same in every locale; unparsable values become 0.
            float[] lNumbers = lValues.Skip(1).Select(v => float.TryParse(v.Split('/')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
            if (lValues[0] == "v")
            {
                lPositions.Add(new Vector3(lNumbers[0], lNumbers[1], lNumbers[2]));
            }
            else if (lValues[0] == "vt")
            {
                lUVs.Add(new Vector2(lNumbers[0], lNumbers[1]));
            }
            else if (lValues[0] == "f")
            {
                // Every face corner becomes its own vertex. A fan from the first corner splits the
                // face: corners at lFirst..lFirst+3 give (lFirst, lFirst+1, lFirst+2) and (lFirst,
                // lFirst+2, lFirst+3).
                int lFirst = lVertices.Count;
                for (int i = 1; i < lValues.Length; i++)
                {
                    string[] lIndices = lValues[i].Split('/');
                    // OBJ indices start at 1.
                    lVertices.Add(lPositions[int.Parse(lIndices[0]) - 1]);
                    // Corners with no texture index, such as "5" or "5//2", get UV (0, 0).
                    lVertexUVs.Add(lIndices.Length > 1 && lIndices[1] != "" ? lUVs[int.Parse(lIndices[1]) - 1] : Vector2.zero);
                    if (i > 2)
                    {
                        lTriangles.AddRange(new[] { lFirst, lVertices.Count - 2, lVertices.Count - 1 });
                    }
                }
            }
        }
        Mesh lMesh = new Mesh();
        lMesh.name = Path.GetFileNameWithoutExtension(lFile);
        // More than 65535 vertices need 32-bit indices. This is set before the vertices and
        // triangles are assigned.
        lMesh.indexFormat = lVertices.Count > 65535 ? UnityEngine.Rendering.IndexFormat.UInt32 : UnityEngine.Rendering.IndexFormat.UInt16;
        lMesh.vertices = lVertices.ToArray();
        lMesh.uv = lVertexUVs.ToArray();
        lMesh.triangles = lTriangles.ToArray();
        // Normals in the file are ignored. Because faces share no vertices, each face is shaded
        // flat.
        lMesh.RecalculateNormals();
        return lMesh;
    }

    public Font GetFont(string pRef)
    {
        string lFile = GetFile(pRef);
        if (lFile == null)
        {
            return null;
        }
        Font lFont = new Font();
        lFont.name = Path.GetFileNameWithoutExtension(lFile);
        return lFont;
    }

    // Objet (instancié) d'un asset bundle du dossier des médias ; chaque bundle n'est chargé qu'une fois
    public GameObject GetGameObjectFromAssetBundle(string pAssetBundleName, string pObjectName)
    {
        AssetBundle lBundle;
        // A null bundle stored by an earlier failed load is loaded again.
        if (!mBundles.TryGetValue(pAssetBundleName ?? "", out lBundle) || lBundle == null)
        {
            string lFile = GetFile(pAssetBundleName);
            // Reading assetBundle on the request makes Unity finish the load synchronously.
            lBundle = lFile != null ? AssetBundle.LoadFromFileAsync(lFile).assetBundle : null;
            mBundles[pAssetBundleName ?? ""] = lBundle;
        }
        // Reading asset likewise completes the load at once. Each call instantiates a new copy of
        // the bundle's object.
        GameObject lObject = lBundle != null ? lBundle.LoadAssetAsync<GameObject>(pObjectName).asset as GameObject : null;
        return lObject != null ? Object.Instantiate(lObject) : null;
    }
}
