using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using LanteTra.Common;

namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// A recorded path over time: the position's x, y and z as curves of the time in seconds, and
	/// named events at given times ("__gear_change__", ...). Update moves the playback time on,
	/// Sample gives the position and travel direction there, CheckEvents raises the events passed
	/// since the last check and "__complite__" once the end is reached.
	/// Saved form: {"x":curve,"y":curve,"z":curve,"events":[{"time":1.5,"name":"__gear_change__"}]}
	/// with each curve in Common.CurveSerilize's text form.
	/// </summary>
	public class PositionCurve
	{
		public struct Point
		{
			public Vector3 position;
			/// <summary>Unit direction of travel (forward when the path does not move).</summary>
			public Vector3 direction;
		}

		public struct Event
		{
			public float time;
			public string name;
		}

		public AnimationCurve x;
		public AnimationCurve y;
		public AnimationCurve z;
		public readonly List<Event> events = new List<Event>();

		float time;
		float checkedTime;
		bool complited;

		public event Action<string> eventProcessing;

		public PositionCurve()
		{
			x = new AnimationCurve();
			y = new AnimationCurve();
			z = new AnimationCurve();
		}

		/// <summary>Length of the path in seconds: the time of the last key of any of its curves.</summary>
		public float duration
		{
			get { return Mathf.Max(LastTime(x), Mathf.Max(LastTime(y), LastTime(z))); }
		}

		static float LastTime(AnimationCurve c)
		{
			if (c == null) return 0f;
			var keys = c.keys;
			return keys.Length > 0 ? keys[keys.Length - 1].time : 0f;
		}

		/// <summary>
		/// The playback time, within [0, duration]: the time the animation's other curves are read
		/// at.
		/// </summary>
		public float lastFramesProgress
		{
			get { return Mathf.Clamp(time, 0f, duration); }
		}

		/// <summary>Jumps to a time; the events between are not raised.</summary>
		public float playbackTime
		{
			get { return time; }
			set
			{
				time = value;
				checkedTime = value;
				complited = value >= duration;
			}
		}

		public void Update(float dT)
		{
			time += dT;
		}

		public Vector3 Evaluate(float t)
		{
			return new Vector3(x.Evaluate(t), y.Evaluate(t), z.Evaluate(t));
		}

		/// <summary>The position at the playback time, and the direction over the last dT seconds.</summary>
		public Point Sample(float dT)
		{
			float t = lastFramesProgress;
			float step = Mathf.Max(dT, 0.01f);
			Vector3 p = Evaluate(t);
			Vector3 d = p - Evaluate(t - step);
			if (d.sqrMagnitude < 1e-10f) d = Evaluate(t + step) - p;
			if (d.sqrMagnitude < 1e-10f) d = Vector3.forward;
			return new Point { position = p, direction = d.normalized };
		}

		/// <summary>
		/// Raises, in time order, the events whose time was passed since the last check, then
		/// "__complite__" once when the playback time reaches the end.
		/// </summary>
		public void CheckEvents()
		{
			float from = checkedTime;
			float to = time;
			checkedTime = time;

			if (to > from)
			{
				for (int i = 0; i < events.Count; i++)
				{
					var e = events[i];
					if (e.time > from && e.time <= to && eventProcessing != null)
						eventProcessing(e.name);
				}
			}

			if (!complited && time >= duration)
			{
				complited = true;
				if (eventProcessing != null)
					eventProcessing("__complite__");
			}
		}

		public static PositionCurve ParseJSON(Dictionary<string, object> root)
		{
			var curve = new PositionCurve();
			curve.x = Common.CurveDeserealize(root.GetString("x", ""));
			curve.y = Common.CurveDeserealize(root.GetString("y", ""));
			curve.z = Common.CurveDeserealize(root.GetString("z", ""));

			var list = root.GetArray("events");
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					var e = list.GetJSON(i);
					if (e == null) continue;
					curve.events.Add(new Event { time = e.GetFloat("time", 0f), name = e.GetString("name", "") });
				}
				curve.events.Sort((a, b) => a.time.CompareTo(b.time));
			}
			return curve;
		}

		public void ToJSON(StringBuilder stream)
		{
			stream.Append("{\"x\":\"").Append(Common.CurveSerilize(x)).Append('"');
			stream.Append(",\"y\":\"").Append(Common.CurveSerilize(y)).Append('"');
			stream.Append(",\"z\":\"").Append(Common.CurveSerilize(z)).Append('"');
			stream.Append(",\"events\":[");
			for (int i = 0; i < events.Count; i++)
			{
				if (i > 0) stream.Append(',');
				stream.Append("{\"time\":").Append(events[i].time.ToString("R", CultureInfo.InvariantCulture))
					.Append(",\"name\":\"").Append(events[i].name).Append("\"}");
			}
			stream.Append("]}");
		}
	}
}
