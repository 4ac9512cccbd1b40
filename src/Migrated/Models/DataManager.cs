/*
 * Loads the app's JSON content for every configured language into a tree of DataNode objects and
 * answers lookups on it. Setup loads "fr" first and then each other language, reading every file
 * in the streamingAssets folder "json-<language>". Each file's menu, legend, dynamic_screen and
 * mobility sections are passed to LoadAllInfos. Each section is loaded in two passes:
 * CreateDataInfoAndCount flattens the JSON tree into mInfos, recording each entry's parent path,
 * and then CreateData builds the nodes, recursing through LoadData and DuplicateData. Every node
 * is indexed per language both by id and by URL path, and GetNode accepts either form. All loading
 * runs as nested coroutines on the CoroutineObject instance and yields often so the loading screen
 * can update.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using SimpleJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Linq;

public class DataManager
{
    #region VARIABLES
    private const string cIdMenuTag = "id";
    private const string cNameMenuTag = "nom";
    private const string cEltsMenuTag = "fiches";
    private const string cMenuTag = "menu";
    private const string cMediaTag = "media";
    private const string cIdCardTag = "id";

    public const string cStyleTag = "type";
    public const string cGeometryTag = "geometry";

    /// <summary>
    /// Created on the first GetInstance call; the private constructor keeps this the only instance.
    /// </summary>
    private static DataManager mInstance;

    /// <summary>
    /// Language, then node id, then node. Ids are unique per language: LoadData reuses the first
    /// node for a repeated id, and CreateData skips the repeat.
    /// </summary>
    private Dictionary<string, Dictionary<string, DataNode>> mAllNodesById = new Dictionary<string, Dictionary<string, DataNode>>();
    /// <summary>
    /// Language, then slash-separated path, then node. Paths start with the section prefix, e.g.
    /// "/legend/a/b".
    /// </summary>
    private Dictionary<string, Dictionary<string, DataNode>> mAllNodesByUrl = new Dictionary<string, Dictionary<string, DataNode>>();
    /// <summary>
    /// Flat list filled by the first pass of LoadAllInfos and consumed by its second pass; it is
    /// cleared at the start of each section.
    /// </summary>
    private List<Info> mInfos = new List<Info>();
    /// <summary>
    /// totalNodes counts the entries of the current section and totalNodeLoaded counts the entries
    /// built; LoadData shows their ratio as progress.
    /// </summary>
    private int totalNodes; //Ne pas mettre dans LoadDatabase car utiliser dans une autre Coroutine
    private int totalNodeLoaded; //Ne pas mettre dans LoadDatabase car utiliser dans une autre Coroutine

    #endregion

    #region SINGLETON

    public static DataManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new DataManager();
        }
        return mInstance;
    }

    private DataManager()
    {

    }

    #endregion

    #region METHODS

    /// <summary>
    /// Recreates the id index before loading, and loads the French content first.
    /// </summary>
    public IEnumerator Setup()
    {
        mAllNodesById = new Dictionary<string, Dictionary<string, DataNode>>();
        List<string> languages = ConfigurationManager.GetLanguages();

        yield return CoroutineObject.GetInstance().StartCoroutine(LoadLanguage()); //Default Language 
        // fr was already loaded by the parameterless call above; removing it keeps it from loading
        // twice.
        languages.Remove("fr");
        for (int i = 0; i < languages.Count; ++i)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(LoadLanguage(languages[i]));
        }
    }

    private IEnumerator LoadLanguage(string language = "fr")
    {
        LoadingManager.SetInfo("Chargements des langues (" + language + ")");

        // Each language has its own folder, e.g. "json-en", and every file in it is loaded in the
        // order Directory.GetFiles returns them.
        string zPath = Path.Combine(Application.streamingAssetsPath, "json-" + language);

        foreach (var file in Directory.GetFiles(zPath))
        {
            Debug.Log("Load : " + file);
            yield return CoroutineObject.GetInstance().StartCoroutine(LoadFile(file, language));
        }
    }

    private IEnumerator LoadFile(string pPath, string pLanguage)
    {
        LoadingManager.SetInfo("Chargement des fichiers (" + pLanguage + ")");
        // Yields one frame so the new info text can render before the blocking file read.
        yield return null;

        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();

        string fileContents = File.ReadAllText(pPath);

        stopWatch.Stop();
        Debug.Log("Lecture du fichier : " + stopWatch.ElapsedMilliseconds);
        stopWatch.Reset();

        stopWatch.Start();

        JSONNode AppNode = JSON.Parse(fileContents);


        stopWatch.Stop();

        // The menu section keeps an empty prefix, so its top-level paths are "/<id>"; the other
        // sections get a prefix such as "/legend".
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cMenuTag], pLanguage));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode["legend"], pLanguage, "/legend"));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode["dynamic_screen"], pLanguage, "/dynamicScreen"));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode["mobility"], pLanguage, "/mobility"));
    }

    /// <summary>
    /// Per-language dictionaries are created on demand here, so later code can index them by
    /// language without checking.
    /// </summary>
    private IEnumerator LoadAllInfos(JSONNode pRoot, string pLanguage, string baseUrl = "")
    {
        if (!mAllNodesById.ContainsKey(pLanguage))
        {
            mAllNodesById.Add(pLanguage, new Dictionary<string, DataNode>());
        }
        if (!mAllNodesByUrl.ContainsKey(pLanguage))
        {
            mAllNodesByUrl.Add(pLanguage, new Dictionary<string, DataNode>());
        }

        totalNodes = 0;

        mInfos.Clear();
        LoadingManager.SetInfo("Chargement des données");
        yield return null;
        for (int i = 0; i < pRoot.Count; ++i)
        {
            // Yielding the nested enumerator makes Unity run the whole recursive walk inside this
            // coroutine before the build pass starts.
            yield return CreateDataInfoAndCount(pRoot[i], baseUrl);
        }

        // Each entry yields a frame before and after it is built. Progress is the entry index over
        // the entry count, e.g. entry 3 of 12 shows 0.25.
        for (int i = 0; i < mInfos.Count; i++)
        {
            yield return null;
            CreateData(mInfos[i], pLanguage);
            LoadingManager.SetSecondCompletion((float)i / mInfos.Count);
            yield return null;
        }
    }

    /// <summary>
    /// Pre-order walk that records each node with its parent's path, then visits its "menu"
    /// children and then its "fiches" children under its own path. Example: id "a" under "/legend"
    /// with a child "b" gives Info(a, "/legend") and then Info(b, "/legend/a"). Unlike LoadData, it
    /// does not look at the "fiche" key.
    /// </summary>
    private IEnumerator CreateDataInfoAndCount(JSONNode pData, string pURL)
    {
        totalNodes++;
        mInfos.Add(new Info(pData, pURL));

        // Store id
        string id = (string)pData[cIdMenuTag];
        pURL = pURL + "/" + id;

        // Récupération des sous menus
        JSONNode lMenuNode = pData[cMenuTag];

        // Si sous menu on load les éléments dedans
        if (lMenuNode != null)
        {
            for (int i = 0; i < lMenuNode.Count; ++i)
            {
                yield return CreateDataInfoAndCount(lMenuNode[i], pURL);
            }
        }

        // Récupération des données menu fiches
        JSONNode lFichesNode = pData[cEltsMenuTag];

        // Si menu on load les éléments dedans
        if (lFichesNode != null)
        {
            for (int i = 0; i < lFichesNode.Count; ++i)
            {
                yield return CreateDataInfoAndCount(lFichesNode[i], pURL);
            }
        }
    }

    /// <summary>
    /// Builds one recorded entry and its whole subtree through LoadData. Because mInfos also holds
    /// every descendant, later entries without copy_id find their id already indexed and do
    /// nothing.
    /// </summary>
    private void CreateData(Info pInfo, string pLanguage)
    {
        // Store id
        string id = (string)pInfo.Node[cIdMenuTag];
        string newUrl = pInfo.URL + "/" + id;

        // The node's "name", if it has one, is shown on its own line of the loading text.
        var message = (pInfo.Node["name"] != null) ? ("\n" + (string)pInfo.Node["name"]) : "";
        LoadingManager.SetInfo("Chargement des données : " + message + "," + pLanguage + " ");
        // A copy_id entry creates no node of its own. Instead, the node it references (by id or by
        // path) is cloned under this entry's parent path, with no parent node to attach it to.
        if (pInfo.Node["copy_id"] != null)
        {
            DataNode nodeToCopy = GetNode((string)pInfo.Node["copy_id"], pLanguage);
            DuplicateData(nodeToCopy, pInfo.URL, pLanguage, null);
        }
        else
        {
            if (!mAllNodesById[pLanguage].ContainsKey(id))
            {
                // The display name is "name", falling back to "nom".
                string nodeName = (string)pInfo.Node["name"];
                if (string.IsNullOrEmpty(nodeName))
                {
                    nodeName = (string)pInfo.Node[cNameMenuTag];
                }

                var currentNode = new DataNode(id, newUrl, pInfo.Node, nodeName);
                // If the map object fails to build, only a warning is logged; the node is still
                // indexed, without a map object.
                try
                {
                    currentNode.MapObject = MapObject.CreateMapObject(currentNode.Behaviour.WorldNode, currentNode, currentNode.Behaviour.WorldStyle);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Error on creation of item " + newUrl + " : " + e.Message);
                }
                // Si on a un sous menu alors on va le charger ce qu'il est dedans
                var lMenuNode = pInfo.Node[cMenuTag];
                if (lMenuNode != null)
                {
                    for (int j = 0; j < lMenuNode.Count; j++)
                    {
                        LoadData(lMenuNode[j], newUrl, pLanguage, currentNode);
                    }
                }

                // Si on a un menu fiche alors on va le charger ce qu'il est dedans
                var lFichesNode = pInfo.Node[cEltsMenuTag];
                // Children may sit under "fiches" or, when that key is absent, under "fiche".
                if (lFichesNode == null)
                {
                    lFichesNode = pInfo.Node["fiche"];
                }
                if (lFichesNode != null)
                {
                    for (int j = 0; j < lFichesNode.Count; j++)
                    {
                        LoadData(lFichesNode[j], newUrl, pLanguage, currentNode);
                    }
                }

                // The node is indexed only after its subtree is built, so a copy_id inside its own
                // subtree cannot resolve to it.
                mAllNodesByUrl[pLanguage].Add(currentNode.Url, currentNode);
                mAllNodesById[pLanguage].Add(currentNode.Id, currentNode);

                // The parent is found by looking up the parent path. Entries with an empty path
                // stay parentless.
                var parent = GetNode(pInfo.URL, pLanguage);
                if (parent != null && !string.IsNullOrEmpty(pInfo.URL))
                {
                    parent.AddChild(currentNode);
                }
                totalNodeLoaded++;
            }
        }
    }

    /// <summary>
    /// Recursive builder for nested entries, called by CreateData and by itself with the parent's
    /// path and node; it also refreshes progress as totalNodeLoaded over totalNodes.
    /// </summary>
    private void LoadData(JSONNode pData, string pUrl, string pLanguage, DataNode pParent)
    {
        // Store id
        string id = (string)pData[cIdMenuTag];
        string newUrl = pUrl + "/" + id;

        var percent = (float)totalNodeLoaded / totalNodes;
        LoadingManager.SetSecondCompletion(percent);
        var message = (pData["name"] != null) ? ("\n" + (string)pData["name"]) : "";
        // The "0%" format turns 0.25 into "25%".
        LoadingManager.SetInfo("Chargement des données(" + percent.ToString("0%") + ")" + message + " ");
        if (pData["copy_id"] != null)
        {
            DataNode nodeToCopy = GetNode((string)pData["copy_id"], pLanguage);
            DuplicateData(nodeToCopy, pUrl, pLanguage, pParent);
        }
        else
        {
            if (!mAllNodesById[pLanguage].ContainsKey(id))
            {
                string nodeName = (string)pData["name"];
                if (string.IsNullOrEmpty(nodeName))
                {
                    nodeName = (string)pData[cNameMenuTag];
                }

                var currentNode = new DataNode(id, newUrl, pData, nodeName);
                try
                {
                    currentNode.MapObject = MapObject.CreateMapObject(currentNode.Behaviour.WorldNode, currentNode, currentNode.Behaviour.WorldStyle);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Error on creation of item " + newUrl + " : " + e.Message);
                }
                // Si on a un sous menu alors on va le charger ce qu'il est dedans
                var lMenuNode = pData[cMenuTag];
                if (lMenuNode != null)
                {
                    for (int j = 0; j < lMenuNode.Count; j++)
                    {
                        LoadData(lMenuNode[j], newUrl, pLanguage, currentNode);
                    }
                }

                // Si on a un menu fiche alors on va le charger ce qu'il est dedans
                var lFichesNode = pData[cEltsMenuTag];
                if (lFichesNode == null)
                {
                    lFichesNode = pData["fiche"];
                }
                if (lFichesNode != null)
                {
                    for (int j = 0; j < lFichesNode.Count; j++)
                    {
                        LoadData(lFichesNode[j], newUrl, pLanguage, currentNode);
                    }
                }

                mAllNodesByUrl[pLanguage].Add(currentNode.Url, currentNode);
                mAllNodesById[pLanguage].Add(currentNode.Id, currentNode);
                if (pParent != null)
                {
                    pParent.AddChild(currentNode);
                }
            }
            else
            {
                // On va récupérer notre node déjà créé et on va continuér le chargement
                var currentNode = mAllNodesById[pLanguage][id];

                // Si on a un sous menu alors on va le charger ce qu'il est dedans
                var lMenuNode = pData[cMenuTag];
                if (lMenuNode != null)
                {
                    for (int j = 0; j < lMenuNode.Count; j++)
                    {
                        LoadData(lMenuNode[j], newUrl, pLanguage, currentNode);
                    }
                }

                // Si on a un menu fiche alors on va le charger ce qu'il est dedans
                var lFichesNode = pData[cEltsMenuTag];
                if (lFichesNode == null)
                {
                    lFichesNode = pData["fiche"];
                }
                if (lFichesNode != null)
                {
                    for (int j = 0; j < lFichesNode.Count; j++)
                    {
                        LoadData(lFichesNode[j], newUrl, pLanguage, currentNode);
                    }
                }


                // When the id is already indexed, the existing node is reused: the new children
                // are loaded into it under this path, and it is linked to this parent too. One
                // node can therefore have several parents while keeping its first URL.
                if (pParent != null && !pParent.Children.Contains(currentNode))
                {
                    pParent.AddChild(currentNode);
                }
            }
            // Counts every entry that is not a copy, including reused ones.
            totalNodeLoaded++;
        }
    }

    /// <summary>
    /// Deep-copies an existing node under pUrl. Each id gets a "_" suffix, the source JSON and name
    /// are reused, and each copy builds its own map object. Example: copying "bus" with child "l1"
    /// under "/menu/x" gives "/menu/x/bus_" and "/menu/x/bus_/l1_".
    /// </summary>
    void DuplicateData(DataNode pNodeToCopy, string pUrl, string pLanguage, DataNode pParent)
    {
        if (pNodeToCopy == null)
        {
            Debug.LogWarning("Copy source not found for item in " + pUrl + " (" + pLanguage + ")");
            return;
        }
        string idCopy = pNodeToCopy.Id + "_";

        string urlCopy = pUrl + "/" + idCopy;
        var currentNode = new DataNode(idCopy, urlCopy, pNodeToCopy.JSONNode, pNodeToCopy.Name);
        try
        {
            currentNode.MapObject = MapObject.CreateMapObject(currentNode.Behaviour.WorldNode, currentNode, currentNode.Behaviour.WorldStyle);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error on creation of item " + urlCopy + " : " + e.Message);
        }

        // Copie des enfants de la node
        for (int j = 0; j < pNodeToCopy.Children.Count; j++)
        {
            DuplicateData(pNodeToCopy.Children[j], urlCopy, pLanguage, currentNode);
        }

        if (pParent != null && !pParent.Children.Contains(currentNode))
        {
            pParent.AddChild(currentNode);
        }

        // Indexing is skipped when the path or id already exists. So if the same source is copied
        // twice, the id index keeps the first copy, while each copy is still attached to its own
        // parent.
        if (!mAllNodesByUrl[pLanguage].ContainsKey(currentNode.Url))
        {
            mAllNodesByUrl[pLanguage].Add(currentNode.Url, currentNode);
        }

        if (!mAllNodesById[pLanguage].ContainsKey(currentNode.Id))
        {
            mAllNodesById[pLanguage].Add(currentNode.Id, currentNode);
        }
    }

    /// <summary>
    /// Concatenates the nodes of every configured language; languages that were never loaded are
    /// skipped.
    /// </summary>
    public List<DataNode> GetAllNode()
    {
        var values = new List<DataNode>();
        List<string> languages = ConfigurationManager.GetLanguages();
        for (int i = 0; i < languages.Count; ++i)
        {
            if (mAllNodesById.ContainsKey(languages[i]))
            {
                values.AddRange(mAllNodesById[languages[i]].Values);
            }
        }

        return values;
    }

    public List<DataNode> GetAllNode(string pLanguage)
    {
        var values = new List<DataNode>();
        if (mAllNodesById.ContainsKey(pLanguage))
        {
            values.AddRange(mAllNodesById[pLanguage].Values);
        }
        return values;
    }

    /// <summary>
    /// Looks up in the current language.
    /// </summary>
    public DataNode GetNode(string pInfo)
    {
        return GetNode(pInfo, LanguageManager.CurrentLanguage);
    }

    /// <summary>
    /// Accepts either an id or a path. One trailing slash is dropped, then the id index is tried
    /// before the path index, e.g. "/legend/a/" finds the node at "/legend/a". Returns null for an
    /// unknown language or key.
    /// </summary>
    public DataNode GetNode(string pInfo, string pLanguage)
    {
        if (mAllNodesById == null || !mAllNodesById.ContainsKey(pLanguage) || mAllNodesById[pLanguage] == null)
        {
            return null;
        }

        if (pInfo.EndsWith("/"))
        {
            pInfo = pInfo.Substring(0, pInfo.Length - 1);
        }

        if (mAllNodesById[pLanguage].ContainsKey(pInfo))
        {
            return mAllNodesById[pLanguage][pInfo];
        }
        else if (mAllNodesByUrl[pLanguage].ContainsKey(pInfo))
        {
            return mAllNodesByUrl[pLanguage][pInfo];
        }
        return null;
    }

    /// <summary>
    /// Breadth-first list starting at the node. A node linked under two parents appears once for
    /// each path that reaches it.
    /// </summary>
    public List<DataNode> GetNodeAndChildren(string pURL)
    {
        var resultAllNode = new List<DataNode>();

        DataNode tempNode = GetNode(pURL);
        if (tempNode != null)
        {
            Queue<DataNode> nodeQueue = new Queue<DataNode>();
            nodeQueue.Enqueue(tempNode);
            while (nodeQueue.Count > 0)
            {
                DataNode currentNode = nodeQueue.Dequeue();
                resultAllNode.Add(currentNode);
                foreach (DataNode node in currentNode.Children)
                {
                    nodeQueue.Enqueue(node);
                }
            }
        }
        return resultAllNode;
    }

    /// <summary>
    /// Filters the current language by the runtime type of each MapObject; nodes without a map
    /// object never match. The result is keyed by id.
    /// </summary>
    public Dictionary<string, DataNode> GetAllNodeByMapObjectType<T>() where T : MapObject
    {
        Dictionary<string, DataNode> lResult = new Dictionary<string, DataNode>();
        if (mAllNodesById != null && mAllNodesById.ContainsKey(LanguageManager.CurrentLanguage))
        {
            foreach (var item in mAllNodesById[LanguageManager.CurrentLanguage])
            {
                if (item.Value.MapObject is T)
                {
                    lResult.Add(item.Key, item.Value);
                }
            }
        }

        return lResult;
    }

    /// <summary>
    /// Empties both indexes for every language; mInfos and the counters keep their values.
    /// </summary>
    public void Reset()
    {
        mAllNodesById.Clear();
        mAllNodesByUrl.Clear();
    }
    #endregion

    #region STRUCT
    /// <summary>
    /// One pending entry: the JSON object and its parent's path, which CreateData extends with the
    /// entry's id.
    /// </summary>
    private struct Info
    {
        public readonly JSONNode Node;
        public readonly string URL;

        public Info(JSONNode pNode, string pURL)
        {
            Node = pNode;
            URL = pURL;
        }
    }
    #endregion
}
