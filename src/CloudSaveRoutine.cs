/// <summary>
/// Step of the cloud save routine a social controller is in. Only one load or save runs at a time;
/// idle means none is running, so a new request may start.
/// </summary>
public enum CloudSaveRoutine
{
	idle,
	// loading
	openGameForLoading,
	loadingConflictResolve,
	readingLoadedGame,
	// saving
	openingGameForSaving,
	savingProcess,
	checkingSavedGame,
	savingConflictResolve
}
