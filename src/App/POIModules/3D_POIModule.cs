using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Module qui gère l'affichage de POI 3D.
/// </summary>
public class POIModule : AMapModule
{
    //PROTECTED
    protected CameraManager cam;

    //caméra utilisé pour le rendu
    protected Dictionary<DataNode, GameObject> allPOIs;

    //dictionnaire qui lie nodes et objets du jeu pour tous les POI gérés par le module
    protected DataNode[] poiData;

    //représentation array de allPOIs pour optimisation
    protected Transform multiPointsParent;

    //parent pour les multiPoints (amélioration des performances)

    public bool useSuperPOI = false;

    //PRIVATE
    private bool init = false;

    //permet de suspendre le comportement du module

    //__________________________________________________________________________________________________________
    #region AMapModule override comportements

    public override void Activate()
    {
        gameObject.SetActive(true);
    }

    public override void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public override bool HideAll(List<DataNode> pAllNode = null)
    {
        var lScript = useSuperPOI;
        useSuperPOI = false;
        foreach (var lNode in pAllNode ?? (IEnumerable<DataNode>)allPOIs.Keys)
        {
            Hide(lNode);
        }
        return true;
    }

    public override bool HideAllExcept(List<DataNode> pAllNode)
    {
        var hideNodes = allPOIs.Keys.Except(pAllNode);
        foreach (var node in hideNodes)
        {
            Hide(node);
        }
        return true;
    }

    public override bool ShowAll(List<DataNode> pAllNode = null)
    {
        foreach (var lNode in pAllNode ?? (IEnumerable<DataNode>)allPOIs.Keys)
        {
            Show(lNode);
        }
        return true;
    }

    #endregion

    //__________________________________________________________________________________________________________
    #region Setup

    public override IEnumerator Setup(Style pStyle, List<DataNode> pNodes, string pLanguage = "fr")
    {
        string lMessage = "POIMODULE : ";

        Debug.Log(lMessage + pNodes.Count);

        ICoordinatesSystem lCoordSystem = BaseApplication.GetInstance().CoordSystem;
        IWorldManager lWorldMgr = BaseApplication.GetInstance().WorldMng;
        var lCamera = BaseApplication.GetInstance().CameraMgr;

        multiPointsParent = new GameObject("MultiPoints").transform;
        multiPointsParent.SetParent(transform);

        var lOffset = lCoordSystem.Offset;
        cam = lCamera;

        allPOIs = new Dictionary<DataNode, GameObject>();

        //Calcul des hauteurs en une passe
        Vector3[] lAllCalculatedHeights = new Vector3[pNodes.Count];
        for (int i = 0; i < pNodes.Count; i++)
        {
            var lCurNode = pNodes[i];

            if (lCurNode.MapObject == null || !(lCurNode.MapObject is Point))
            {
                continue;
            }

            lAllCalculatedHeights[i] = lWorldMgr.VerticalProjectPositionsOnTerrain(lCoordSystem.GPSToWorld((lCurNode.MapObject as Point).GPSCoord));

        }

        LoadingManager.SetSecondCompletion(0);
        for (int i = 0; i < pNodes.Count; i++)
        {
            var lCurNode = pNodes[i];

            if (lCurNode.MapObject == null || !(lCurNode.MapObject is Point))
            {
                continue;
            }

            GameObject lGO;

            //Si c'est un multipoints : gestion d'un parent pour les performances
            if (lCurNode.MapObject is MultiPoint)
            {
                lGO = lCurNode.MapObject.CreateGameObject(this);
                lGO.transform.SetParent(multiPointsParent);
            }
            else
            {
                (lCurNode.MapObject as Point).WorldCoordinates = lAllCalculatedHeights[i];
                Vector3 lPosition = (lCurNode.MapObject as Point).WorldCoordinates;
                lGO = lCurNode.MapObject.CreateGameObject(this, pLanguage);
                lGO.transform.position = lPosition;
                lGO.transform.SetParent(transform);
            }

            //Initialisation des collections
            allPOIs.Add(lCurNode, lGO);
            Unselect(lCurNode); //Set le point en mode déselectionné
            LoadingManager.SetSecondCompletion(((float)i) / pNodes.Count);

            yield return null;
        }
        HideAll();

        poiData = allPOIs.Keys.ToArray();

        //Pour attendre que les éléments soient rendus
        init = true;
    }

    #endregion

    //__________________________________________________________________________________________________________
    #region Update

    /// <summary>
    /// En charge des mouvements (translation, scaling, rotation) 
    /// continues des POI pour les orienter vers la camera
    /// </summary>
    public void Update()
    {
        if (!init)
            return;

        Vector3 lCamDir = cam.transform.forward;
        Vector3 lCamRight = cam.transform.right * 44;

        for (int i = 0; i < poiData.Length; i++)
        {
            var tr = poiData[i].MapObject.gameObject.transform;

            //Le parent d'un POI multiple ne prend que la visibilité : ses POI sont orientés plus bas
            if (poiData[i].MapObject is MultiPoint)
            {
                tr.gameObject.SetActive(poiData[i].MapObject.Show3D);
                continue;
            }

            //Rotation du POI face à la camera
            Vector3 lPos = tr.position + lCamDir;
            tr.LookAt(new Vector3(lPos.x, lPos.y, lPos.z));

            tr.localScale = new Vector3(1, 1, 1);

            Vector3 lCurScreenPos = cam.WorldToScreenPoint(tr.position);
            Vector3 lNewScreenPos = cam.WorldToScreenPoint(tr.position + lCamRight);
            float lDist = (lNewScreenPos - lCurScreenPos).magnitude;
            if (lDist > 11f)
            {
                float lSizeDivider = Mathf.Max(lDist / 11f, 0.5f);
                tr.localScale = tr.localScale / lSizeDivider;
            }

            if (poiData[i].MapObject.Show3D)
            {
                //si l'animation d'apparition du point est en cours
                tr.localScale *= Mathf.Clamp01((Time.time - poiData[i].MapObject.LastTimeShow) / 0.3f);
                tr.localScale *= Mathf.Lerp(0, 1, Mathf.Clamp01((Time.time - poiData[i].MapObject.LastTimeShow) / 0.3f));

                tr.gameObject.SetActive(true);
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }

        //Rotation d'un POI multiple
        for (int j = 0; j < multiPointsParent.childCount; j++)
        {
            var trParent = multiPointsParent.GetChild(j);

            for (int i = 0; i < trParent.childCount; i++)
            {
                var tr = trParent.GetChild(i);

                //Rotation du POI face à la camera
                Vector3 lPos = tr.position + lCamDir;
                tr.LookAt(new Vector3(lPos.x, lPos.y, lPos.z));

                tr.localScale = new Vector3(1, 1, 1);

                Vector3 lCurScreenPos = cam.WorldToScreenPoint(tr.position);
                Vector3 lNewScreenPos = cam.WorldToScreenPoint(tr.position + lCamRight);
                float lDist = (lNewScreenPos - lCurScreenPos).magnitude;

                if (lDist > 11f)
                {
                    float lSizeDivider = Mathf.Max(lDist / 11f, 1);
                    tr.localScale = tr.localScale / lSizeDivider;
                }
            }
        }
    }

    #endregion

    public override bool SetMode(int pMode)
    {
        switch (pMode)
        {
            case 0:
            case 1:
                return true;
        }

        return true;
    }

    public override bool Select(DataNode pNode)
    {
        if (pNode.MapObject is Point)
        {
            (pNode.MapObject as Point).SetImageSelected();
            return true;
        }

        return false;
    }

    public override bool Unselect(DataNode pNode)
    {
        if (pNode.MapObject is Point)
        {
            (pNode.MapObject as Point).SetImageUnselected();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Montre un POI.
    /// </summary>
    /// <param name="pNode">Node correspondant au POI</param>
    public override bool Show(DataNode pNode)
    {
        if (allPOIs.ContainsKey(pNode) && !pNode.MapObject.Show3D)
        {
            pNode.MapObject.Show3D = true;
            pNode.MapObject.LastTimeShow = Time.time + Random.Range(0f, 0.3f);
        }

        return true;
    }

    /// <summary>
    /// Cache un POI.
    /// </summary>
    /// <param name="pNode">Node correspondant au POI</param>
    public override bool Hide(DataNode pNode)
    {
        if (allPOIs.ContainsKey(pNode))
        {
            if (pNode.FunctionNode["always_display"] == null || !pNode.FunctionNode["always_display"].AsBool)
            {
                if (pNode.MapObject.Show3D)
                {
                    pNode.MapObject.Show3D = false;
                    pNode.MapObject.LastTimeShow = Time.time;
                }
            }
        }

        return true;
    }
}
