/// <summary>
/// Callback type that takes a single float and returns nothing.
/// </summary>
public delegate void CompletionPercentageDisplayer(float pPercent);
