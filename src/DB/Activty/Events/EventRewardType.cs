namespace DB.Activty.Events
{
	/// <summary>
	/// What a phase reward gives; the event data stores the number under "type".
	/// </summary>
	public enum EventRewardType
	{
		silver = 0,
		gold = 1,
		resources = 2
	}
}
