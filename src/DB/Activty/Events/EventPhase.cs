namespace DB.Activty.Events
{
	/// <summary>
	/// The three phases of a phased event in order, then complited once the last target is
	/// reached.
	/// </summary>
	public enum EventPhase
	{
		phase_1 = 0,
		phase_2 = 1,
		phase_3 = 2,
		complited = 3
	}
}
