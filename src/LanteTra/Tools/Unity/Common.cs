using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// Engine helpers used across the game: curves kept as text, and a stack of random states so a
	/// race can replay the same random choices from its activity's seed.
	/// </summary>
	public static class Common
	{
		/// <summary>
		/// Reads a curve from its saved form: key frames separated by ';', each
		/// "time:value:inTangent:outTangent" with '.' as the decimal point. An empty or missing
		/// text gives a curve without keys. Also usable on the text itself: "0:0:0:0;1:1:0:0".CurveDeserealize().
		/// </summary>
		public static AnimationCurve CurveDeserealize(this string text)
		{
			var keys = new List<Keyframe>();
			if (!string.IsNullOrEmpty(text))
			{
				string[] frames = text.Split(';');
				for (int i = 0; i < frames.Length; i++)
				{
					string frame = frames[i].Trim();
					if (frame.Length == 0) continue;

					string[] f = frame.Split(':');
					float time = ParseFloat(f, 0);
					float value = ParseFloat(f, 1);
					float inTangent = ParseFloat(f, 2);
					float outTangent = f.Length > 3 ? ParseFloat(f, 3) : inTangent;
					keys.Add(new Keyframe(time, value, inTangent, outTangent));
				}
			}
			return new AnimationCurve(keys.ToArray());
		}

		static float ParseFloat(string[] fields, int index)
		{
			if (index >= fields.Length) return 0f;
			float v;
			if (float.TryParse(fields[index].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
			return 0f;
		}

		/// <summary>
		/// Writes a curve in the form CurveDeserealize reads: "time:value:inTangent:outTangent" per
		/// key frame, separated by ';'. A null curve gives an empty text.
		/// </summary>
		public static string CurveSerilize(AnimationCurve curve)
		{
			if (curve == null) return "";
			Keyframe[] keys = curve.keys;
			var sb = new StringBuilder();
			for (int i = 0; i < keys.Length; i++)
			{
				if (i > 0) sb.Append(';');
				sb.Append(keys[i].time.ToString("R", CultureInfo.InvariantCulture)).Append(':')
					.Append(keys[i].value.ToString("R", CultureInfo.InvariantCulture)).Append(':')
					.Append(keys[i].inTangent.ToString("R", CultureInfo.InvariantCulture)).Append(':')
					.Append(keys[i].outTangent.ToString("R", CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		static readonly Stack<UnityEngine.Random.State> randomStates = new Stack<UnityEngine.Random.State>();

		/// <summary>
		/// Keeps the current random state and seeds the generator, so what follows draws the same
		/// numbers for the same seed. PopRandomSeed brings the kept state back.
		/// </summary>
		public static void PushRandomState(int seed)
		{
			randomStates.Push(UnityEngine.Random.state);
			UnityEngine.Random.InitState(seed);
		}

		/// <summary>Brings back the random state kept by the last PushRandomState.</summary>
		public static void PopRandomSeed()
		{
			if (randomStates.Count > 0)
				UnityEngine.Random.state = randomStates.Pop();
		}

		static readonly System.Random seedSource = new System.Random();

		/// <summary>A new seed for a chest or race, independent of the seeded engine generator.</summary>
		public static int GenerateRandomSeed()
		{
			lock (seedSource)
				return seedSource.Next(1, int.MaxValue);
		}
	}
}
