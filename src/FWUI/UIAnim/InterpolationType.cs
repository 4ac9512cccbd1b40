/// <summary>
/// Interpolation kinds a UI animation can use: Lerp or Berp.
/// </summary>
public enum InterpolationType
{
    Lerp,
    Berp
}
