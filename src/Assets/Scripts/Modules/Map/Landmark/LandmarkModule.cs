using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.IO;
using System.Linq;
#if UNITY_EDITOR
#endif
using Object = UnityEngine.Object;

public class LandmarkModule : MonoBehaviour, IModule {
    #region Const
    private const string cCoordsTag = "coords";
    private const string cAltitudeTag = "altitude";
    private const int cNeighboursDistance = 15000;
    #endregion

    [Range(0f, 1f)]
    public float density = 0.5f;
    private bool generateStructure;

    private Dictionary<string, LandmarksGroup> mGrpByDrarimex = new Dictionary<string, LandmarksGroup>();
    private CameraManager cam;
    private ICoordinatesSystem coordSys;
    private IWorldManager worldMng;
    private string[] selectedDepartement;
    private KeyValuePair<string, Landmark[]>[] mLandmarksByDrarimex;

    private const string pritetroPath = "http://landmarks.example/App/Projets/";

    private bool init;

    Plane mPlane = new Plane(Vector3.up, new Vector3(0, 0, 0));

    public void Activate() {
        gameObject.SetActive(true);
    }

    public void Deactivate() {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode) {
        return false;
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr") {
        cam = BaseApplication.GetInstance().CameraMgr;
        coordSys = BaseApplication.GetInstance().CoordSystem;
        worldMng = BaseApplication.GetInstance().WorldMng;

        // Laod infos...
        yield return StartCoroutine(LoadInfos());
        init = true;
    }

    private Vector3 CamCenterOnMap() {
        SimulationModule module;
        // Simulation mode
        if (BaseApplication.GetModule(out module) && module.isPlaying) {
            return module.walker.transform.position;
        }
        // Clasic mode
        Vector3 forward = cam.transform.forward;
        Ray ray = new Ray(cam.transform.position, forward);
        float distance = 0;
        mPlane.Raycast(ray, out distance);
        return cam.transform.position + forward * distance;
    }

    private float Radius() {
        Vector3 screenPos = new Vector3(0, Screen.height * 0.5f, 0);
        Ray ray = cam.ScreenPointToRay(screenPos);
        float distance = 0;
        if (!mPlane.Raycast(ray, out distance)) {
            Debug.Log("Fail with Radius in LandmarkModule");
        }
        return Vector3.Distance(cam.transform.position + ray.direction.normalized * distance, CamCenterOnMap());
    }

    public void UpdateModule() {
        if (!init) {
            return;
        }
        lCamCenterOnMap = CamCenterOnMap();
        lZoom = Vector3.Distance(CamCenterOnMap(), cam.transform.position);
        lRadius = Radius() * 2;
        lMaxDistance = lRadius / density;
        lZoomMax = 800f;
        lZoomPercent = lZoom / lZoomMax;
        for (int d = 0; d < mLandmarksByDrarimex.Length; ++d) {

            for (int l = 0; l < mLandmarksByDrarimex[d].Value.Length; l++) {
                lDist = (lCamCenterOnMap.x - mLandmarksByDrarimex[d].Value[l].worldPos.x) *
                        (lCamCenterOnMap.x - mLandmarksByDrarimex[d].Value[l].worldPos.x) +
                        (lCamCenterOnMap.z - mLandmarksByDrarimex[d].Value[l].worldPos.z) *
                        (lCamCenterOnMap.z - mLandmarksByDrarimex[d].Value[l].worldPos.z);
                // Show landmark
                if (lDist < lRadius * lRadius || mLandmarksByDrarimex[d].Value[l].alwaysVisible) {
                    mShow = true;
                    if (lZoom < 350f) {
                        if (!mLandmarksByDrarimex[d].Value[l].alwaysVisible) {
                            float lMaxDist = lMaxDistance * (Mathf.Clamp(Mathf.Sqrt(lDist) / lRadius, 0.1f, 1f) * lZoomPercent);
                            for (int j = 0; j < mLandmarksByDrarimex[d].Value[l].Neighbours.Length; ++j) {
                                if (mLandmarksByDrarimex[d].Value[l].Neighbours[j].landmark.isVisible &&
                                    mLandmarksByDrarimex[d].Value[l].Neighbours[j].landmark.importance >= mLandmarksByDrarimex[d].Value[l].importance && mLandmarksByDrarimex[d].Value[l].Neighbours[j].distance < lMaxDist) {
                                    mShow = false;
                                }
                            }
                        }
                    }

                    else {
                        mShow = mLandmarksByDrarimex[d].Value[l].alwaysVisible;
                    }

                    if (mShow) {
                        mLandmarksByDrarimex[d].Value[l].alpha += Time.deltaTime;
                    }

                    else {
                        mLandmarksByDrarimex[d].Value[l].alpha -= Time.deltaTime;
                    }
                    mLandmarksByDrarimex[d].Value[l].isVisible = mShow;

                }
                // Don't show landmark
                else {
                    mLandmarksByDrarimex[d].Value[l].alpha -= Time.deltaTime;
                    mLandmarksByDrarimex[d].Value[l].isVisible = false;
                }

                mLandmarksByDrarimex[d].Value[l].alpha = Mathf.Clamp(mLandmarksByDrarimex[d].Value[l].alpha, -0.2f, 1f);
            }
            mGrpByDrarimex[mLandmarksByDrarimex[d].Key].UpdateLandmarks(mLandmarksByDrarimex[d].Value);
        }
    }
    void Update() {
        if (!generateStructure) {
            UpdateModule();
        }
    }

    private IEnumerator LoadInfos() {
        selectedDepartement = ConfigurationManager.GetDrarimexLandmarks();
        yield return StartCoroutine(LoadLandmarks());
        yield return StartCoroutine(CreateLandmarksGroup());
    }

    private IEnumerator LoadLandmarks() {
        // Parsing file
        Dictionary<string, Landmark> landmarksById = new Dictionary<string, Landmark>();
        List<KeyValuePair<string, Landmark[]>> landmarksByDrarimex = new List<KeyValuePair<string, Landmark[]>>();
        for (int i = 0; i < selectedDepartement.Length; ++i) {
            // get landmarks infos file
            string drarimexInfosFile = selectedDepartement[i] + "_landmarks_infos.json";
            drarimexInfosFile = MediaManager.GetInstance().GetFile(drarimexInfosFile);

            if (File.Exists(drarimexInfosFile)) {
                JSONNode node = JSON.Parse(File.ReadAllText(drarimexInfosFile));

                // Cities
                Landmark[] drarimexLandmarks = new Landmark[node.Count];
                for (int j = 0; j < node.Count; ++j) {
                    drarimexLandmarks[j] = LoadLandmark(node[j]);
                    landmarksById.Add(drarimexLandmarks[j].id, drarimexLandmarks[j]);
                }
                landmarksByDrarimex.Add(new KeyValuePair<string, Landmark[]>(selectedDepartement[i], drarimexLandmarks));
            }
            else {
                Debug.LogError("File not found : " + drarimexInfosFile);
            }
        }
        mLandmarksByDrarimex = landmarksByDrarimex.ToArray();
        // Create neigbour structure
        foreach (string id in landmarksById.Keys) {
            landmarksById[id].SetNeighbours(landmarksById);
        }
        yield return null;
    }

    private Landmark LoadLandmark(JSONNode pNode) {
        GPSCoords gpsCoords = new GPSCoords(pNode[cCoordsTag][0].AsFloat, pNode[cAltitudeTag].AsFloat, pNode[cCoordsTag][1].AsFloat);
        Landmark landmark = Landmark.LoadFromJson(pNode, BaseApplication.GetInstance().CoordSystem.Scale);
        landmark.worldPos = worldMng.VerticalProjectPositionsOnTerrain(coordSys.GPSToWorld(gpsCoords));

        return landmark;
    }

    private IEnumerator CreateLandmarksGroup()
    {
        mGrpByDrarimex = new Dictionary<string, LandmarksGroup>();
        foreach(KeyValuePair<string, Landmark[]> drarimexGrp in mLandmarksByDrarimex)
        {
            LandmarksGroup grp = LandmarksGroup.CreateLandmarksGroup(drarimexGrp.Key, drarimexGrp.Value);
            grp.transform.parent = transform;
            mGrpByDrarimex.Add(drarimexGrp.Key, grp);
            yield return null;
        }
    }

    public void UpdateLanguage() {
    }
    Vector3 lCamCenterOnMap;
    float lZoom;
    float lRadius;
    float lMaxDistance;
    float lZoomMax;
    float lZoomPercent;
    bool mShow;
    float lDist;
}
