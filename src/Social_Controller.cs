/*
 * Defines the base class for platform social back ends and the metadata record for cloud saves.
 * The active controller, local user and player avatar are static, so one controller serves the
 * whole game, and subclasses set them through protected setters. Every operation here does nothing
 * and cloud saving is disallowed by default, so a subclass overrides only what its platform
 * supports.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

using LanteTra;
using LanteTra.Net.Request;
using System.Collections.Generic;

/// <summary>
/// Describes one cloud save. Play time, revision and date are fixed at construction, while the
/// payload is attached afterwards as raw bytes or a dictionary through chaining setters.
/// </summary>
public class CloudSaveMetaData {

	public readonly int inGameTime;
	public readonly int revision;
	public readonly DateTime date;

	public byte[] gameData;

	public Dictionary<string,object> json;

	/// <summary>
	/// Stamps the save with the local current time; the other constructor takes an explicit date
	/// instead.
	/// </summary>
	public CloudSaveMetaData(int inGameTime,int revision){
		this.inGameTime=inGameTime;
		this.revision=revision;
		date = System.DateTime.Now;
	}

	public CloudSaveMetaData(int inGameTime,int revision, DateTime data){
		this.inGameTime=inGameTime;
		this.revision=revision;
		this.date=data;
	}

	public CloudSaveMetaData SetGameData(byte[] gameData){
		this.gameData=gameData;
		return this;
	}

	public CloudSaveMetaData SetJSON(Dictionary<string,object> json){
		this.json=json;
		return this;
	}

}

public abstract class Social_Controller{

	private static Texture2D _localPlayerAvatar;

	/// <summary>
	/// Every call replaces the avatar with a fresh blank 128x128 texture. When a url is given, that
	/// same texture is passed to TextureReplace as its target, and the result is only logged.
	/// </summary>
	protected static void LoadLocalPlayerAvatar(string url = null){
		_localPlayerAvatar = new Texture2D(128,128);
        if (url == null) { return; }
		new TextureReplace(url,_localPlayerAvatar,(success)=>{
			Debug.Log("текстура загружена "+success);
		});
	}

	public static Texture2D localPlayerAvatar {
		get {
			return _localPlayerAvatar;
		}
        protected set {
            _localPlayerAvatar = value;
        }
	}

	private static ILocalUser _localUser;

	public static ILocalUser localUser {
		get {
			return _localUser;
		}
		protected set {
			_localUser = value;
		}
	}

	private static Social_Controller _active;


	public static Social_Controller active {
		get {
			return _active;
		}
		protected set {
			_active = value;
		}
	}
	
	#region CloudSave
	
	protected CloudSaveRoutine _cloudSaveRoutine;
	
	public CloudSaveRoutine cloudSaveRoutine{
		get{
			return _cloudSaveRoutine;
		}
	}
	
	/// <summary>
	/// Every controller starts with its cloud save routine idle; subclasses change it through the
	/// protected field.
	/// </summary>
	public Social_Controller(){
		_cloudSaveRoutine = CloudSaveRoutine.idle;
	}
	
	public virtual bool cloudSaveAllow{
		get{
			return false;
		}
	}

	public virtual void RegisterCurrencyStream(CurrencyStream stream,int amount){
		
	}

	public virtual void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing){

	}
	
	public virtual void CloudSaveRequest(int ingameTime,int revision,byte[] gameData, Action<bool> resultProcessing){
		
	}

	
	#endregion
	
	public virtual void Authentication(bool silent, System.Action<bool> complited){

	}

	public virtual void LoadSaved(Action<string> dataLoaded){

	}

	#region Achivment

	public virtual void Achivement_Unlock(string id, Action<bool> callback){
		
	}
	
	public virtual void Achivement_SetProgress(string id,int progress, Action<bool> callback){
		
	}
	
	public virtual void Achivement_Reset(string id){
		
	}
	
	public virtual void Achivement_GetList(Action<IAchievement[]> callback){
		
	}

	#endregion
	
	#region Misc

	public virtual void CommitMilestone(string id){
		
	}

	public virtual void Logout(){
		
	}



	#endregion

}
