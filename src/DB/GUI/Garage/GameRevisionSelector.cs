using System;
using System.IO;
using DB.Progress;
using DB.Progress.MetaData;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage
{
	/// <summary>
	/// Asks which game to keep when the cloud holds a newer revision than this device synced:
	/// each side shows its play time and revision. Keeping the cloud game writes it as the local
	/// save and restarts the game on it; keeping this device's game uploads it over the cloud one.
	/// The callback gets true for the cloud game.
	/// </summary>
	public class GameRevisionSelector : NotificatorBase
	{
		readonly CloudSaveMetaData cloudMetadata;
		readonly Action<bool> onResolved;
		bool resolved;

		public GameRevisionSelector(CloudSaveMetaData cloudMetadata, Action<bool> onResolved)
			: base(Localization.GetStringOrNull("cloudSave.selector.title") ?? "Saved games", null, false)
		{
			if (cloudMetadata == null)
				throw new ArgumentNullException("cloudMetadata");
			this.cloudMetadata = cloudMetadata;
			this.onResolved = onResolved;

			windowBack.Style("width:0.95sh;height:0.5sh;");

			AddColumn(-0.22f, Localization.GetStringOrNull("cloudSave.selector.local") ?? "This device",
				Statistics.ingameTime, GameMetaData.cloudSave.currentRevision, DateTime.Now, KeepLocal);
			AddColumn(0.22f, Localization.GetStringOrNull("cloudSave.selector.cloud") ?? "Cloud",
				cloudMetadata.inGameTime, cloudMetadata.revision, cloudMetadata.date, KeepCloud);
		}

		void AddColumn(float center, string title, int inGameTime, int revision, DateTime date, Action choose)
		{
			TimeSpan played = TimeSpan.FromSeconds(Mathf.Max(0, inGameTime));
			string text = string.Format("{0}\n{1}h {2:00}m\n#{3}  {4:d}", title, (int)played.TotalHours, played.Minutes, revision, date);
			Label info = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetMultyline(true)
				.SetText(text)
				.Style("width:0.4sh;height:0.2sh;top:0.1sh;color:#fff;")
				.AppendTo(container) as Label;
			info.center = new ScreenHeight(center);

			Element button = new SevisionSelectorButton(Localization.GetStringOrNull("cloudSave.selector.choose") ?? "Keep", choose)
				.Style("bottom:0.03sh;")
				.AppendTo(container);
			button.center = new ScreenHeight(center);
		}

		void KeepLocal()
		{
			if (resolved)
				return;
			resolved = true;
			Close();
			// The cloud revision is taken as seen; the upload then makes the cloud hold this game.
			GameMetaData.cloudSave.rootRevision = cloudMetadata.revision;
			if (Environments.OwnerGarage.current != null)
				Environments.OwnerGarage.current.CloudSaveRequest();
			if (onResolved != null)
				onResolved(false);
		}

		void KeepCloud()
		{
			if (resolved)
				return;
			resolved = true;
			Close();
			// The cloud data becomes the local save, and the game restarts to load it. The garage
			// parsed it to offer this choice, which decodes the bytes in place, so they are encoded
			// again with the profile's key as the save file holds them.
			GameProgress.EncodeAndSave(cloudMetadata.gameData);
			if (onResolved != null)
				onResolved(true);
			LanteTra.Application.ExecuteAfterUpdate(delegate { LanteTra.Application.PrepareToRestert(delegate { }); });
		}
	}
}
