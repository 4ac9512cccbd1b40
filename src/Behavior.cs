/*
 * Builds the presentation settings for a menu and its world view from a JSON behavior node. The
 * constructor first fills in default templates and styles, then lets the JSON override them: a
 * top-level style is applied to every section, and then the main, breadcrumb, menu item and world
 * blocks can each replace their own template or style. A section given as an object sets its
 * template and style from nested keys. A section given as a plain non-empty string names its
 * template and takes the top-level style.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// MenuBehavior : describe the menu behavior.
/// </summary>
public class Behavior
{
    private const string cMainKey = "main";
    private const string cBreadcrumbKey = "breadcrumb";
    private const string cMenuItemKey = "menu_item";
    private const string cWorldKey = "world";
    private const string cTemplateKey = "template";
    private const string cStyleKey = "style";
    private const string cGeometryKey = "geometry";
    private const string cFunctionsKey = "functions";
    #region Properties

    public string MainTemplate { get; private set; }
    public Style MainStyle { get; private set; }

    public string BreadcrumbTemplate { get; private set; }
    public Style BreadcrumbStyle { get; private set; }

    public string MenuItemTemplate { get; private set; }
    public Style MenuItemStyle { get; private set; }

    public SimpleJSON.JSONNode WorldNode { get; set; }
    public Style WorldStyle { get; set; }

    public SimpleJSON.JSONNode FunctionsNode { get; set; }

    #endregion

    #region Constructor & init

    public Behavior(SimpleJSON.JSONNode pBhvNode, DataNode pDataNode)
    {
        // Defaults are applied first, so any key missing from the JSON leaves its section at the
        // default template and style.
        InitWithDefaultValue();

        if (pBhvNode != null)
        {
            // Kept so that sections written as a plain string can fall back to the same top-level
            // style after their own style has been set.
            Style lStyle = null;
            if (!string.IsNullOrEmpty(pBhvNode[cStyleKey]))
            {
                lStyle = Style.CreateStyle(pBhvNode[cStyleKey], pDataNode);
                MainStyle = lStyle;
                BreadcrumbStyle = lStyle;
                MenuItemStyle = lStyle;
                WorldStyle = lStyle;
            }

            if (pBhvNode[cMainKey] != null)
            {
                if (pBhvNode[cMainKey][cTemplateKey] != null)
                {
                    MainTemplate = pBhvNode[cMainKey][cTemplateKey].Value;
                }
                if (pBhvNode[cMainKey][cStyleKey] != null)
                {
                    MainStyle = Style.CreateStyle(pBhvNode[cMainKey][cStyleKey], pDataNode, cMainKey);
                }
                // This runs after the nested keys, so a string value wins. For example, with
                // {"style":"dark","main":"GridMenu"}, MainTemplate becomes "GridMenu" and
                // MainStyle is the style built from "dark". Without a top-level style, the style
                // set earlier stays.
                if (pBhvNode[cMainKey] != null && !string.IsNullOrEmpty(pBhvNode[cMainKey].Value))
                {
                    MainTemplate = pBhvNode[cMainKey].Value;
                    if (lStyle != null)
                    {
                        MainStyle = lStyle;
                    }
                }
            }

            if (pBhvNode[cBreadcrumbKey] != null)
            {
                if (pBhvNode[cBreadcrumbKey][cTemplateKey] != null)
                {
                    BreadcrumbTemplate = pBhvNode[cBreadcrumbKey][cTemplateKey].Value;
                }
                if (pBhvNode[cBreadcrumbKey][cStyleKey] != null)
                {
                    BreadcrumbStyle = Style.CreateStyle(pBhvNode[cBreadcrumbKey][cStyleKey], pDataNode, cBreadcrumbKey);
                }
                if (pBhvNode[cBreadcrumbKey] != null && !string.IsNullOrEmpty(pBhvNode[cBreadcrumbKey].Value))
                {
                    BreadcrumbTemplate = pBhvNode[cBreadcrumbKey].Value;
                    if (lStyle != null)
                    {
                        BreadcrumbStyle = lStyle;
                    }
                }
            }

            if (pBhvNode[cMenuItemKey] != null)
            {
                if (pBhvNode[cMenuItemKey][cTemplateKey] != null)
                {
                    MenuItemTemplate = pBhvNode[cMenuItemKey][cTemplateKey].Value;
                }
                if (pBhvNode[cMenuItemKey][cStyleKey] != null)
                {
                    MenuItemStyle = Style.CreateStyle(pBhvNode[cMenuItemKey][cStyleKey], pDataNode, "menuItem"); 
                }
                if (pBhvNode[cMenuItemKey] != null && !string.IsNullOrEmpty(pBhvNode[cMenuItemKey].Value))
                {
                    MenuItemTemplate = pBhvNode[cMenuItemKey].Value;
                    if (lStyle != null)
                    {
                        MenuItemStyle = lStyle;
                    }
                }
            }

            // The world block has no template; it only overrides the style and provides geometry.
            if (pBhvNode[cWorldKey] != null) //The World Behavior
            {
                // Reassigns the top-level style here, so a nested world style read next overrides
                // it.
                if (lStyle != null)
                {
                    WorldStyle = lStyle;
                }
                if (pBhvNode[cWorldKey][cStyleKey] != null)
                {
                    WorldStyle = Style.CreateStyle(pBhvNode[cWorldKey][cStyleKey], pDataNode, cWorldKey);
                }

                // Stores only the geometry child of the world block, not the whole block.
                WorldNode = pBhvNode[cWorldKey][cGeometryKey];
            }
            // Assigned whenever a behavior node is given, even when the world and section keys are
            // absent.
            FunctionsNode = pBhvNode[cFunctionsKey];
        }
    }

    /// <summary>
    /// Each default style is looked up by the default template's name. The world has no template,
    /// so it uses the style named "default".
    /// </summary>
    private void InitWithDefaultValue()
    {
        MainTemplate = "SimpleListMenu";
        MainStyle = Style.GetStyle(MainTemplate);

        //Breadcrumb
        BreadcrumbTemplate = "NoBreadcrumb";
        BreadcrumbStyle = Style.GetStyle(BreadcrumbTemplate);

        //Menu Item
        MenuItemTemplate = "SimpleMenuItem";
        MenuItemStyle = Style.GetStyle(MenuItemTemplate);

        //World
        WorldStyle = Style.GetStyle("default");
    }

    #endregion
}
