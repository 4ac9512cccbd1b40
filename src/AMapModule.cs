using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for map modules. Subclasses implement Setup and the per-node operations. Preview and
/// View only choose mode 0 or 1 through SetMode, so SetMode decides what each mode means.
/// </summary>
public abstract class AMapModule : MonoBehaviour, IModule
{
    #region Public methods

    /// <summary>
    /// Installation of the module.
    /// </summary>
    /// <param name="pStyle">Style.</param>
    /// <param name="pNode">Node.</param>
    public abstract IEnumerator Setup(Style pStyle, List<DataNode> pNode, string pLanguage = "fr");

    /// <summary>
    /// Sets the mode.
    /// </summary>
    /// <returns><c>true</c>, the mode is valide, <c>false</c> otherwise</returns>
    /// <param name="pMode">Mode.</param>
    public abstract bool SetMode(int pMode);

    /// <summary>
    /// Select the specified node.
    /// </summary>
    /// <returns><c>true</c>, if select was OK, <c>false</c> otherwise.</returns>
    /// <param name="pNode">Node.</param>
    public abstract bool Select(DataNode pNode);

    /// <summary>
    /// Unselect the specified node.
    /// </summary>
    /// <returns><c>true</c>, if unselect was OK, <c>false</c> otherwise.</returns>
    /// <param name="pNode">Node.</param>
    public abstract bool Unselect(DataNode pNode);

    /// <summary>
    /// Show the specified node.
    /// </summary>
    /// <returns><c>true</c>, if show was OK, <c>false</c> otherwise.</returns>
    /// <param name="pNode">Node.</param>
    public abstract bool Show(DataNode pNode);

    /// <summary>
    /// Shows all specified node.
    /// </summary>
    /// <returns><c>true</c>, if show all was OK, <c>false</c> otherwise.</returns>
    /// <param name="pAllNode">All node.</param>
    public abstract bool ShowAll(List<DataNode> pAllNode = null);

    /// <summary>
    /// Hide specified the node.
    /// </summary>
    /// <returns><c>true</c>, if hide was OK, <c>false</c> otherwise.</returns>
    /// <param name="pNode">Node.</param>
    public abstract bool Hide(DataNode pNode);

    /// <summary>
    /// Hide all specified node.
    /// </summary>
    /// <returns><c>true</c>, if hide all was OK, <c>false</c> otherwise.</returns>
    /// <param name="pNode">Node.</param>
    public abstract bool HideAll(List<DataNode> pAllNode = null);

    /// <summary>
    /// Hides all except node.
    /// </summary>
    /// <returns><c>true</c>, if hide all except was OK, <c>false</c> otherwise.</returns>
    /// <param name="pNode">Node.</param>
    public abstract bool HideAllExcept(List<DataNode> pAllNode);

    /// <summary>
    /// Updates the module.
    /// </summary>
    public virtual void UpdateModule() { }

    /// <summary>
    /// Activate this instance.
    /// </summary>
    public virtual void Activate()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivate this instance.
    /// </summary>
    public virtual void Deactivate()
    {
        // Nodes are hidden before the object is disabled. HideAll is called with a null list, so
        // each subclass decides what a null list covers.
        HideAll();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Update all text value to current language.
    /// </summary>
    public virtual void UpdateLanguage() { }

    /// <summary>
    /// Preview this instance.
    /// </summary>
    public virtual bool Preview() { return SetMode(0); }

    /// <summary>
    /// View this instance. 
    /// </summary>
    public virtual bool View()
    {
        // Mode 1 is the view mode and mode 0 is the preview mode. The result is whatever SetMode
        // reports.
        return SetMode(1);
    }

    /// <summary>
    /// Select all nodes in param.
    /// </summary>
    public virtual bool SelectAll(List<DataNode> pAllNode = null)
    {
        // A null list selects nothing. The result is always true, whatever Select returns for each
        // node.
        if (pAllNode != null)
        {
            for (int i = 0; i < pAllNode.Count; i++)
            {
                Select(pAllNode[i]);
            }
        }
        return true;
    }

    /// <summary>
    /// Unselect all nodes in param.
    /// </summary>
    public virtual bool UnselectAll(List<DataNode> pAllNode = null)
    {
        // A null list unselects nothing. The result is always true, whatever Unselect returns for
        // each node.
        if (pAllNode != null)
        {
            for (int i = 0; i < pAllNode.Count; i++)
            {
                Unselect(pAllNode[i]);
            }
        }
        return true;
    }
    #endregion
}
