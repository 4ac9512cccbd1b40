using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Points de vue des objets de la carte : aucune donnée de point de vue n'est nommée, la position d'une url est celle de son objet.
public class POVModule : MonoBehaviour, IModule
{
    List<DataNode> mNodes = new List<DataNode>();

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        if (pNode != null)
            mNodes = pNode;
        yield return null;
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateModule() { }

    public void Activate() { }

    public void Deactivate() { }

    public void UpdateLanguage() { }

    public bool GetPosForURL(string pUrl, out Vector3 oPos)
    {
        DataNode lNode = mNodes.Find(n => n.Url == pUrl);
        oPos = lNode != null && lNode.MapObject != null ? lNode.MapObject.WorldCoordinates : Vector3.zero;
        return lNode != null && lNode.MapObject != null;
    }
}
