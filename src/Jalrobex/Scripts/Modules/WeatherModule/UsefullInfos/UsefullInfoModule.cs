using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implementation with data for POI
/// </summary>
public class UsefullInfoStyle : InfosEnum
{
    /// <summary>
    /// Style keys for the useful-info button. The static instances below are the keys
    /// Jalrobex_UsefullInfos reads.
    /// </summary>
    public UsefullInfoStyle(string name, InfosEnum.InfosType type, string description) : base(name, type, description) { }
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "UsefullInfoModule";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public static UsefullInfoStyle off = new UsefullInfoStyle("UsefullInfoModule_imageOff", InfosType.Image, "Image quand les poi utiles sont désactivés");
    public static UsefullInfoStyle on = new UsefullInfoStyle("UsefullInfoModule_imageOn", InfosType.Image, "Image quand les poi utiles sont activés");
    /// <summary>
    /// Read with GetVec2 and assigned to anchoredPosition3D, so z is 0.
    /// </summary>
    public static UsefullInfoStyle position = new UsefullInfoStyle("UsefullInfoModule_position", InfosType.Vector2, "Position du bouton dans l'écran (réf : top right");
}


/// <summary>
/// A module for showing or hiding the useful points of interest on the application
/// </summary>
public class UsefullInfoModule : MonoBehaviour, IModule
{
    /// <summary> The identifier of the group holding the useful points of interest </summary>
    string idGrp = "usefullInfos";


    /// <summary> Set to true if is active, Set to false if is not active, call ShowData or HideData to change the active value </summary>
    public bool IsShowAll { get; private set; } = false;

    List<DataNode> poisNodes;

    public Style currentStyle;
    /// <summary>
    /// Called during module initialization, put at coroutine because of the surcharge of this function in other module
    /// </summary>
    /// <param name="pStyle"></param>
    /// <param name="pNode"></param>
    /// <param name="pLanguage"></param>
    /// <returns></returns>
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        currentStyle = pStyle;
        poisNodes = DataManager.GetInstance().GetNodeAndChildren(idGrp);

        // An empty group ends setup without creating a button. ShowData and HideData then act on
        // an empty list.
        if (poisNodes.Count == 0)
            yield break;

        // Registered and then hidden at once, so the POIs start hidden, matching IsShowAll false
        // and the button's off icon.
        BaseApplication.GetInstance().Disp3D.AddGroup(idGrp, poisNodes);
        BaseApplication.GetInstance().Disp3D.HideData(poisNodes, idGrp);


        GameObject menuObj;
        // The prefab name is the template name plus "_UsefullInfos", and the prefab must implement
        // IUsefullMenu.
        IUsefullMenu menu = (IUsefullMenu)Utils.CreateObjectWithInterface(ConfigurationManager.GetTemplate() + "_UsefullInfos", typeof(IUsefullMenu), out menuObj);
        menuObj.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // As last sibling it is drawn on top of the other canvas children.
        menuObj.transform.SetAsLastSibling();


        // currentStyle and IsShowAll must be set before Init, which reads the style to pick the
        // icon and place the button.
        IsShowAll = false;
        menu.Init(this);
    }

    /// <summary>
    /// Display poi datas
    /// </summary>
    public void ShowData()
    {
        BaseApplication.GetInstance().Disp3D.ShowData(poisNodes, idGrp);
        IsShowAll = true;
    }

    /// <summary>
    /// Hide poi datas
    /// </summary>
    public void HideData()
    {
        BaseApplication.GetInstance().Disp3D.HideData(poisNodes, idGrp);
        IsShowAll = false;
    }

    /// <summary>
    /// Called at every Monobehaviour Update, avoid logic usage if not necessary 
    /// </summary>
    public void UpdateModule()
    {
         
    }

    public void UpdateLanguage()
    {
    }

    /// <summary>
    /// Activate the module
    /// </summary>
    public void Activate()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivate the module
    /// </summary>
    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Set the module mode
    /// </summary>
    /// <param name="pMode"> Custom character for override this function </param>
    /// <returns></returns>
    public bool SetMode(int pMode)
    {
        return true;
    }
}
