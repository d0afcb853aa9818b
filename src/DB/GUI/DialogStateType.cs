namespace DB.GUI
{
	/// <summary>
	/// Kind of a dialog state (its "type" number in the dialog file): a replica shows a speaker's
	/// line, exit closes the dialog with its exit code.
	/// </summary>
	public enum DialogStateType
	{
		replica = 0,
		exit = 1
	}
}
