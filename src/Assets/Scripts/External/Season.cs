/// <remarks>
/// This makes a bitfield from the flags
/// </remarks>
public static class Season
{
	public static SeasonEnum selectedSeason;
	/// <summary>
	/// True when any bit of flag is set in value. With a multi-bit flag, one shared bit is enough.
	/// </summary>
	public static bool IsSet(this SeasonEnum value, SeasonEnum flag)
	{
		return (value & flag) != 0;
	}
}
