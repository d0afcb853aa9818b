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

		/// <summary>
		/// The Player's host with a new profile select screen current: the first call starts the game,
		/// a later one runs the start-up again, as a restart does.
		/// </summary>
		public static Player.Host AtProfileSelect()
		{
			// A host runs every live script's frame: the game's MainLoop is made once, unless another
			// test's host made one already.
			if (host == null)
				host = new Player.Host();
			bool mainLoopLive = false;
			foreach (var behaviour in MonoBehaviour.live)
				mainLoopLive |= behaviour is MainLoop && behaviour.isActiveAndEnabled;
			if (!mainLoopLive)
			{
				host.Start();
				host.Frame();
			}
			else
			{
				// The game's own restart: the old session's state is released, the screens another
				// test left (and any window on them) are taken down, and the start-up runs again.
				LanteTra.Application.PrepareToRestert(null);
				host.Frame();
			}
			Assert.True(FramesUntil(() => Environment.current is DB.Environments.ProfileSelect, 30));
			return host;
		}

		/// <summary>
		/// The engine as a new Player finds it: no game script and no screen left by an earlier test.
		/// </summary>
		public static void ClearEngine()
		{
			foreach (var behaviour in new System.Collections.Generic.List<MonoBehaviour>(MonoBehaviour.live))
				if (behaviour is MainLoop)
					UnityEngine.Object.Destroy(behaviour.gameObject);
			ClearScreens();
		}

		/// <summary>Takes down every environment an earlier test left, as a restart does.</summary>
		public static void ClearScreens()
		{
			if (Environment.current != null)
				Environment.RemoveManager();
		}

		/// <summary>The game started once, its start-up's loaders ready, whatever screen is current.</summary>
		static void Started()
		{
			if (host == null)
				AtProfileSelect();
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

		/// <summary>Every live, active GameObject of that name, in the order Find meets them.</summary>
		public static System.Collections.Generic.List<GameObject> FindAll(string name)
		{
			var found = new System.Collections.Generic.List<GameObject>();
			foreach (var go in GameObject.live)
				if (go.name == name && go.activeInHierarchy)
					found.Add(go);
			return found;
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
			Started();
			// Signed in on this device first, as the profile select does before it activates a profile.
			bool signedIn = false;
			DB.AuthenticationManager.Local_Auth(result => signedIn = true);
			Assert.True(FramesUntil(() => signedIn, 30));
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

		/// <summary>
		/// A new game's garage with its first car, as the first-car choice builds it, the training's
		/// windows read and closed as a player does.
		/// </summary>
		public static Player.Host GarageWithFirstCar()
		{
			AtProfileSelect();
			NewProfile();
			DB.Cars.Car.AddToOwning(new DB.Cars.Car(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1), null));
			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(FramesUntil(() => Environment.current is DB.Environments.OwnerGarage && Find("UpgradeButton") != null, 600));
			FramesUntil(() => false, 60);
			for (int i = 0; i < 5 && Find("ActionButton") != null; i++)
			{
				Tap(Find("ActionButton"));
				FramesUntil(() => false, 60);
			}
			return host;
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
