/*
 * Declares the style entries read by WorldModule. Each static instance pairs a style key with the
 * kind of value it holds (image or color) and a description text. The overrides file the entries
 * as style enums whose reference class is WorldModule and whose menu type is Module.
 */
using UnityEngine;


public class WorldModuleStyle : InfosEnum
{
	public WorldModuleStyle(string name, InfosType type, string description) : base(name, type, description)
	{
	}

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return typeof(WorldModule).Name;
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Module;
	}

	/// <summary>
	/// WorldModule reads these entries from its Style in SetNoDataTile, SetTree and SetWater;
	/// SetTree picks tree_winter or tree_summer according to the winter mode.
	/// </summary>
	public static WorldModuleStyle NoDataTile = new WorldModuleStyle("WorldModule_noDataTile", InfosType.Image, "Tuile utiliser pour le remplacement hors emprise. Attention si le shader contient le rendu de l'eau, ces tuiles ne seront pas rendu.");
	public static WorldModuleStyle tree_summer = new WorldModuleStyle("WorldModule_tree_summer", InfosType.Image, "Texture représentant une teinte générale des arbres en été. La couleur étant modulé par la distance et la couleur des orthos.");
	public static WorldModuleStyle tree_winter = new WorldModuleStyle("WorldModule_tree_winter", InfosType.Image, "Texture représentant une teinte générale des arbres en hiver. La couleur étant modulé par la distance et la couleur des orthos.");
	public static WorldModuleStyle water_normales = new WorldModuleStyle("WorldModule_water_normales", InfosType.Image, "Textures en niveau de gris repésentant les normales de l'eau.");
	public static WorldModuleStyle water_sea_color = new WorldModuleStyle("WorldModule_water_sea_color", InfosType.Color, "RGB:\u00A0Couleur de la mer au delà du littoral. A:\u00A0L'alpha peut avoir une influence sur la réfraction de l'eau.");
}
