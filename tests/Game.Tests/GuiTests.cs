using System.Collections.Generic;
using LanteTra.UI;
using UnityEngine;
using Xunit;
using Animations = LanteTra.UI.Animations;
using Common = LanteTra.Tools.Unity.Common;
using Environment = LanteTra.Environment;
using GUI = LanteTra.UI.GUI;
using Rect = LanteTra.UI.Rect;
using Screen = UnityEngine.Screen;

namespace Game.Tests
{
	public class GuiTests
	{
		/// <summary>One frame as the Player runs it: the clock, the environments, then the input's frame end.</summary>
		static void Frame(int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				Time.Advance(Player.Host.FrameTime);
				Environment.UpdateCicle();
				Input.EndFrame();
			}
		}

		/// <summary>An environment with a GUI of its own, made current.</summary>
		static Environment PushScreen()
		{
			GameRun.ClearScreens();
			var env = new Environment();
			env.gui = new GUI(env);
			Environment.PushEnvironment(env);
			Frame();
			Assert.Same(env, Environment.current);
			return env;
		}

		static void PopScreen(Environment env)
		{
			Environment.PopEnvironment();
			Frame();
			Assert.True(env.removed);
		}

		[Fact]
		public void TapReachesTheTexturedRectButtonUnderIt()
		{
			var env = PushScreen();
			int taps = 0;
			var button = new TexturedRect().Style("width:200px;height:80px;left:100px;top:50px;").AppendToRoot()
				.OnTap((s, e) => taps++);
			new TexturedRect().Style("width:20px;height:20px;left:0px;top:0px;").AppendTo(button);
			Frame();

			// The button's middle, (200, 90) from the top-left, in Unity's pixels from the bottom-left.
			var point = new Vector2(200f, Screen.height - 90f);
			Input.HostTouch(0, point, TouchPhase.Began);
			Frame();
			Assert.Equal(0, taps);
			Input.HostTouch(0, point, TouchPhase.Ended);
			Frame();
			Assert.Equal(1, taps);

			// A disabled button (one ignoring events) takes no tap from its badge either.
			button.IgnoreEvents(true);
			var onBadge = new Vector2(110f, Screen.height - 60f);
			Input.HostTouch(0, onBadge, TouchPhase.Began);
			Frame();
			Input.HostTouch(0, onBadge, TouchPhase.Ended);
			Frame();
			Assert.Equal(1, taps);
			PopScreen(env);
		}

		[Fact]
		public void UnitsConvertAgainstTheScreenAndTheParent()
		{
			Screen.SetSize(1000, 500);
			try
			{
				Assert.Equal(25f, 0.05f.sh().ToPixels());
				Assert.Equal(250f, Unit.Parse("0.25sw").ToPixels());
				Assert.Equal(30f, Unit.Parse("15%").ToPixels(200f), 3);
				Assert.Equal(12f, Unit.Parse("12px").ToPixels(200f));
				Assert.Equal(SUnit.invalid, Unit.Parse("wide").type);

				var gui = new GUI(null);
				var panel = new Rect().Style("width:50%;height:0.5sh;center:0px;middle:0px;").AppendToRoot();
				var child = new Rect().Style("width:10%;height:20px;right:10px;bottom:0.02sh;").AppendTo(panel);
				gui.Update();
				Assert.Equal(new Vector2(250f, 125f), panel.v2Position);
				Assert.Equal(new Vector2(250f + 500f - 10f - 50f, 125f + 250f - 10f - 20f), child.v2Position);
				// A style's scale is one number for both axes, or "x,y".
				Assert.Equal(new Vector2(0.8f, 0.6f), child.Style("scale:0.8,0.6;").scale);
				Assert.Equal(new Vector2(0.5f, 0.5f), child.Style("scale:0.5;").scale);
				gui.Remove();
			}
			finally
			{
				Screen.SetSize(Player.Host.ScreenWidth, Player.Host.ScreenHeight);
			}
		}

		[Fact]
		public void HitTestFindsTheTopMostShownElementThatTakesEvents()
		{
			var gui = new GUI(null);
			var panel = new Rect().Style("width:400px;height:300px;left:100px;top:100px;").AppendToRoot();
			var button = new TexturedRect().Style("width:100px;height:50px;left:10px;top:20px;").AppendTo(panel).OnTap((s, e) => { });
			var cover = new TexturedRect().Style("width:100%;height:100%;z-index:5;").AppendTo(panel).OnTap((s, e) => { }).Hide();
			gui.Update();
			var onButton = new Vector2(160f, 145f);

			Assert.Same(button, gui.ElementAt(onButton));      // nested in the panel, which takes no events
			Assert.Same(gui.rootNode, gui.ElementAt(new Vector2(5f, 5f)));   // outside every element: the root's
			cover.Show();
			Assert.Same(cover, gui.ElementAt(onButton));       // a shown one above takes it
			cover.IgnoreEvents(true);
			Assert.Same(button, gui.ElementAt(onButton));      // one ignoring events lets it through
			var overlay = new TexturedRect().Style("width:100%;height:100%;z-index:24;").AppendToRoot();
			gui.Update();
			Assert.Same(button, gui.ElementAt(onButton));      // one without handlers lets it through to one with
			Assert.Same(overlay, gui.ElementAt(new Vector2(5f, 5f)));   // and takes it where none lies beneath
			overlay.OnTap(Element.BlockPropagation);
			Assert.Same(overlay, gui.ElementAt(onButton));     // a modal's blocking handler keeps it
			overlay.Remove();
			panel.Hide();
			Assert.Same(gui.rootNode, gui.ElementAt(onButton)); // a hidden parent hides its children
			gui.Remove();
		}

		[Fact]
		public void AnimationSequenceMovesAnElementToItsEndValues()
		{
			var env = PushScreen();
			var e = new TexturedRect().Style("width:10px;height:10px;left:0px;top:0px;").AppendToRoot();
			bool done = false;
			e.Animate(0.3f, new Animations.Left(50f))
			 .Animate(0.2f, new Animations.Delay())
			 .Animate(0.3f, () => done = true, new Animations.Color(new Color(0f, 1f, 0f, 1f)));
			Frame(5);
			Assert.InRange(e.v2Position.x, 1f, 49f);
			Frame(30);
			Assert.Equal(50f, e.v2Position.x, 3);
			Assert.Equal(new Color(0f, 1f, 0f, 1f), e.color);
			Assert.True(done);
			e.FadeOut(0.2f);
			Frame(10);
			Assert.False(e.visible);
			PopScreen(env);
		}

		[Fact]
		public void AnimatedSideNeverSetGoesFromWhereTheElementStandsInTheUnitThatPlacesIt()
		{
			var env = PushScreen();
			float sh = Screen.height;
			// The level-up training's hint: placed by its bottom, it moves to a top at mid-screen.
			var e = new TexturedRect().Style("width:0.2sh;height:0.1sh;bottom:0.25sh;center:0sh;").AppendToRoot();
			Frame();
			e.Animate(0.3f, new Animations.Top(0.5f), new Animations.Right(0.1f));
			Frame();
			Assert.InRange(e.v2Position.y, 0.5f * sh, 0.65f * sh);
			Frame(10);
			Assert.Equal(0.5f * sh, e.v2Position.y, 2);
			Assert.Equal(Screen.width - 0.3f * sh, e.v2Position.x, 2);
			PopScreen(env);
		}

		[Fact]
		public void LabelLaysItsTextOutIntoVerticesWithTheFont()
		{
			LanteTra.UI.Font.Font.Init();
			LanteTra.UI.Font.CharacterList.Init();
			Label.Init();
			var gui = new GUI(null);
			var label = (Label)new Label(new ScreenHeight(0.05f)).SetText("Hi Привет", true).AppendToRoot();
			gui.Update();
			Assert.Equal(8 * 4, label.cashedObject.mesh.vertices.Length);   // a quad a printed glyph, none for the space
			Assert.True(label.fontParams.calculatedSize.x > label.fontParams.calculatedSize.y);
			gui.Remove();
		}

		[Fact]
		public void EscapeRunsTheTopActionOnTheNextFrameAndPopsItWhenItReturnsTrue()
		{
			var env = PushScreen();
			var log = new List<string>();
			int topCalls = 0;
			env.PushEscapeAction(() => { log.Add("bottom"); return true; });
			env.PushEscapeAction(() => { log.Add("top" + (env.escapeEmulated ? "?" : "")); return ++topCalls == 2; });

			for (int press = 0; press < 3; press++)
			{
				Input.HostKey(KeyCode.Escape, true);
				Frame();
				Assert.Equal(press, log.Count);   // queued, runs on the next frame
				Input.HostKey(KeyCode.Escape, false);
				Frame();
			}
			Assert.Equal(new[] { "top", "top", "bottom" }, log);
			Frame();
			Assert.Equal(3, log.Count);   // nothing pressed, nothing runs
			PopScreen(env);
		}

		/// <summary>A window that binds Escape to its closing, closed another way, leaves Escape to the action under it.</summary>
		[Fact]
		public void ClosedWindowLeavesEscapeToTheActionUnderIt()
		{
			var env = PushScreen();
			int under = 0;
			env.PushEscapeAction(() => { under++; return true; });
			new EscapeClosingWindow().Close();
			Input.HostKey(KeyCode.Escape, true);
			Frame();
			Input.HostKey(KeyCode.Escape, false);
			Frame();
			Assert.Equal(1, under);
			PopScreen(env);
		}

		class EscapeClosingWindow : DB.GUI.WindowSimple
		{
			public EscapeClosingWindow() { BindEscapeClosing(); }
		}

		[Fact]
		public void CurveSavedAndReadBackKeepsItsKeys()
		{
			var curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(0.5f, 0.8f), new Keyframe(1f, 1f, 0.25f, 0f));
			string saved = Common.CurveSerilize(curve);
			var read = Common.CurveDeserealize(saved);
			Assert.Equal(curve.keys, read.keys);
			Assert.Equal(curve.Evaluate(0.3f), read.Evaluate(0.3f));
			Assert.Empty(Common.CurveDeserealize("").keys);
			Assert.Equal("", Common.CurveSerilize(null));
		}
	}
}
