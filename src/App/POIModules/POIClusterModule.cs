using System;
using System.Collections;
using System.Collections.Generic;

public class POIClusterModule : AMapModule
{
    public override IEnumerator Setup(Style pStyle, List<DataNode> pNodes, string pLanguage = "fr") => throw new NotImplementedException();

    public override bool SetMode(int pMode) => throw new NotImplementedException();

    public override bool Select(DataNode pNode) => throw new NotImplementedException();

    public override bool Unselect(DataNode pNode) => throw new NotImplementedException();

    public override bool Show(DataNode pNode) => throw new NotImplementedException();

    public override bool ShowAll(List<DataNode> pAllNode = null) => throw new NotImplementedException();

    public override bool Hide(DataNode pNode) => throw new NotImplementedException();

    public override bool HideAll(List<DataNode> pAllNode = null) => throw new NotImplementedException();

    public override bool HideAllExcept(List<DataNode> pAllNode) => throw new NotImplementedException();
}
