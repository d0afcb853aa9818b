using System;
using System.IO;
using LanteTra;
using UnityEngine;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	/// <summary>
	/// The game run as the Player runs it: one Host for the test run, the start-up through to the
	/// profile select screen, and profiles begun or loaded in folders of their own.
	/// </summary>
	static class GameRun
	{
		static Player.Host host;

		/// <summary>The Player's host with the profile select screen current.</summary>
		public static Player.Host AtProfileSelect()
		{
			if (host == null)
			{
				host = new Player.Host();
				host.Start();
			}
			else if (!(Environment.current is DB.Environments.ProfileSelect))
				Environment.ReplaceEnvironment(new DB.Environments.ProfileSelect());
			FramesUntil(() => Environment.current is DB.Environments.ProfileSelect, 30);
			return host;
		}

		public static bool FramesUntil(Func<bool> done, int most)
		{
			for (int i = 0; i < most && !done(); i++)
				host.Frame();
			return done();
		}

		/// <summary>The first live, active GameObject of that name (a UI element's class).</summary>
		public static GameObject Find(string name)
		{
			foreach (var go in GameObject.live)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>Taps the middle of the object's screen rectangle, as a person taps what `tree` shows.</summary>
		public static void Tap(GameObject go)
		{
			Rect rect = Player.Host.ScreenRect(go).Value;
			host.Tap(rect.center.x, rect.center.y);
		}

		/// <summary>
		/// Activates a local profile at its own folder (a new game when it has no save there yet), as
		/// the profile select does after signing in.
		/// </summary>
		public static void ActivateProfile(string profile)
		{
			AtProfileSelect();
			var auth = new DB.AuthResult(DB.AuthType.local, "gamestate/" + profile + "/", "gamestate-key", "local_player");
			string loaded = null;
			ProfileMeneger.ActivateProfile(auth, (message, param) =>
			{
				if (message == "loaded")
					loaded = param.ToString();
			});
			Assert.Equal("success", loaded);
		}

		public static string NewProfile()
		{
			string profile = Guid.NewGuid().ToString("N");
			ActivateProfile(profile);
			return profile;
		}

		/// <summary>Removes the save of the device's local profile, so the local button begins a new one.</summary>
		public static void ForgetLocalProfile()
		{
			string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "local");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}
	}
}
