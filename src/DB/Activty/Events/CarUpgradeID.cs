namespace DB.Activty.Events
{
	/// <summary>
	/// Upgrade ids of the tuning tree that scripts name directly. 0 is "no upgrade" (a tree link
	/// of 0 needs nothing), so the tree's first upgrade, the diesel fuel flow the crafting
	/// training installs, is 1.
	/// </summary>
	public enum CarUpgradeID
	{
		none = 0,
		diselFuelFlow = 1
	}
}
