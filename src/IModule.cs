/*
 * Contract for a map module: coroutine setup from style and nodes, mode, update, activation and
 * language refresh.
 */
using System.Collections;
using System.Collections.Generic;

public interface IModule
{
    IEnumerator Setup(Style pStyle, List<DataNode> pNode, string pLanguage = "fr");
    bool SetMode(int pMode);
    void UpdateModule();
    void Activate();
    void Deactivate();
    void UpdateLanguage();
}
