using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimulationModule : MonoBehaviour, IModule
{
    public bool isPlaying = false;
    public Transform walker;
    public Chart mProfil;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr") => throw new NotImplementedException();

    public bool SetMode(int pMode) => throw new NotImplementedException();

    public void UpdateModule() => throw new NotImplementedException();

    public void Activate() => throw new NotImplementedException();

    public void Deactivate() => throw new NotImplementedException();

    public void UpdateLanguage() => throw new NotImplementedException();

    public void SetTrack(DataNode pNode) => throw new NotImplementedException();

    public void UnsetTrack(DataNode pNode) => throw new NotImplementedException();
}
