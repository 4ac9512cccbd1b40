/*
 * Declares the style and data enumerations for a webcam popup. Both report the reference class
 * name "WebcamPopup" and the popup menu type. The style class defines no keys, and the data class
 * defines one string key, url, which holds the address of the webcam image.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.EventSystems;

/// <summary>
/// WebcamPopup
/// </summary>
public class WebcamPopupStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WebcamPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public WebcamPopupStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
}

public class WebcamPopupData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "WebcamPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public WebcamPopupData(string name, InfosType type, string desc) : base(name, type, desc) { }

    /// <summary>
    /// The only data key, a string that holds the image address.
    /// </summary>
    public static WebcamPopupData URL = new WebcamPopupData("url", InfosType.String, "Url de l'image webcam, seule les images sont gérées actuellement.");
}
