/// <summary>
/// Axis along which a UI animation runs: horizontal or vertical.
/// </summary>
public enum AnimOrientation
{
    Horizontal,
    Vertical
}
