using Terrain_AutoDDS;
using TMPro;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Diagnostics;

public abstract class BaseApplication : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// The last instance to run Awake is the one returned. GetInstance returns null before any
    /// Awake has run.
    /// </summary>
    protected static BaseApplication mInstance;

    public static BaseApplication GetInstance()
    {
        return mInstance;
    }

    #endregion

    #region Properties
    public IWorldManager WorldMng { get; protected set; }
    public ICoordinatesSystem CoordSystem { get; protected set; }
    public TouchManager TouchMng { get; protected set; }
    public CameraManager CameraMgr { get; protected set; }
    public Displayer3D Disp3D { get; protected set; }
    public MenuManager MenuMgr { get; protected set; }
    public Canvas MainCanvas {  get; protected set; }
    #endregion

    #region Fields
    /// <summary>
    /// Modules are keyed by language code. A module set up without a language is added to the list
    /// of every configured language, so one instance can appear under several keys.
    /// </summary>
    protected Dictionary<string, List<IModule>> mAllModules = new Dictionary<string, List<IModule>>();
    protected GameObject viewer;
    protected bool mIsSwitchingState;
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        mInstance = this;
    }

    protected virtual IEnumerator Start()
    {
        // A configured resolution takes priority, and zero means none is configured. The "Evlalin"
        // template gets portrait 1080x1920. Every other template gets landscape 1920x1080.
        if (ConfigurationManager.GetScreenResolution() != Vector2Int.zero)
        {
            Screen.SetResolution(ConfigurationManager.GetScreenResolution().x, ConfigurationManager.GetScreenResolution().y, true);
        }
        else if (ConfigurationManager.GetTemplate() == "Evlalin")
        {
            Screen.SetResolution(1080, 1920, true);
        }
        else
        {
            Screen.SetResolution(1920, 1080, true);
        }

        Cursor.visible = false;
        Disp3D = new Displayer3D();
        yield return null;

        LoadingManager.SetInfo("Démarrage de l'application...");
        LoadingManager.SetMainCompletion(0f);
        LoadingManager.SetSecondCompletion(0f);

        // The world comes first. SetNoDataTile, SetupCamera (through WorldMng) and the viewer
        // reparenting all depend on it.
        yield return StartCoroutine(Time(SetupWorld, "WorldManager", "Chargement du monde ...", 0.02f));

        Stopwatch lStopWatch = new Stopwatch();
        LoadingManager.SetInfo("Téléchargement des données...");
        LoadingManager.SetMainCompletion(0.15f);
        LoadingManager.SetSecondCompletion(0f);
        lStopWatch.Start();
        yield return StartCoroutine(DataDownloader.Setup());
        lStopWatch.Stop();
        loadTimes.Add(string.Format("Datas downloading done in {0}ms", lStopWatch.ElapsedMilliseconds));

        LoadingManager.SetInfo("Chargement des données ...");
        LoadingManager.SetMainCompletion(0.25f);
        LoadingManager.SetSecondCompletion(0f);
        lStopWatch.Reset();
        lStopWatch.Start();
        yield return StartCoroutine(DataManager.GetInstance().Setup());
        lStopWatch.Stop();
        loadTimes.Add(string.Format("Datas loading done in {0}ms", lStopWatch.ElapsedMilliseconds));

        LoadingManager.SetInfo("Chargement des médias ...");
        LoadingManager.SetMainCompletion(0.4f);
        LoadingManager.SetSecondCompletion(0f);
        lStopWatch.Reset();
        lStopWatch.Start();
        yield return StartCoroutine(MediaManager.GetInstance().Setup());
        lStopWatch.Stop();
        loadTimes.Add(string.Format("Medias loading done in {0}ms", lStopWatch.ElapsedMilliseconds));

        WorldMng.SetNoDataTile(null);
        WorldMng.SetTree();
        WorldMng.SetWater();

        // The camera must be set up before touch, because SetupTouch passes CameraMgr to the
        // TouchManager.
        yield return StartCoroutine(Time(SetupCamera, "CameraManager", "Chargement du module de vision ...", 0.5f));
        yield return StartCoroutine(Time(SetupTouch, "TouchManager", "Module d'interaction utilisateur en cours de chargement ...", 0.4f));

        // SetupDownloadModule parents its object to MainCanvas, so MainCanvas must be set before
        // that step runs.
        InitApp();
        MenuMgr.Setup();

        yield return StartCoroutine(Time(DefaultSetup<BorderingCloudsModule>, "BorderingCloudsModule", "BorderingCloudsModule ...", 0.45f));
        yield return StartCoroutine(ModuleSelector<POIModule, POIClusterModule>("POIModule", "POIClusterModule", "Chargement des points à visiter ...", 0.5f));
        // TrackModule is built once per configured language. Each instance receives only that
        // language's nodes.
        foreach (string language in ConfigurationManager.GetLanguages())
        {
            yield return StartCoroutine(Time(DefaultSetup<TrackModule>, "TrackModule", "Chargement des chemins ...", 0.55f, true, language));
        }
        yield return StartCoroutine(Time(DefaultSetup<ZoneModule>, "ZoneModule", "Chargement des zones ...", 0.6f));
        yield return StartCoroutine(Time(DefaultSetup<Object3DModule>, "Object3DModule", "Chargement des objets 3D ...", 0.65f));
        yield return StartCoroutine(Time(DefaultSetup<LandmarkModule>, "LandmarkModule", "Chargement du nom des villes ...", 0.7f));
        yield return StartCoroutine(Time(DefaultSetup<WeatherModule>, "WeatherModule", "Récupération de la météo ...", 0.78f));
        yield return StartCoroutine(Time(DefaultSetup<SimulationModule>, "SimulationModule", "Module de visite en cours de chargement ...", 0.83f));
        yield return StartCoroutine(Time(DefaultSetup<SimulationModuleV2>, "SimulationModuleV2", "Module de visite en cours de chargement ...", 0.83f));
        yield return StartCoroutine(Time(DefaultSetup<POVModule>, "POVModule", "Nous cherchons les meilleures vues ...", 0.84f));
        yield return StartCoroutine(Time(DefaultSetup<StatisticModule>, "StatisticModule", "Module statistique, initialisation ...", 0.85f));
        yield return StartCoroutine(Time(DefaultSetup<OpenCloseModule>, "OpenCloseModule", "Chargement des ouverture/fermerture ...", 0.87f));
        yield return StartCoroutine(Time(DefaultSetup<YouAreHerePOI>, "YouAreHerePOI", "Nous vous recherchons ...", 0.9f));
        yield return StartCoroutine(Time(DefaultSetup<UsefullInfoModule>, "UsefullInfoModule", "Chargements du module d'in ...", 0.9f));
        yield return StartCoroutine(Time(DefaultSetup<DynamicScreenModule>, "DynamicScreenModule", "Chargement de l'écran dynamique ...", 0.91f));
        // These steps pass false as isActiveByDefault to GetModuleActivation.
        yield return StartCoroutine(Time(DefaultSetup<CamRotatorModule>, "RotatorModule", "Recherche du nord ...", 0.95f, false));
        yield return StartCoroutine(Time(DefaultSetup<WebcamModule>, "WebcamModule", "WebcamModule ...", 0.98f));
        yield return StartCoroutine(Time(DefaultSetup<IsochroneModule>, "IsochroneModule", "Module isochrone ...", 0.98f, false));
        yield return StartCoroutine(Time(DefaultSetup<JourneyModule>, "JourneyModule", "Module trajet ...", 0.98f, false));
        yield return StartCoroutine(Time(SetupDownloadModule, "DlModule", "Chargement du module de mails...", 0.99f));
        yield return StartCoroutine(Time(DefaultSetup<PDFModule>, "PDFModule", "PDFModule ...", 0.99f));
        yield return StartCoroutine(Time(DefaultSetup<DynamicCompassModule>, "DynamicCompassModule", "Module boussole...", 0.99f));
        yield return StartCoroutine(Time(DefaultSetup<StopAreaModule>, "StopAreaModule", "Module arrêts de transport en commun ...", 0.98f));
        yield return StartCoroutine(Time(DefaultSetup<StopPointModule>, "StopPointModule", "Module arrêts de transport en commun ...", 0.98f));
        yield return StartCoroutine(Time(DefaultSetup<DirectionModule>, "DirectionModule", "Module lignes de transports en commun ...", 0.98f));
        yield return StartCoroutine(Time(DefaultSetup<MobilityModule>, "MobilityModule", "Module mobilité ...", 0.98f));
        yield return StartCoroutine(Time(DefaultSetup<PDFModule>, "PDFModule", "PDFModule ...", 0.99f));
        yield return StartCoroutine(Time(SetupDownloadModule, "DlModule", "Chargement du module de mails...", 0.99f));

        // French becomes the active language only after every module is set up.
        LanguageManager.GetInstance().SetLanguage("fr", true);

        yield return StartCoroutine(StartApp());

        // The cubemap is set and the loading screen closes only after StartApp completes.
        WorldMng.SetCubeMap();
        LoadingManager.Close();
    }

    protected abstract void InitApp();

    protected abstract IEnumerator StartApp();

    /// <summary>
    /// Searches the current language's list first and then the "fr" list, and returns the first
    /// module of type T. If none is found, module is default(T) and the result is false.
    /// GetInstance must already be set.
    /// </summary>
    public static bool GetModule<T>(out T module)
    {
        module = default(T);
        if (BaseApplication.GetInstance().mAllModules != null)
        {
            if (BaseApplication.GetInstance().mAllModules.ContainsKey(LanguageManager.CurrentLanguage))
            {
                foreach (IModule m in BaseApplication.GetInstance().mAllModules[LanguageManager.CurrentLanguage])
                {
                    if (m is T)
                    {
                        module = (T)m;
                        return true;
                    }
                }
            }

            if (BaseApplication.GetInstance().mAllModules.ContainsKey("fr"))
            {
                foreach (IModule m in BaseApplication.GetInstance().mAllModules["fr"])
                {
                    if (m is T)
                    {
                        module = (T)m;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public List<IModule> GetModules()
    {
        // Returns a copy, so callers can change it without touching the registry. The list is
        // empty when the current language has no entry.
        return mAllModules.ContainsKey(LanguageManager.CurrentLanguage) ? new List<IModule>(mAllModules[LanguageManager.CurrentLanguage]) : new List<IModule>();
    }

    /// <summary>
    /// Shared signature for every step run through Time. Steps take a name, a default activation
    /// flag and a language even when they ignore them.
    /// </summary>
    protected delegate IEnumerator Setup(string pObjName = "", bool isActiveByDefault = true, string pLanguage = null);
    protected IEnumerator DefaultSetup<T>(string GameObjectName, bool isActiveByDefault = true, string pLanguage = null) where T : MonoBehaviour, IModule
    {
        // When the module is not activated, nothing is created or registered.
        if (ConfigurationManager.GetModuleActivation(GameObjectName, isActiveByDefault))
        {
            Transform mapModule = new GameObject(GameObjectName).transform;

            T module = mapModule.gameObject.AddComponent<T>();

            // With no language, the module receives every node. With a language, it receives that
            // language's nodes and the language code.
            if (pLanguage == null)
            {
                yield return StartCoroutine(module.Setup(Style.GetStyle(GameObjectName), DataManager.GetInstance().GetAllNode()));
            }

            else
            {
                yield return StartCoroutine(module.Setup(Style.GetStyle(GameObjectName), DataManager.GetInstance().GetAllNode(pLanguage), pLanguage));
            }

            // An empty language string is passed to Setup as a language above, but here it is
            // registered under every configured language, the same as null.
            if (string.IsNullOrEmpty(pLanguage))
            {
                foreach (string language in ConfigurationManager.GetLanguages())
                {
                    if (!mAllModules.ContainsKey(language))
                    {
                        mAllModules.Add(language, new List<IModule>());
                    }
                    mAllModules[language].Add(module);
                }
            }
            else
            {
                if (!mAllModules.ContainsKey(pLanguage))
                {
                    mAllModules.Add(pLanguage, new List<IModule>());
                }
                mAllModules[pLanguage].Add(module);
            }

            // Registration happens first, then the module is left inactive: Deactivate hides all
            // nodes and disables the object.
            module.Deactivate();
        }
    }

    /// <summary>
    /// For each configured language, U is set up when moduleNameB is present and enabled in the
    /// configuration. Otherwise T is set up. Exactly one of the two is registered per language.
    /// </summary>
    IEnumerator ModuleSelector<T, U>(string moduleNameA, string moduleNameB, string description, float progression) where T : MonoBehaviour, IModule where U : MonoBehaviour, IModule
    {
        foreach (string language in ConfigurationManager.GetLanguages())
        {
            if (ConfigurationManager.ContainsKey(moduleNameB) && ConfigurationManager.GetModuleActivation(moduleNameB))
            {
                yield return StartCoroutine(Time(DefaultSetup<U>, moduleNameB, description, progression, true, language));
            }
            else
            {
                yield return StartCoroutine(Time(DefaultSetup<T>, moduleNameA, description, progression, true, language));
            }
        }
    }

    /// <summary>
    /// Updates the loading screen and waits one frame before running the step. The elapsed time is
    /// then logged, for example "ZoneModule done in 120ms".
    /// </summary>
    protected IEnumerator Time(Setup pSetup, string objName, string pDisplayMsg, float pMainCompletion, bool isActiveByDefault = true, string pLanguage = null)
    {
        LoadingManager.SetInfo(pDisplayMsg);
        LoadingManager.SetMainCompletion(pMainCompletion);
        LoadingManager.SetSecondCompletion(0f);
        yield return null;

        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        yield return StartCoroutine(pSetup(objName, isActiveByDefault, pLanguage));
        stopWatch.Stop();
        loadTimes.Add(string.Format($"{objName} done in {stopWatch.ElapsedMilliseconds}ms"));
    }

    ////////////////////// Setup function /////////////////////////////////////////
    protected IEnumerator SetupWorld(string pName, bool isActiveByDefault = true, string pLanguage = null)
    {
        // A WorldModule already in the scene is reused. In that case no object is created, Setup
        // is not called, and there is no wait for IsReady.
        WorldModule lWorldModule = FindObjectOfType<WorldModule>();
        if (lWorldModule != null)
        {
            WorldMng = lWorldModule;
            viewer = lWorldModule.viewer.gameObject;
            CoordSystem = lWorldModule.GetComponent<ICoordinatesSystem>();
            yield break;
        }

        GameObject lWorldObject = new GameObject(pName);
        viewer = new GameObject("Viewer");
        // The terrain format picks the implementation. Any value other than "NoTerrain" or
        // "Manual" gives a WorldModule linked to the viewer.
        switch (ConfigurationManager.GetTerrainFormat())
        {
            case "NoTerrain":
                WorldMng = lWorldObject.AddComponent<WorldManager_Test>();
                break;
            case "Manual":
                WorldMng = lWorldObject.AddComponent<ManualWorld>();
                break;
            default:
                WorldMng = lWorldObject.AddComponent<WorldModule>();
                (WorldMng as WorldModule).viewer = viewer.transform;

                break;
        }

        CoordSystem = lWorldObject.GetComponent<ICoordinatesSystem>();
        // A setup exception only changes the loading message. Activate and the readiness wait
        // below still run, and that wait has no time limit.
        try
        {
            WorldMng.Setup(Style.GetStyle("WorldModule"));
        }
        catch
        {
            LoadingManager.SetInfo("Une erreur est survenue au chargement du monde, vérifier la configuration.");
        }
        WorldMng.Activate();

        while (!WorldMng.IsReady())
        {
            yield return null; ;
        }
        yield return null;
    }
    protected IEnumerator SetupTouch(string pName, bool isActiveByDefault = true, string pLanguage = null)
    {
        GameObject lTouchObj = new GameObject(pName);
        TouchMng = lTouchObj.AddComponent<TouchManager>();
        TouchMng.Setup(CameraMgr);
        TouchMng.Activate();
        yield return null;
    }
    protected IEnumerator SetupCamera(string pName, bool isActiveByDefault = true, string pLanguage = null)
    {
        Vector2 lResolution = ConfigurationManager.GetScreenResolution();

        if(lResolution != Vector2.zero)
        {
            Resolution wantedResolution = new Resolution();
            wantedResolution.width = (int)lResolution.x;
            wantedResolution.height = (int)lResolution.y;
            wantedResolution.refreshRate = Screen.currentResolution.refreshRate;
            // The resolution is only reapplied when the width or height differs from the current
            // one.
            if (wantedResolution.width != Screen.currentResolution.width || wantedResolution.height != Screen.currentResolution.height)
            {
                
                Screen.SetResolution(wantedResolution.width, wantedResolution.height, FullScreenMode.FullScreenWindow, wantedResolution.refreshRate);
            }
        }

        GameObject lCamObj = new GameObject(pName);
        CameraMgr = lCamObj.AddComponent<CameraManager>();
        CameraMgr.Setup(WorldMng);
        // The viewer is attached to the camera at its origin with no rotation, so it follows the
        // camera.
        viewer.transform.SetParent(CameraMgr.transform);
        viewer.transform.localPosition = Vector3.zero;
        viewer.transform.localRotation = Quaternion.identity;
        CameraMgr.Activate();
        yield return null;
    }
    protected IEnumerator SetupDownloadModule(string pName, bool isActiveByDefault = true, string pLanguage = null)
    {
        // Scale is relative to a width of 1920: a 1080-wide screen gives 0.5625, and a 3840-wide
        // screen gives 2.
        float resolution = Screen.width / 1920f;
        GameObject dlModuleGO = Instantiate(Resources.Load<GameObject>("DownloadModule"));
        dlModuleGO.transform.SetParent(MainCanvas.transform);
        dlModuleGO.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        dlModuleGO.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        dlModuleGO.GetComponent<RectTransform>().localScale = Vector3.one * (resolution);
        DownloadModule dlModule = dlModuleGO.GetComponent<DownloadModule>();
        dlModule.Setup(Style.GetStyle("DownloadModule"), null);
        dlModule.Deactivate();
        // This module is registered only under "fr". GetModule still finds it from any language
        // through the "fr" fallback, but GetModules for another language leaves it out.
        if (!mAllModules.ContainsKey("fr"))
        {
            mAllModules.Add("fr", new List<IModule>());
        }
        mAllModules["fr"].Add(dlModule);
        
        yield return null;
    }
    #endregion

    public void SwitchApplication(string configPath = "", string stylePath = "")
    {
        LoadingManager.SetInfo("Chargement de l'application");

        ConfigurationManager.ChangeConfiguration(configPath);
        DataManager.GetInstance().Reset(); 

        Style.Reset(stylePath);

        // The viewer is detached and kept across the scene load, so it survives the switch to
        // "SelectTemplate".
        viewer.transform.SetParent(null);
        DontDestroyOnLoad(viewer);

        SimpleListMenu.ClearSavePosition();
        SimpleListMenu.ClearStock();
        DrarimexMenuList.ClearStock();
        DrarimexFicheList.ClearStock();
        SceneManager.LoadScene("SelectTemplate");
    }

    public void SetViewerPosition(Vector3 pPosition, bool setLocalPosition = false)
    {
        if (setLocalPosition)
        {
            viewer.transform.localPosition = pPosition;
        }
        else
        {
            viewer.transform.position = pPosition;
        }

    }

    private List<string> loadTimes = new List<string>();

}
