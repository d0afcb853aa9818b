/*
 * Keeps the client's server session in static fields: the user id, and the key both as a string
 * and as bytes. SetSessionData fills them from the server, and Load and Save move them through the
 * saved progress JSON. GetSessionData builds a new SessionData from them for the network layer,
 * until ClearSessionData resets them.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

using LanteTra;
using LanteTra.Common;

using DB.Events;
using LanteTra.Network;
using ServerApi = LanteTra.Network.ServerApi;

namespace DB.Progress.ServerConenction
{
	public class ConenctionMetaData
	{
		static ulong clientID;
		static string secretKeyString;
		static byte[] secureKeyData;

		static UTF8Encoding UTFnoBOM;

		/// <summary>
		/// True only while key bytes are present. Load leaves them null for an empty key, and
		/// ClearSessionData sets them to null.
		/// </summary>
		public static bool isSessionDataAvailable
		{
			get
			{
				return secureKeyData != null;
			}
		}

		public static void SetSessionData(ServerApi.SessionData sessionData)
		{
			if (UTFnoBOM == null) UTFnoBOM = new UTF8Encoding(false);
			clientID = sessionData.userID;
			secretKeyString = sessionData.secretKeyString;
			secureKeyData = sessionData.secretKeyData;
		}

		public static void UpdateSessionData(ServerApi.SessionData sessionData)
		{
		}

		public static void Load(Dictionary<string, object> root)
		{
			if (UTFnoBOM == null) UTFnoBOM = new UTF8Encoding(false);
			clientID = root.GetInt64("userID", 0);
			secretKeyString = root.GetString("key", string.Empty);
			// The bytes are rebuilt as UTF-8 without a byte order mark. After ClearSessionData,
			// Save writes a userID of 0 and an empty key, which Load reads back as no session.
			secureKeyData = string.IsNullOrEmpty(secretKeyString) ? null : UTFnoBOM.GetBytes(secretKeyString);
		}

		public static void Save(StringBuilder stream)
		{
			stream.Append('{');
			stream.Append("\"userID\":").Append(clientID);
			stream.Append(",\"key\":\"").Append(secretKeyString).Append("\"");
			stream.Append('}');
		}

		#region ServerApi

		internal static ServerApi.SessionData GetSessionData()
		{
			var result = new ServerApi.SessionData();
			result.secretKeyData = secureKeyData;
			result.secretKeyString = secretKeyString;
			result.userID = clientID;
			// Only the user id is logged; the key is shown as a placeholder.
			Debug.Log("GetSessionData " + result.userID + "->" + ((result.secretKeyString == null) ? "null": "<hidden>"));
			return result;
		}

		internal static void ClearSessionData()
		{
			clientID = 0;
			secretKeyString = null;
			secureKeyData = null;
		}

		#endregion
	}
}
