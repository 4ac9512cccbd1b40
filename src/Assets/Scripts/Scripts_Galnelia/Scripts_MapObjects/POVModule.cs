using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class POVModule : MonoBehaviour, IModule
{
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr") => throw new NotImplementedException();

    public bool SetMode(int pMode) => throw new NotImplementedException();

    public void UpdateModule() => throw new NotImplementedException();

    public void Activate() => throw new NotImplementedException();

    public void Deactivate() => throw new NotImplementedException();

    public void UpdateLanguage() => throw new NotImplementedException();

    public bool GetPosForURL(string pUrl, out Vector3 oPos) => throw new NotImplementedException();
}
