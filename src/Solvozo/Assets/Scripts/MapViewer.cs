/*
 * Displays a large tiled map inside a zoomable scroll view, and adds a button that downloads,
 * unpacks and toggles it. PDFModule reads the map location from the style, fetches a zip into the
 * media folder and extracts it, and its button creates or closes a MapViewer. MapViewer lays out
 * the popup, then attaches a GridCreator to its content. GridCreator asks Atlas for the tile set
 * that matches the file name, sizes the content to whole 2048-pixel tiles and creates one RawImage
 * per tile over successive frames. Atlas loads tile images from disk on first request and caches
 * them, and caches each atlas by file name in a static dictionary; MapViewer.OnOpen waits on
 * GridCreator.load before removing the loading image.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// One tile set on disk: a folder of images named "{vertical offset}_{horizontal offset}" in
/// pixels, each covering a 2048x2048 cell, loaded lazily and kept in a flat array.
/// </summary>
public class Atlas
{

    /// <summary>
    /// Tile size in pixels. File names, grid indices and area lookups all multiply or divide by
    /// these values, so they must match the size the tiles were cut at.
    /// </summary>
    static int width = 2048, height = 2048;

    /// <summary>
    /// Atlases keyed by the file name passed to GetAtlas. The dictionary is created lazily there,
    /// so loadAtlas relies on GetAtlas having run first.
    /// </summary>
    static Dictionary<string, Atlas> fileToAtlas;
    public string directory;
    /// <summary>
    /// Number of tile files found when the atlas was built; it also sets the array length and the
    /// row bound checked in GetTile.
    /// </summary>
    public int Cells;
    /// <summary>
    /// Tiles per row: the largest horizontal offset / 2048 + 1.
    /// </summary>
    public int rowMax;

    /// <summary>
    /// Loaded tiles, indexed by rowMax * y + x + 1; the array has Cells + 1 slots. Example: with
    /// rowMax 2 and Cells 4, tile (x 1, y 1) lands in slot 4 of 5.
    /// </summary>
    Texture2D[] m_storedObjects;

    /// <summary>
    /// Starts at the origin, and its size is the largest horizontal and vertical tile offsets
    /// found, so it reaches the start of the last tile, not its end.
    /// </summary>
    public Rect m_bounds;

    Atlas(int maxSize, int rowsize, Rect bounds, string Dir)
    {
        directory = Dir;        
        Cells = maxSize;
        rowMax = rowsize;
        m_bounds = bounds;

        m_storedObjects = new Texture2D[maxSize + 1] ;
    }

    /// <summary>
    /// Loads the tile at grid cell (x, y) from disk, stores it and returns it, or returns null when
    /// no file exists. It looks for .dds, then .jpg, then .png. Example: x 1, y 0 looks for
    /// "0_2048.dds" first.
    /// </summary>
    Texture2D Add(int x, int y)
    {
        int w = x * width;
        int h = y * height;

        string path = Path.Combine(directory, h + "_" + w + ".dds");
        if (File.Exists(path))
        {
            // DDS data is uploaded as raw bytes in the format read from its header, without
            // mipmaps, so the header must describe the bytes exactly.
            DDSInfoAndData info = DDSHandler.ReadDDSInfoAndDataFromFile(path);
            Texture2D loadedDDS = new Texture2D(info.width, info.height, info.format, false);
            loadedDDS.LoadRawTextureData(info.imageDataBytes);
            loadedDDS.name = Path.GetFileNameWithoutExtension(path);
            loadedDDS.Apply();
            m_storedObjects[rowMax * y + x + 1] = loadedDDS;

            return m_storedObjects[rowMax * y + x + 1];
        }
        else
        {
            path = Path.Combine(directory, h + "_" + w + ".jpg");
            if (!File.Exists(path))
            {
                path = Path.Combine(directory, h + "_" + w + ".png");
                if(!File.Exists(path))
                    return null;
            }
            Texture2D jpg = TexturesUtils.TextureFromFile(path, FilterMode.Bilinear, TextureWrapMode.Clamp);
            jpg.name = Path.GetFileNameWithoutExtension(path);

            m_storedObjects[rowMax * y + x + 1] = jpg;

            return m_storedObjects[rowMax * y + x + 1];
        }
    }

    /// <summary>
    /// True only when inCurrent lies entirely inside current. The far edges of inCurrent are
    /// compared against current's width and height, which equal its far edges because the atlas
    /// bounds start at the origin.
    /// </summary>
    bool rectOverlap(Rect current, Rect inCurrent)
    {
        if (current.x <= inCurrent.x && current.y <= inCurrent.y  &&
            current.width >= inCurrent.x + inCurrent.width && 
            current.height >= inCurrent.y + inCurrent.height) 
                    return true;
        return false;
    }

    /// <summary>
    /// Returns the cached tile or loads it; coordinates outside the range give null. The argument
    /// order is y, x, while Add takes x, y.
    /// </summary>
    public Texture2D GetTile(int y, int x)
    {
        if (x > rowMax || x < 0 || y > Cells / rowMax || y < 0) return null;

        if (m_storedObjects[rowMax * y + x + 1] != null)
            return m_storedObjects[rowMax * y + x + 1];
        return Add(x, y);
    }
    
    /// <summary>
    /// Returns the tiles covering area as [row, column], or null when area is not inside the atlas
    /// bounds. The counts are area size / 2048 + 1, and the first tile is area.x / 2048, area.y /
    /// 2048. Example: area (0, 0, 4096, 2048) gives 3 columns and 2 rows, starting at tile (0, 0).
    /// Missing tiles load on demand and can stay null.
    /// </summary>
    public Texture2D[,] RetrieveObjectsInArea(Rect area)
    {
        if(rectOverlap(m_bounds, area))
        {
            int row = (int) area.width / width + 1;
            int col = (int) area.height / height + 1;

            Texture2D[,] areaTex = new Texture2D[col, row];
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    int x = (int)area.x / width + i;
                    int y = (int)area.y / height + j;
                    if (m_storedObjects[rowMax * y + x + 1] != null)
                        areaTex[j, i] = m_storedObjects[rowMax * y + x + 1];
                    else
                    {
                        areaTex[j, i] = Add(x, y);
                    }
                }
            }
            return areaTex;
        }
        return null;
    }

    /// <summary>
    /// Builds the atlas for FileName from the folder with the same path minus its extension, e.g.
    /// "maps/city.zip" becomes "maps/city". Only the first format found is scanned: .dds, then
    /// .png, then .jpg. With none found, it logs and returns null.
    /// </summary>
    static Atlas loadAtlas(string FileName)
    {
        string dirName = Path.GetDirectoryName(FileName);
        dirName = Path.Combine(dirName, Path.GetFileNameWithoutExtension(FileName));

        int maxRow = 0;
        int maxCol = 0;
        // "_(\d+)" matches the first underscore and the digits after it, giving the horizontal
        // offset; "(\d+)_" matches the digits before it, giving the vertical offset. A name
        // without both parts makes int.Parse throw on the empty match.
        string rowPattern = @"_(\d+)";
        string colPattern = @"(\d+)_";
        Regex rowRegex = new Regex(rowPattern);
        Regex colRegex = new Regex(colPattern);
        DirectoryInfo dirInfo = new DirectoryInfo(dirName);
        FileInfo[] fileInfo = dirInfo.GetFiles("*.dds");
         if(fileInfo.Length == 0)
        {
             fileInfo = dirInfo.GetFiles("*.png");
            if(fileInfo.Length == 0)
            {
                fileInfo = dirInfo.GetFiles("*.jpg");
                if(fileInfo.Length == 0)
                {
                    Debug.LogError("can't read files");
                    return null;
                }
            }
        }
        foreach (FileInfo fi in fileInfo)
        {
            int w = int.Parse(rowRegex.Match(fi.Name).Value.Replace("_", string.Empty));
            int h = int.Parse(colRegex.Match(fi.Name).Value.Replace("_", string.Empty));

            if (w > maxRow)
                maxRow = w;

            if (h > maxCol)
                maxCol = h;
        }
        // Holds (largest horizontal offset, largest vertical offset) and is used as the bounds
        // size.
        Vector2 bounds = new Vector2(maxRow, maxCol);

        maxRow = maxRow/width ;

        // Dictionary.Add throws if the key is already present; GetAtlas checks for it before
        // calling here.
        fileToAtlas.Add(
            FileName,
            new Atlas(
                fileInfo.Length,
                maxRow + 1,
                new Rect(Vector2.zero, bounds),
                dirName
                ));

        return fileToAtlas[FileName];
    }

    /// <summary>
    /// Returns the cached atlas, or builds one when the folder exists and holds any file. It
    /// returns null when the folder is missing, empty or has no usable images. Failures are not
    /// cached, so a later call tries again.
    /// </summary>
    public static Atlas GetAtlas(string FileName)
    {
        if (fileToAtlas == null) fileToAtlas = new Dictionary<string, Atlas>();

        if (fileToAtlas.ContainsKey(FileName))
            return fileToAtlas[FileName];
        string dirName = Path.GetDirectoryName(FileName);
        dirName = Path.Combine(dirName, Path.GetFileNameWithoutExtension(FileName));
        if (Directory.Exists(dirName) && Directory.GetFiles(dirName).Length > 0)
            return loadAtlas(FileName);
        return null;
    }

}

/// <summary>
/// Fills its RectTransform with one RawImage child per atlas tile, placed by anchors, and raises
/// load so MapViewer can hide its loading image.
/// </summary>
public class GridCreator : MonoBehaviour
{
    List<GameObject> activeTiles = new List<GameObject>();
    /// <summary>
    /// Tile objects keyed by "y_x"; Add throws on a repeated name.
    /// </summary>
    Dictionary<string, GameObject> allTiles = new Dictionary<string, GameObject>();
    private Atlas atlas;

    /// <summary>
    /// Set true when Init finishes or finds no atlas; MapViewer.OnOpen polls it.
    /// </summary>
    public bool load = false;

    private Rect Canvas;

    int chunksize = 2048;
    int rowCount = 0;
    int colCount = 0;

    /// <summary>
    /// Coroutine started by MapViewer. It sets load immediately when no atlas exists, so the
    /// viewer's wait ends.
    /// </summary>
    public IEnumerator Init(string filename, PinchableScrollRect PinchRect)
    {
        Atlas atlasInfo = Atlas.GetAtlas(filename);
        if(atlasInfo == null)
        {
            load = true;
            yield break;
        }

        yield return null;
        atlas = atlasInfo;
        Rect bounds = atlas.m_bounds;
        Canvas = BaseApplication.GetInstance().MainCanvas.pixelRect;
        RectTransform rectT = GetComponent<RectTransform>();
        // Tile counts are bounds / 2048 + 1, since the bounds hold the last tile's offset.
        // Example: largest offsets of 4096 x 2048 give 3 x 2 tiles and a 6144 x 4096 content.
        rowCount = (int)bounds.width / chunksize;
        colCount = (int)bounds.height / chunksize;
        rowCount++;
        colCount++;
        rectT.sizeDelta = new Vector2(rowCount * chunksize, colCount * chunksize);
        rectT.anchoredPosition = new Vector2(0, -colCount * chunksize);

        // The zoom values scale with tiles per row: min = rowCount * 0.01, max = rowCount * 0.1,
        // modifier = rowCount * 0.05. Example: 3 tiles per row give 0.03, 0.3 and 0.15.
        float min = rowCount * 10f / 100f / 10f;
        float max = rowCount * 10f / 100f;
        float modifier = rowCount * 10f / 100f / 2f;
        PinchRect.setinitialZoom(min, max, modifier);

        for (int j = 0; j < colCount; j++)
        {
            for (int i = 0; i < rowCount; i++)
            {
                // Starts one tile coroutine per frame to spread out texture loading, going row by
                // row from the top.
                StartCoroutine(AddObject(j, i));
                yield return null;
            }
        }
        yield return null;

        // Raised after every tile coroutine has been started; Init does not wait for each of them
        // to finish.
        load = true;
    }

    /// <summary>
    /// Creates the tile object first and adds its image a frame later. The anchors split the parent
    /// into rowCount x colCount cells, with row 0 at the top. Example: in a 2 x 2 grid, y 0 and x 1
    /// give anchors (0.5, 0.5) to (1, 1), the top-right quarter.
    /// </summary>
    IEnumerator AddObject(int y, int x)
    {

        GameObject obj = new GameObject(y + "_" + x) as GameObject;
        obj.transform.SetParent(transform);
        RectTransform rectt = obj.AddComponent<RectTransform>();
        rectt.sizeDelta = Vector2.one;
        rectt.localScale = Vector2.one;
        rectt.anchoredPosition = Vector2.zero;
        rectt.anchorMin = new Vector2((float)x / (float)rowCount, 1 - (float)(y + 1) / (float)colCount);
        rectt.anchorMax = new Vector2((float)(x + 1) / (float)rowCount, 1 - (float)(y) / (float)colCount);
        yield return null;

        RawImage rawImageTile = obj.AddComponent<RawImage>();
        Texture2D tex = atlas.GetTile(y, x);
        // DXT1 tiles get a negative UV height, which flips them vertically; other textures, and a
        // null tile, use the normal UV rect.
        if(tex != null && tex.format == TextureFormat.DXT1)
            rawImageTile.uvRect = new Rect(Vector2.zero, new Vector2(1, -1));
        else
            rawImageTile.uvRect = new Rect(Vector2.zero, new Vector2(1, 1));
        rawImageTile.texture = tex;
        allTiles.Add(obj.name, obj);
        yield return null;
    }


}

/// <summary>
/// Map popup. The three-argument Init lays out the logo, QR image and close button from the style,
/// and the four-argument Init also starts the tile grid. OnOpen needs the four-argument Init to
/// have run, since it reads content, grid and PinchRect.
/// </summary>
public class MapViewer : MonoBehaviour
{
    public RectTransform RectTr { get; set; }

    const float openDuration = 0.3f;

    private GridCreator grid;
    private PinchableScrollRect PinchRect;

    /// <summary>
    /// Taken from the screen size when the component is created; OnOpen grows the popup to this
    /// size.
    /// </summary>
    Vector2 size = new Vector2(Screen.width, Screen.height);
    GameObject content;
    public DataNode CurrentData { get; set; }

    private Style _Style;
    public bool IsPopup { get { return true; } }

    private Texture2D m_Texture;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // Stretches the popup over the canvas by zeroing both offsets.
        RectTr.offsetMax = RectTr.offsetMin = Vector3.zero;

        CurrentData = pDesc;
        _Style = pStyle;

        RectTransform logoRTr = transform.Find("Logo").GetComponent<RectTransform>();
        // Padding vectors are (left, top, right, bottom): offsetMin takes left and bottom, and
        // offsetMax takes the negated right and top.
        Vector4 padding = pStyle.GetVec4(PDFModuleStyle.MapButtonPadding);
        logoRTr.offsetMin = new Vector2(padding.x, padding.w);
        logoRTr.offsetMax = new Vector2(-padding.z, -padding.y);
        // The logo and QR image are optional and are hidden when the style has no value for them.
        if (_Style.InfoExistAndNotNullOrEmpty(PDFModuleStyle.MapLogo))
            logoRTr.GetComponentInChildren<Image>().sprite = _Style.GetSprite(PDFModuleStyle.MapLogo);
        else
            logoRTr.gameObject.SetActive(false);

        RectTransform qrRTr = transform.Find("QRCode").GetComponent<RectTransform>();
        padding = pStyle.GetVec4(PDFModuleStyle.MapQRPadding);
        qrRTr.offsetMin = new Vector2(padding.x, padding.w);
        qrRTr.offsetMax = new Vector2(-padding.z, -padding.y);
        if (_Style.InfoExistAndNotNullOrEmpty(PDFModuleStyle.MapQR))
            qrRTr.GetComponentInChildren<Image>().sprite = _Style.GetSprite(PDFModuleStyle.MapQR);
        else
            qrRTr.gameObject.SetActive(false);

        RectTransform closeRTr = transform.Find("CloseButton").GetComponent<RectTransform>();
        closeRTr.GetComponentInChildren<Image>().sprite = _Style.GetSprite(PDFModuleStyle.CloseMapIcon);
        closeRTr.GetComponent<Button>().onClick.AddListener(delegate
        {
            GameObject.Destroy(gameObject);
        });
        padding = pStyle.GetVec4(PDFModuleStyle.CloseMapPadding);
        closeRTr.offsetMin = new Vector2(padding.x, padding.w);
        closeRTr.offsetMax = new Vector2(-padding.z, -padding.y);

        // Collapses the popup to zero size so OnOpen can grow it.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0.0f);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);

    }

    public void Init(DataNode pDesc, Transform pParent, string fileName, Style pStyle)
    {
        Init(pDesc, pParent, pStyle);

        // The map file name is resolved through MediaManager before GridCreator passes it to
        // Atlas.GetAtlas.
        fileName = MediaManager.GetInstance().GetFile(fileName);
        PinchRect = GetComponentInChildren<PinchableScrollRect>();
        content = transform.Find("Viewer/Content").gameObject;
        grid = content.AddComponent<GridCreator>();
        StartCoroutine(grid.Init(fileName, PinchRect));
    }

    /// <summary>
    /// Grows the popup from zero to size over openDuration with Hermite easing, then snaps to the
    /// exact size because the last step can pass 1. Example: 0.15 s in, the factor is 0.5.
    /// </summary>
    public IEnumerator OnOpen()
    {
        float startTime = Time.time;
        float elapsedTime = 0.0f;
        while (elapsedTime < 1.0f)
        {
            elapsedTime = (Time.time - startTime) / openDuration;
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathfx.Hermite(0.0f, size.x, elapsedTime));
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathfx.Hermite(0.0f, size.y, elapsedTime));
            yield return null;
        }
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // When start coordinates are set, the content is panned to them, with y converted by
        // subtracting it from the content height. Deceleration is zeroed during the move so scroll
        // inertia does not carry the content on, then restored.
        if (_Style.InfoExist(PDFModuleStyle.MapCoords.Value))
        {
            Vector2 Coords = _Style.GetVec3(PDFModuleStyle.MapCoords);
            RectTransform contRTr = content.GetComponent<RectTransform>();
            Coords = new Vector2(Coords.x, contRTr.sizeDelta.y - Coords.y);
            float rate = PinchRect.decelerationRate;
            PinchRect.decelerationRate = 0.0f;
            yield return new WaitForSeconds(0.1f);
            // Scales the target by the current zoom (x scale) and negates it, so the content moves
            // opposite to the target point.
            contRTr.localPosition = -Coords * contRTr.localScale.x;
            yield return new WaitForSeconds(0.2f);
            PinchRect.decelerationRate = rate;
        }
        // The loading image stays until GridCreator reports load, which also happens when no atlas
        // was found.
        while (!grid.load)
            yield return null;

        GameObject.Destroy(transform.Find("Viewer/LoadingImg").gameObject);
    }

    public IEnumerator OnClose()
    {
        GameObject.Destroy(gameObject);
        yield return null;
    }
}

/// <summary>
/// Style keys for the map module, each with a name, value type and description; GetRefClassName
/// ties them to "PDFModule".
/// </summary>
public class PDFModuleStyle : InfosEnum
{
    public static PDFModuleStyle MapFile = new PDFModuleStyle("PDFModule_MapFile", InfosType.String, "Lien sur la map à afficher");
    public static PDFModuleStyle MapCoords = new PDFModuleStyle("PDFModule_MapCoords", InfosType.Vector3, "Coordonnées de départ sur la carte");


    public static PDFModuleStyle MapButtonImage = new PDFModuleStyle("PDFModule_MapButton", InfosType.Image, "Image du bouton permettant d'ouvrir la map");
    public static PDFModuleStyle MapButtonPadding = new PDFModuleStyle("PDFModule_MapButton_Padding", InfosType.Vector4, "Padding du bouton sur le menu principal (left, top, right, bottom)");

    public static PDFModuleStyle MapLogo = new PDFModuleStyle("PDFModule_LogoOnMap", InfosType.Image, "Logo affiché sur la carte");
    public static PDFModuleStyle MapLogoPadding = new PDFModuleStyle("PDFModule_MapLogo_Padding", InfosType.Vector4, "Padding du logo de la map (left, top, right, bottom)");

    public static PDFModuleStyle CloseMapIcon = new PDFModuleStyle("PDFModule_CloseMapIcon", InfosType.Image, "Couleur du bouton de fermeture");
    public static PDFModuleStyle CloseMapPadding = new PDFModuleStyle("PDFModule_CloseMapPadding", InfosType.Vector4, "Padding du bouton de fermeture (left, top, right, bottom)");

    public static PDFModuleStyle MapQR = new PDFModuleStyle("PDFModule_MapQR", InfosType.Image, "Image pour afficher une autre info sur la carte 2D");
    public static PDFModuleStyle MapQRPadding = new PDFModuleStyle("PDFModule_MapQRPadding", InfosType.Vector4, "Padding de l'image QR (left, top, right, bottom)");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public override string GetRefClassName()
    {
        return "PDFModule";
    }

    public PDFModuleStyle(string name, InfosType type, string desc) :
        base(name, type, desc, null)
    {
    }

}


/// <summary>
/// When the style names a map file, adds a map button to the main canvas, fetches the map archive,
/// and opens or closes a MapViewer on each click.
/// </summary>
public class PDFModule : MonoBehaviour, IModule
{
    private Style mCurrentStyle;
    private GameObject MapButtonObj;
    private MenuManager lMenu;

    public void Activate()
    {
        gameObject.SetActive(true );
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    /// <summary>
    /// Does nothing when MapFile is missing or empty; otherwise it creates the button and waits for
    /// the download.
    /// </summary>
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        if(!pStyle.InfoExistAndNotNullOrEmpty(PDFModuleStyle.MapFile))
            yield break;

        lMenu = BaseApplication.GetInstance().MenuMgr;

        mCurrentStyle = pStyle;

        MapButtonObj = Instantiate(Resources.Load("MapButton"), BaseApplication.GetInstance().MainCanvas.transform) as GameObject;
        MapButtonObj.transform.SetAsLastSibling();
        Button but = MapButtonObj.GetComponent<Button>();
            but.onClick.AddListener(delegate { 
            MapButtonClicked();
        });       
        but.image.sprite = mCurrentStyle.GetSprite(PDFModuleStyle.MapButtonImage);
        Vector4 padding = pStyle.GetVec4(PDFModuleStyle.MapButtonPadding);
        but.image.rectTransform.offsetMin = new Vector2(padding.x, padding.w);
        but.image.rectTransform.offsetMax = new Vector2(-padding.z, -padding.y);



        yield return DownloadMapFolder();
    }

    IEnumerator DownloadMapFolder()
    {
        // The archive address is the map file's address with ".pdf" replaced by ".zip". It is
        // saved into the media folder under the same file name.
        string filePath = mCurrentStyle.GetString(PDFModuleStyle.MapFile).Replace(".pdf", ".zip");
        string destFilePath = Path.Combine(MediaManager.GetInstance().MediaFolder, Path.GetFileName(filePath));
        // Skips the download when a folder named like the archive without ".zip" already exists.
        if (Directory.Exists(destFilePath.Replace(".zip", "")))
            yield break;

        UnityWebRequest www = new UnityWebRequest(filePath);
        www.downloadHandler = new DownloadHandlerFile(destFilePath);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            yield break;
        }

        ICSharpCode.SharpZipLib.Zip.FastZip fz = new ICSharpCode.SharpZipLib.Zip.FastZip();
        // Extracts into the media folder next to the zip, with an empty filter.
        fz.ExtractZip(destFilePath, Path.GetDirectoryName(destFilePath), "");        
    }

    /// <summary>
    /// Toggles the viewer: it creates and opens one when none is found under the menu manager, and
    /// otherwise closes the one found.
    /// </summary>
    private void MapButtonClicked()
    {
        MapViewer mapview = BaseApplication.GetInstance().MenuMgr.GetComponentInChildren<MapViewer>();

        if (mapview == null)
        {
            GameObject obj = Instantiate(Resources.Load("MapViewer"), transform) as GameObject;
            obj.GetComponent<MapViewer>().Init(null, transform, mCurrentStyle.GetString(PDFModuleStyle.MapFile), mCurrentStyle);
            StartCoroutine(obj.GetComponent<MapViewer>().OnOpen());
        }
        else
            StartCoroutine(mapview.OnClose());
    }

    public void UpdateLanguage()
    {
    }

    private void Update()
    {
        UpdateModule();
    }

    /// <summary>
    /// Called every frame from Update; shows the map button only while the menu is at "/". It does
    /// nothing until Setup has set lMenu and the button.
    /// </summary>
    public void UpdateModule()
    {
        if(MapButtonObj != null && lMenu != null)
            MapButtonObj.gameObject.SetActive(lMenu.CurrentUrl == "/");
    }
}
