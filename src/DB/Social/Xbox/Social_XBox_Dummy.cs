/*
 * Implements a social controller that succeeds without contacting any platform service. The local
 * player always reports as authenticated and not underage, and friends stays null until
 * LoadFriends supplies one blank profile. Init installs a new instance as the active controller.
 * Authentication clears the avatar, sets the local user and reports success after 1.5 seconds, and
 * a cloud load immediately returns fixed metadata.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using LanteTra.Log;
using UnityEngine.SocialPlatforms.GameCenter;
using System;
using LanteTra;

namespace DB.Social.Xbox
{
	public class DummyLoaclPlayer:DummyUserProfile, ILocalUser {

		IUserProfile[] _friends;

		#region ILoaclPlayer implementation

		public void Authenticate (System.Action<bool> callback)
		{
			callback(true);
		}

		public void Authenticate (Action<bool, string> callback){
			callback(true, "success");
		}

		public void LoadFriends (System.Action<bool> callback)
		{
			// Each call replaces the list with a fresh single-profile array and reports success
			// synchronously.
			_friends = new IUserProfile[]{ new DummyUserProfile() };
			callback(true);
		}

		public bool authenticated {
			get {
				return true;
			}
		}

		public IUserProfile[] friends {
			get {
				return _friends;
			}
		}

		public bool underage {
			get {
				return false;
			}
		}


		#endregion
	}

	public class Social_XBox_Dummy : Social_Controller
	{
		private static Social_XBox_Dummy current;

		#region Main

		public Social_XBox_Dummy(){

		}

		public static void Init(){
			current = new Social_XBox_Dummy();
			Social_Controller.active = current;
		}


		#endregion

		public override bool cloudSaveAllow {
			get {
				return false;
			}
		}

		public override void Authentication (bool silent, Action<bool> complited)
		{
			LoadLocalPlayerAvatar(null);
			localUser = new DummyLoaclPlayer();
			// Completion comes from a timer rather than inline, so the caller receives it after
			// this method has returned.
			new LanteTra.Timer(1.5f,()=>{
				complited(true);
			},"Social_EditorDummy.Authentication");
		}

		/// <summary>
		/// dataLoaded is never invoked.
		/// </summary>
		public override void LoadSaved (System.Action<string> dataLoaded)
		{
		}

		public override void CloudLoadRequest(System.Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing){
			// Reports in-game time 1, revision 1, the current date, and a new five-byte array as
			// the save data.
			resultProcessing(CloudSaveRequestResult.success, new CloudSaveMetaData(1,1).SetGameData(new byte[5]));
		}
	}
}
