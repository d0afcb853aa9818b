/*
 * Connects the game's social layer to Google Play Games: sign-in, achievements, event counters and
 * a single cloud save slot named "progress.sav". Construction configures and initializes the Play
 * Games platform, and Init keeps one shared instance as both current and the base class's active
 * controller. Cloud load and save run as chains of asynchronous callbacks that share
 * _cloudSaveRoutine; a new request is ignored unless it is idle, and each chain sets it back to
 * idle when it finishes. Save descriptions are written as "revision:inGameTime", and both conflict
 * resolvers parse that format to pick a version.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using System.Text.RegularExpressions;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;
using LanteTra;

public class Social_GooglePlayServices : Social_Controller
{
	/// <summary>
	/// Set on successful Authentication to the local user cast to PlayGamesLocalUser; its AvatarURL
	/// is what gets loaded as the player's avatar.
	/// </summary>
	public static PlayGamesLocalUser googleLocalUser;

	// Use this for initialization
	public Social_GooglePlayServices()
	{
		// Saved games must be enabled here for the SavedGame client that the cloud load and save
		// methods use.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.RequestIdToken()
			.Build();

		PlayGamesPlatform.DebugLogEnabled = true;

		// InitializeInstance runs before PlayGamesPlatform.Instance is read so the instance is
		// built with this configuration.
		PlayGamesPlatform.InitializeInstance(config);
		instance = PlayGamesPlatform.Instance;

		utf8 = Encoding.UTF8;
		InitMilestones();
	}
	
	public static Social_GooglePlayServices current {get; private set;}
	/// <summary>
	/// The controller is created only on the first call; later calls reuse it and just reassign
	/// active.
	/// </summary>
	public static void Init()
	{
		if (current == null)
			current = new Social_GooglePlayServices();
		active = current;
	}

	public PlayGamesPlatform instance
	{
		get; private set;
	}
	
	private IEventsClient eventsClient;
	
	private Encoding utf8;
	
	/// <summary>
	/// Maps milestone names given to CommitMilestone to Play Games event IDs. Every "LadderWin x.y"
	/// name shares one event ID, so each ladder win increments the same counter. Dictionary.Add
	/// throws on a repeated key, so each name must appear once.
	/// </summary>
	private void InitMilestones()
	{

		var temp = new Dictionary<string, string>(100);
		temp.Add("First Car Selected",	"YOUR_EVENT_ID_FIRST_CAR_SELECTED");
		temp.Add("First Quest Accept",	"YOUR_EVENT_ID_FIRST_QUEST_ACCEPT");
		temp.Add("First Skill Learned",	"YOUR_EVENT_ID_FIRST_SKILL_LEARNED");
		temp.Add("First Boss lose",		"YOUR_EVENT_ID_FIRST_BOSS_LOSE");
		temp.Add("First Boss Defeated",	"YOUR_EVENT_ID_FIRST_BOSS_DEFEATED");
		temp.Add("First Event Race Win","YOUR_EVENT_ID_FIRST_EVENT_RACE_WIN");
		temp.Add("Region Opened 2",		"YOUR_EVENT_ID_REGION_OPENED_2");
		temp.Add("Region Opened 3",		"YOUR_EVENT_ID_REGION_OPENED_3");
		temp.Add("First Craft",			"YOUR_EVENT_ID_FIRST_CRAFT");
		temp.Add("TrainRace.HeatBegin",	"YOUR_EVENT_ID_TRAIN_RACE_HEAT_BEGIN");
		temp.Add("TrainRace.HeatComplited",	"YOUR_EVENT_ID_TRAIN_RACE_HEAT_COMPLETED");
		temp.Add("TrainRace.RaceEnded",	"YOUR_EVENT_ID_TRAIN_RACE_RACE_ENDED");
		temp.Add("First Ladder Lose",	"YOUR_EVENT_ID_FIRST_LADDER_LOSE");
		temp.Add("First Ladder Win",	"YOUR_EVENT_ID_FIRST_LADDER_WIN");
		temp.Add("First Quest Complited","YOUR_EVENT_ID_FIRST_QUEST_COMPLETED");
		temp.Add("Career Begin",		"YOUR_EVENT_ID_CAREER_BEGIN");
		temp.Add("First CityMap",		"YOUR_EVENT_ID_FIRST_CITY_MAP");
		temp.Add("Hung Feng Defeated",	"YOUR_EVENT_ID_HUNG_FENG_DEFEATED");
		temp.Add("LadderWin 1.0",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.1",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.2",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.3",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.4",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.5",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.6",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 1.7",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.0",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.1",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.2",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.3",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.4",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.5",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.6",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.7",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.8",	"YOUR_EVENT_ID_LADDER_WIN");
		temp.Add("LadderWin 2.9",	"YOUR_EVENT_ID_LADDER_WIN");
		milestonesIDByName = temp;
	}

	public override bool cloudSaveAllow
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Holds the caller's callback between CloudLoadRequest and the asynchronous GameDataLoaded and
	/// ReadBinaryData callbacks.
	/// </summary>
	private Action<CloudSaveRequestResult, CloudSaveMetaData> loadRequestProcessing;

	public override void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing)
	{
		
		// A busy request returns without calling resultProcessing, so the caller gets no callback
		// in that case.
		if (_cloudSaveRoutine != CloudSaveRoutine.idle)
		{
			// Операция с CloudSave уже запущена
			Debug.Log("CloudSaveBuisy");
			return;
		}
		
		if (resultProcessing == null)
			throw new Exception("resultProcessing must be not null");
		

		_cloudSaveRoutine = CloudSaveRoutine.openGameForLoading;

		ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
		loadRequestProcessing = resultProcessing;
		// Reads from the network only; conflicting versions go to LoadConflictResolve and the
		// outcome goes to GameDataLoaded.
		savedGameClient.OpenWithManualConflictResolution("progress.sav", DataSource.ReadNetworkOnly, false,
			LoadConflictResolve, GameDataLoaded);
	}

	/// <summary>
	/// Parses the revision, the text before ':' in each description, and keeps the version with the
	/// larger one. A missing colon, a colon at index 0 or a non-numeric prefix leaves the value at
	/// 0, and ties choose unmerged. Example: "5:1200" against "4:3000" keeps original because 5
	/// &gt; 4.
	/// </summary>
	private void LoadConflictResolve(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
		ISavedGameMetadata unmerged, byte[] unmergedData)
	{
		_cloudSaveRoutine = CloudSaveRoutine.loadingConflictResolve;
		// Use progress and pick the version with the higher progress.

		int originalParam = 0;
		int unmergedParam = 0;

		int desIndexOriginal = original.Description.IndexOf(':');
		int desIndexUnmerged = unmerged.Description.IndexOf(':');
		if (desIndexOriginal > 0)
			int.TryParse(original.Description.Substring(0, desIndexOriginal), out originalParam);

		if (desIndexUnmerged > 0)
			int.TryParse(unmerged.Description.Substring(0, desIndexUnmerged), out unmergedParam);

		if (originalParam > unmergedParam)
		{
			resolver.ChooseMetadata(original);
		}
		else
		{
			resolver.ChooseMetadata(unmerged);
		}
	}


	private void GameDataLoaded(SavedGameRequestStatus requestStatus, ISavedGameMetadata metaData) 
	{
		ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        
		if (requestStatus == SavedGameRequestStatus.Success)
		{
			// A null description means the slot holds nothing written by CloudSaveRequest, so it
			// is reported as nothingToLoad.
			if (metaData.Description == null)
			{
				loadRequestProcessing(CloudSaveRequestResult.nothingToLoad, null);
				_cloudSaveRoutine = CloudSaveRoutine.idle;
				return;
			}

			_cloudSaveRoutine = CloudSaveRoutine.readingLoadedGame;
			savedGameClient.ReadBinaryData(metaData, (SavedGameRequestStatus state, byte[] data) => {
				// The routine returns to idle before the callback runs, so the callback may start
				// a new cloud operation.
				_cloudSaveRoutine = CloudSaveRoutine.idle;

				if (state == SavedGameRequestStatus.Success)
				{
							
					string[] desSplit = metaData.Description.Split(':');
					int revision = 0;
					int inGameTime = 0;
					// A description not in "a:b" form still returns the data, with revision and
					// in-game time left at 0; "7:3600" gives revision 7 and time 3600.
					if (desSplit.Length == 2)
					{
							int.TryParse(desSplit[0], out revision);
							int.TryParse(desSplit[1], out inGameTime);
					}
					CloudSaveMetaData savedGame = new CloudSaveMetaData(inGameTime, revision, metaData.LastModifiedTimestamp).SetGameData(data);
					loadRequestProcessing(CloudSaveRequestResult.success, savedGame);
				} else
					loadRequestProcessing(CloudSaveRequestResult.nothingToLoad, null);
			});
		}
		else
		{
			_cloudSaveRoutine = CloudSaveRoutine.idle;
			LanteTra.Develop.DevTools.Report("game data load error " + requestStatus, " ", LanteTra.Develop.ReportLevel.warning);
			loadRequestProcessing(CloudSaveRequestResult.cloudSaveUnavailable, null);
		}
	}



	/// <summary>
	/// Snapshot of the data being saved, kept until SavedGameOpened commits it.
	/// </summary>
	private CloudSaveMetaData savedGameMetaData;
	private Action<bool> resultProcessing;

	/// <summary>
	/// As with loading, a busy state returns without calling resultProcessing; the callback is
	/// stored so the later asynchronous steps can report through it.
	/// </summary>
	public override void CloudSaveRequest(int ingameTime, int revision, byte[] gameData, Action<bool> resultProcessing)
	{
		
		if (_cloudSaveRoutine != CloudSaveRoutine.idle)
		{
			// Операция с CloudSave уже запущена
			Debug.Log("CloudSaveBuisy");
			return;
		}

		this.resultProcessing = resultProcessing;

		_cloudSaveRoutine = CloudSaveRoutine.openingGameForSaving;
		ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
		savedGameMetaData = (new CloudSaveMetaData(ingameTime, revision)).SetGameData(gameData);
		// Conflicts on open are resolved automatically with UseUnmerged, then SavedGameOpened
		// commits the new data.
		savedGameClient.OpenWithAutomaticConflictResolution("progress.sav",
															DataSource.ReadNetworkOnly,
															ConflictResolutionStrategy.UseUnmerged,
		                                                    SavedGameOpened);
	}
	
	/// <summary>
	/// The description most recently committed, which SaveConflictResolve uses to recognize the
	/// version this device just wrote.
	/// </summary>
	private string lastSavedDescription;
	private void SavedGameOpened(SavedGameRequestStatus requestStatus, ISavedGameMetadata metaData) {
		ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
		if (requestStatus == SavedGameRequestStatus.Success)
		{
			_cloudSaveRoutine = CloudSaveRoutine.savingProcess;
			// Built as "revision:inGameTime", e.g. revision 3 and 900 seconds give "3:900";
			// loading splits on ':' to recover both numbers.
			lastSavedDescription = savedGameMetaData.revision + ":" + savedGameMetaData.inGameTime;
			SavedGameMetadataUpdate updatedMetadata = (new SavedGameMetadataUpdate.Builder())
				.WithUpdatedPlayedTime(TimeSpan.FromSeconds(savedGameMetaData.inGameTime))
				.WithUpdatedDescription(lastSavedDescription).Build();
			savedGameClient.CommitUpdate(metaData, updatedMetadata, savedGameMetaData.gameData, OnSavedGameWritten);
		}
		else
		{
			_cloudSaveRoutine = CloudSaveRoutine.idle;
			resultProcessing(false);
			LanteTra.Develop.DevTools.Report("Opening SaveGame Error:" + requestStatus," ", LanteTra.Develop.ReportLevel.warning);
		}
	}

	public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) 
		{
			// Success is reported to the caller only after the reopen in CheckOpenedGame
			// completes.
			CheckOpenedGame();
		} 
		else 
		{
			_cloudSaveRoutine = CloudSaveRoutine.idle;
			resultProcessing(false);
			LanteTra.Develop.DevTools.Report("GameDataSaved Failed " + status," ", LanteTra.Develop.ReportLevel.warning);
		}
	}

	// Провеку требуется провести сразу после сохранения, чтобы проконтролировать полноту сохранения.
	private void CheckOpenedGame()
	{
		// Reopens the slot from cache or network so any conflict left by the commit reaches
		// SaveConflictResolve; the completion callback then reports true and returns to idle.
		_cloudSaveRoutine = CloudSaveRoutine.checkingSavedGame;
		ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithManualConflictResolution("progress.sav", DataSource.ReadCacheOrNetwork, false,
		                                                  SaveConflictResolve,
														  (SavedGameRequestStatus requestStatus, ISavedGameMetadata metaData) => {
			resultProcessing(true);
			_cloudSaveRoutine = CloudSaveRoutine.idle;
		} 
		);
	}

	/// <summary>
	/// Prefers whichever version carries lastSavedDescription, the one just written. Otherwise it
	/// compares the in-game time after ':' and keeps original when it is larger or equal. With no
	/// colon, IndexOf gives -1, so the whole description is parsed; "12" parses as 12.
	/// </summary>
	private void SaveConflictResolve(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
		ISavedGameMetadata unmerged, byte[] unmergedData) {
		_cloudSaveRoutine = CloudSaveRoutine.savingConflictResolve;

		int originalParam = 0;
		int unmergedParam = 0;
		int.TryParse(original.Description.Substring(original.Description.IndexOf(':') + 1), out originalParam);
		int.TryParse(unmerged.Description.Substring(unmerged.Description.IndexOf(':') + 1), out unmergedParam);
		if (original.Description == lastSavedDescription) 
		{
			resolver.ChooseMetadata(original);
		} else if (unmerged.Description == lastSavedDescription) {
			resolver.ChooseMetadata(unmerged);
		} else if (originalParam >= unmergedParam) {
			LanteTra.Develop.DevTools.Report("Original " + original.Description, string.Empty, LanteTra.Develop.ReportLevel.log);
			resolver.ChooseMetadata(original);
		} else {
			LanteTra.Develop.DevTools.Report("Unmerged " + unmerged.Description, string.Empty, LanteTra.Develop.ReportLevel.log);
			resolver.ChooseMetadata(unmerged);
		}
	}



	public override void Achivement_Unlock (string id, Action<bool> callback)
	{
		// Passes 100 as the progress value; Achivement_SetProgress sends the caller's value
		// through the same call.
		instance.ReportProgress(id, 100, callback);
	}
	

	public override void Achivement_SetProgress (string id, int progress, Action<bool> callback)
	{
		instance.ReportProgress(id, progress, callback);
	}

	public override void Achivement_Reset (string id)
	{
		// Reports progress 0 with an empty callback, so the result is discarded.
		instance.ReportProgress (id, 0, (bool r) => {});
	}

	public override void Achivement_GetList (Action<IAchievement[]> callback)
	{
		instance.LoadAchievements(callback);
	}
	
	public override void Authentication (bool silent, Action<bool> complited)
	{
		instance.Authenticate(
			(bool success) =>
			{
				if (success)
				{
					ILocalUser localPlayer = instance.localUser;
					googleLocalUser = localPlayer as GooglePlayGames.PlayGamesLocalUser;

					// Keeps only the digits of the player id, e.g. "g12345" becomes "12345". Fewer
					// than four digits counts as an invalid sign-in: it is logged to Metrics, the
					// user is signed out and failure is reported.
					string gmailID = Regex.Replace(localPlayer.id, "[^\\d]", string.Empty);
					if (gmailID.Length < 4)
					{
						Metrics.LogEvent("authentification", new MetricEventParam("google", "invalid"));
						Logout ();
						complited (false);
					}
					else
					{
						LoadLocalPlayerAvatar(googleLocalUser.AvatarURL);
						localUser = localPlayer;
						complited(true);
						// The events client is set only here, after a valid sign-in; until then
						// CommitMilestone skips event reporting.
						eventsClient = instance.Events;
					}
				}
				else
				{
					complited(false);
				}
			}, silent);
	}

	public override void Logout ()
	{
		// The base logout runs before the Play Games sign-out.
		base.Logout ();
		instance.SignOut();
	}
	
	private Dictionary<string, string> milestonesIDByName;
	public override void CommitMilestone(string id)
	{
		base.CommitMilestone(id);
		// Unknown milestone names, and calls made before sign-in, reach only the base
		// implementation.
		if (eventsClient != null && milestonesIDByName.ContainsKey(id)) {
			eventsClient.IncrementEvent(milestonesIDByName[id], 1);
		}
	}

	public override void RegisterCurrencyStream(CurrencyStream stream, int amount)
	{
		// Uses the magnitude of amount, so -25 becomes 25; the direction comes from the stream
		// value, not from the sign.
		var increment = (uint)(amount > 0 ? amount : -amount);

		try
		{
			// Only unknown_In and unknown_Out are reported, and other stream values do nothing.
			// Any exception from the increment, including one raised when the events client is not
			// set yet, is logged as a warning and swallowed.
			switch (stream) {
			case CurrencyStream.unknown_In:
				eventsClient.IncrementEvent("YOUR_EVENT_ID_CURRENCY_IN", increment);
				break;
			case CurrencyStream.unknown_Out:
				eventsClient.IncrementEvent("YOUR_EVENT_ID_CURRENCY_OUT", increment);
				break;
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning ("Register currency error: " + ex.Message);
			return;
		}

	}
}
