using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// Usage : 
/// 
/// Dans les donnée principale liées à la carte il faut :
///     - remplacer ListMenu par OpenCloseListMenu
///     - Changer le champ Open=false par Openable=true voir  (OpenCloseModuleData.cs)
///     
/// Dans les données backup.bin il faut :
///     - ajouter le noeud Open_Close_DB sous la forme suivante ( OpenCloseModuleData.cs ) :


/// Open_Close_DB
/// 	pageId
/// 		ids
/// 			true
/// 			false
/// 			false
/// 	pageId2
/// 		ids
/// 			true
/// 			false
/// 			false

/// Ce noeud contient une clef par page à tester, les pages sont identifiées par leur id
/// Le sous noeud ids d'une page contiens la liste des ids à tester
/// une liste par page, les objets des pages sont testés conjointement, une page par NavigationGroup
///     
/// Ensuite pour gérer les objets en masse les commandes sur la case à cocher ne s'appliqueront que
/// si au moins une des commandes sur les objet visibles est executé.

public class OpenCloseListMenu : SimpleListMenu
{
    public OpenCloseListMenu()
    {
    }

    const string cOpenCloseIndicator = "OpenCloseIndicator";
    const string cOpenAllButton_Breadcrumb = "OpenAllButton_Breadcrumb";
    const string cOpenImage = "Open";
    const string cCloseImage = "Closed";

    // si stocké dans les tags il faut la checkbox du breadcrumb
    const string cOpenableTag = "open_close";

    // Pour ne pas être perturbé par le système de select / deselect,
    // j'appelle une fois Disp3d.ShowData sur le noeud en groupant les éléments parent pour avoir une gestion groupée
   
    const string groupIdForDisp3D = "openCloseList";

    /// <summary>
    /// The button is moved under this menu's parent, so destroying the menu does not remove it;
    /// OnClose destroys it explicitly.
    /// </summary>
    RectTransform FakeBreadcrumbButton;

    protected override IEnumerator CreateAllItems()
    {
        //active open close module
        OpenCloseModule lModule;
        // The module is activated before the base creates items, because CreateItem and the toggle
        // query it.
        if (BaseApplication.GetModule<OpenCloseModule>(out lModule))
        {
			lModule.Activate();
        }

        FakeBreadcrumbButton = transform.Find(cOpenAllButton_Breadcrumb).GetComponent<RectTransform>();

        FakeBreadcrumbButton.SetParent(transform.parent);
        // The last sibling is drawn on top of the parent's other children.
        FakeBreadcrumbButton.SetSiblingIndex(transform.parent.childCount-1);
        FakeBreadcrumbButton.offsetMin = Vector2.zero;
        FakeBreadcrumbButton.offsetMax = Vector2.zero;
        FakeBreadcrumbButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

        Toggle lToggle = FakeBreadcrumbButton.GetComponentInChildren<Toggle>();
        lToggle.onValueChanged.AddListener((on) => { OnToggleClick(on); });

        //appel au createAllItems dans le parent
        yield return StartCoroutine(base.CreateAllItems());

        // This happens after all items exist. It only triggers OnToggleClick if the toggle was on.
        lToggle.isOn = false;

        // The group must be registered before ShowData and HideData are used with
        // groupIdForDisp3D.
        BaseApplication.GetInstance().Disp3D.AddGroup( groupIdForDisp3D, CurrentData.Children);
        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, groupIdForDisp3D);
    }

    void OnToggleClick(bool pValue)
    {
        Select(CurrentData);

        if (pValue)
        {
            //trouve les nodes à retirer pas à afficher
            List<DataNode> lListToClose = new List<DataNode>();
            List<DataNode> lListToOpen = new List<DataNode>();
            //affiche les objets fermés et enléve les autres s'ils doivent l'être
            foreach (IMenu<InfosEnum, InfosEnum> item in mCurrentItems)
            {                
                // An item whose id has no module entry, or any item when the module is absent,
                // counts as closed and is hidden.
                bool lshow = false;
                if ( BaseApplication.GetModule<OpenCloseModule>(out OpenCloseModule module))
                {
                    if (module.GetInfoIfExists(item.CurrentData.ContentNode["id"].Value, out bool show))
                    {
                        lshow = show;
                    }
                }

                item.RectTr.gameObject.SetActive(lshow);

                // Items without a map object only have their list entry hidden and are never sent
                // to Disp3D.
                if (item.CurrentData.MapObject != null)
                {
                    if (lshow)
                    {
                        lListToOpen.Add(item.CurrentData);
                    }
                    else
                        lListToClose.Add(item.CurrentData);
                }
            }

            //on affiche tous les noeuds à montrer
            BaseApplication.GetInstance().Disp3D.ShowData(lListToOpen, groupIdForDisp3D);
            //on cache tous les noeuds à ne pas montrer
            BaseApplication.GetInstance().Disp3D.HideData(lListToClose, groupIdForDisp3D);


        }
        else
        {
            //affiche les objets cachés pour la navigation 3D
            //remet tout à la normale
            foreach (IMenu<InfosEnum, InfosEnum> item in mCurrentItems)
            {
                item.RectTr.gameObject.SetActive(true);
            }
            // Unchecking shows every item and all children again, whatever their open state.
            BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, groupIdForDisp3D);
        }
    }

    protected override IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
    {
        IMenu<InfosEnum, InfosEnum> lItem = base.CreateItem(pNode);

        // The indicator appears only for nodes with an "open_close" function and an id known to
        // the module.
        if (pNode.Behaviour.FunctionsNode?[cOpenableTag] != null)                    //-- vérifie que le menu existe
        {
            OpenCloseModule module;

            //-- vérifier si "open_close" existe dans l'id de la vue visée et obtenir true false
            if (  BaseApplication.GetModule<OpenCloseModule>(out module)
                && module.GetInfoIfExists(lItem.CurrentData.ContentNode["id"].Value, out bool lInfo))
            {
                GameObject lTarget = Resources.Load<GameObject>(cOpenCloseIndicator);
                if (lTarget != null)
                {
                    GameObject clone = Instantiate(lTarget);
                    clone.transform.SetParent(lItem.RectTr);
                    if (lInfo )
                    {
                        clone.GetComponent<Image>().sprite = Resources.Load<Sprite>(cOpenImage);
                    }
                    else
                    {
                        clone.GetComponent<Image>().sprite = Resources.Load<Sprite>(cCloseImage);
                    }
                    // This places the indicator 35 px left of the item's anchor point.
                    clone.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-35, 0, 0);
                }
                else
                    Debug.LogError("No prefab named : " + cOpenCloseIndicator);
            }
        }
        return lItem;
    }
    public override IEnumerator OnClose()
    {

        try
        {
            FakeBreadcrumbButton.GetComponentInChildren<Toggle>().onValueChanged.RemoveAllListeners();
            foreach (IMenu<InfosEnum, InfosEnum> item in mCurrentItems)
            {
                item.RectTr.gameObject.SetActive(true);
            }
        }
        catch { }


        // The group is removed before the base close runs.
        BaseApplication.GetInstance().Disp3D.RemoveGroup(groupIdForDisp3D, this.CurrentData.Children);
        yield return base.OnClose();
        try
        {
            // If the toggle was left on, the saved scroll value for this data becomes 1. Any
            // exception here is swallowed.
            if (FakeBreadcrumbButton.GetComponentInChildren<Toggle>().isOn && saveScrollPositionByData.ContainsKey(CurrentData))
            {
                saveScrollPositionByData[CurrentData] = 1;
            }
        }
        catch { }
        Destroy(FakeBreadcrumbButton.gameObject);
        Destroy(gameObject);
    }

    public override void Select(DataNode pNode)
    {
        base.Select(pNode);
    }
}
