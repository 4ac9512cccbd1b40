// Mode passé à MapObject.SetMode(int)
public enum POIMode
{
    /// <summary>
    /// The only mode value compared. MultiPoint treats any other int as unselected.
    /// </summary>
    selected = 1
}
