using System;
using SimpleJSON;
using UnityEngine;

public class DirectionLine : MapObject
{
    public Vector3[] Points { get; set; }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot) => throw new NotImplementedException();

    public override void LoadObject(JSONNode pRoot) => throw new NotImplementedException();

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr") => throw new NotImplementedException();

    public override void SetMode(int mode) => throw new NotImplementedException();

    public override Vector3 GetCamPositionToViewObject() => throw new NotImplementedException();

    public override Vector3 GetCamPositionToViewObject(string url) => throw new NotImplementedException();
}
