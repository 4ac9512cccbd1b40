using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Object3DModule : GenericMapModule<Object3D>
{
    // Object3D prend sa position dans LoadObject (WorldCoordinates), sans GPSCoord : pas de reprojection comme dans GenericMapModule.Setup
    public override IEnumerator Setup(Style pStyle, List<DataNode> pNodes, string pLanguage = "fr")
    {
        for (int i = 0; i < pNodes.Count; i++)
        {
            Object3D lObject = pNodes[i].MapObject as Object3D;
            if (lObject == null)
            {
                continue;
            }

            GameObject lGO = lObject.CreateGameObject(this, pLanguage);
            lGO.transform.SetParent(transform);
            mAllObjects.Add(pNodes[i], lGO);
            // Unlike the generic Setup, nodes are not unselected after creation here.
            yield return null;
        }

        gameObjects = mAllObjects.Values.ToArray();
        // With no list, HideAll hides every built node, whatever its language.
        HideAll();
    }

    // Le module reçoit les noeuds de toutes les langues : sans liste, on montre ceux de la langue courante
    public override bool ShowAll(List<DataNode> pAllNode = null)
    {
        return base.ShowAll(pAllNode ?? DataManager.GetInstance().GetAllNode(LanguageManager.CurrentLanguage));
    }
}
