/// <summary>
/// Declares the single integer style entry for zones, a colour index into a palette held in the
/// shader, filed under style enumerations and the map-object menu for the Zone class.
/// </summary>
public class ZoneStyle : InfosEnum
{
	public static ZoneStyle colorIndex = new ZoneStyle( "Zone_colorIndex", InfosEnum.InfosType.Integer, "Couleur choisies parmis la palette enregistrée dans le shader");

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}
	public override MenuType GetMenuType()
	{
		return MenuType.MapObject;
	}

	public override string GetRefClassName()
	{
		return "Zone";
	}

	public ZoneStyle (string name, InfosType type, string desc) :
	base (name, type, desc, null)
	{

	}
}
