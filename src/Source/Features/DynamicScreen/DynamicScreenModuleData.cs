/*
 * Declares the two data entries that DynamicScreenModule.Setup reads from its data node: the list
 * of media to show and a list of display times in seconds.
 */
using UnityEngine;

public class DynamicScreenModuleData : InfosEnum 
{

    public static DynamicScreenModuleData Images = new DynamicScreenModuleData("images", InfosType.ImageArray, "Liste des médias à afficher sur l'écran dynamique, ");
    /// <summary>
    /// Setup pairs times with images by index; a missing entry keeps the 10-second default, and
    /// video entries have their time replaced by MediaInfo.
    /// </summary>
    public static DynamicScreenModuleData Times = new DynamicScreenModuleData("times", InfosType.FloatArray, "temps d'affichage associés à chaque media, en secondes (les vidéos ignorent cette valeur mais le nombre de temps et de media doit être identique, mettre -1 pour les videos");

    public override EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DynamicScreenModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public DynamicScreenModuleData(string name, InfosType type, string desc) : base(name, type, desc) { }
}
