namespace DB.Activty.Events
{
	/// <summary>
	/// A phase reward moves unreached -> ready -> taked; blocked is how the window shows one
	/// whose phase is not reached yet. Saves store the number.
	/// </summary>
	public enum RewardState
	{
		unreached = 0,
		ready = 1,
		taked = 2,
		blocked = 3
	}
}
