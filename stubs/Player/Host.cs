// Stand-in for the engine's host loop: makes the screen, starts MainLoop as the scene does, runs the frames and feeds input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public class Host
	{
		public const int ScreenWidth = 1280;
		public const int ScreenHeight = 720;
		public const float FrameTime = 1f / 30f;

		// The engine starts each script once, whichever host runs its frame.
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		public MainLoop mainLoop { get; private set; }

		/// <summary>The scene's part: a GameObject holding MainLoop, started as the engine starts it.</summary>
		public void Start()
		{
			Screen.SetSize(ScreenWidth, ScreenHeight);
			var go = new GameObject("MainLoop");
			mainLoop = go.AddComponent<MainLoop>();
		}

		/// <summary>One frame: Start for behaviours not yet started, then Update on each, as the engine calls them.</summary>
		public void Frame()
		{
			// The engine runs no frame after the one in which the game called Application.Quit.
			if (Application.QuitRequested)
				return;
			Time.Advance(FrameTime);
			foreach (var behaviour in new List<MonoBehaviour>(MonoBehaviour.live))
			{
				if (behaviour == null || !behaviour.isActiveAndEnabled)
					continue;
				if (started.Add(behaviour))
					Call(behaviour, "Start");
				Call(behaviour, "Update");
			}
			Input.EndFrame();
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		/// <summary>A touch down on one frame and up on the next, at screen pixels (origin bottom-left, as Unity's).</summary>
		public void Tap(float x, float y)
		{
			var position = new Vector2(x, y);
			// The device's on-screen keyboard, while open, takes the touches on its area.
			bool keyboard = TouchScreenKeyboard.HostTap(position);
			if (!keyboard)
				Input.HostTouch(0, position, TouchPhase.Began);
			Frame();
			if (!keyboard)
				Input.HostTouch(0, position, TouchPhase.Ended);
			Frame();
		}

		/// <summary>A touch begins at screen pixels and stays down through the frames that follow, until Up.</summary>
		public void Down(float x, float y)
		{
			Input.HostTouch(0, new Vector2(x, y), TouchPhase.Began);
			Frame();
		}

		/// <summary>The touch that Down began ends on the next frame.</summary>
		public void Up()
		{
			if (Input.touchCount == 0)
				return;
			Input.HostTouch(0, Input.GetTouch(0).position, TouchPhase.Ended);
			Frame();
		}

		/// <summary>The app goes to the background (pause) or comes back: the engine's messages to the live scripts.</summary>
		public void Pause(bool pause)
		{
			MonoBehaviour.HostBroadcast("OnApplicationPause", pause);
			MonoBehaviour.HostBroadcast("OnApplicationFocus", !pause);
		}

		/// <summary>A touch down at one point, moved to the other over ten frames and lifted there: a swipe.</summary>
		public void Swipe(Vector2 from, Vector2 to)
		{
			Down(from.x, from.y);
			const int steps = 10;
			for (int i = 1; i <= steps; i++)
			{
				Input.HostTouch(0, Vector2.Lerp(from, to, (float)i / steps), TouchPhase.Moved);
				Frame();
			}
			Up();
		}

		public void Back()
		{
			Input.HostKey(KeyCode.Escape, true);
			Frame();
			Input.HostKey(KeyCode.Escape, false);
			Frame();
		}

		static void Call(MonoBehaviour behaviour, string name)
		{
			var method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null)
				return;
			try
			{
				method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				// The engine logs an exception of a script and goes on with the next frame.
				Debug.LogException(e.InnerException);
			}
		}

		/// <summary>The active GameObjects as the hierarchy shows them, with their screen rectangles where they have a mesh.</summary>
		public void PrintTree(TextWriter output)
		{
			foreach (var go in GameObject.live)
			{
				if (go.transform.parent == null)
					PrintNode(output, go, 0);
			}
			if (!TouchScreenKeyboard.visible)
				return;
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "TouchScreenKeyboard \"{0}\"", TouchScreenKeyboard.s_Current.text));
			for (int row = 0; row < TouchScreenKeyboard.rows.Length; row++)
			{
				Rect rect = TouchScreenKeyboard.RowRect(row);
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  keys {0} [{1:0},{2:0} {3:0}x{4:0}]", TouchScreenKeyboard.rows[row], rect.x, rect.y, rect.width, rect.height));
			}
		}

		void PrintNode(TextWriter output, GameObject go, int depth)
		{
			if (!go.activeSelf)
				return;
			string line = new string(' ', depth * 2) + go.name;
			Rect? rect = ScreenRect(go);
			if (rect.HasValue)
				line += string.Format(CultureInfo.InvariantCulture, " [{0:0},{1:0} {2:0}x{3:0}]", rect.Value.x, rect.Value.y, rect.Value.width, rect.Value.height);
			output.WriteLine(line);
			for (int i = 0; i < go.transform.childCount; i++)
				PrintNode(output, go.transform.GetChild(i).gameObject, depth + 1);
		}

		/// <summary>The mesh's bounds seen through the camera that draws the object's layer, in screen pixels.</summary>
		public static Rect? ScreenRect(GameObject go)
		{
			var filter = go.GetComponent<MeshFilter>();
			if (filter == null || filter.sharedMesh == null)
				return null;
			Vector3[] vertices = filter.sharedMesh.vertices;
			if (vertices == null || vertices.Length == 0)
				return null;
			Camera camera = null;
			foreach (var c in Camera.allCameras)
			{
				if ((c.cullingMask & (1 << go.layer)) != 0 && (camera == null || c.depth > camera.depth))
					camera = c;
			}
			if (camera == null)
				return null;
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
			foreach (var v in vertices)
			{
				Vector3 p = camera.WorldToScreenPoint(go.transform.TransformPoint(v));
				xMin = Math.Min(xMin, p.x); xMax = Math.Max(xMax, p.x);
				yMin = Math.Min(yMin, p.y); yMax = Math.Max(yMax, p.y);
			}
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>Runs one command of standard input; false ends the program.</summary>
		public bool Command(string line, TextWriter output)
		{
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return true;
			switch (words[0])
			{
				case "tap":
					if (words.Length == 3)
					{
						Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
						return true;
					}
					break;
				case "down":
					if (words.Length == 3)
					{
						Down(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
						return true;
					}
					break;
				case "up":
					Up();
					return true;
				case "swipe":
					if (words.Length == 5)
					{
						float[] p = new float[4];
						for (int i = 0; i < 4; i++)
							p[i] = float.Parse(words[i + 1], CultureInfo.InvariantCulture);
						Swipe(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
						return true;
					}
					break;
				case "back":
					Back();
					return true;
				case "pause":
				case "resume":
					Pause(words[0] == "pause");
					return true;
				case "frames":
					int count;
					if (words.Length == 2 && int.TryParse(words[1], out count))
					{
						Frames(count);
						return true;
					}
					break;
				case "tree":
					PrintTree(output);
					return true;
				case "quit":
					return false;
			}
			output.WriteLine("commands: tap X Y | down X Y | up | swipe X1 Y1 X2 Y2 | back | pause | resume | frames N | tree | quit");
			return true;
		}
	}
}
