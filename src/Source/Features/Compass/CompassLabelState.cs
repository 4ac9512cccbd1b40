/// <summary>
/// A compass label is hidden, shown unclamped, or clamped left or right.
/// </summary>
public enum CompassLabelState
{
    Hidden,
    UnclampedDisplay,
    LeftClampedDisplay,
    RightClampedDisplay
}
