namespace Debug
{
	/// <summary>
	/// Target of the df alias in SoundManager; no flag is defined.
	/// </summary>
	public static class DebugFlags
	{
	}
}
