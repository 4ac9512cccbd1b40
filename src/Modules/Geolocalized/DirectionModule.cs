/// <summary>
/// Generic map module for direction lines, with no added behaviour.
/// </summary>
public class DirectionModule : GenericMapModule<DirectionLine>
{
}
