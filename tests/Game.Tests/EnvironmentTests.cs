using System.Collections.Generic;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class EnvironmentTests
	{
		class Recorded : Environment
		{
			readonly string name;
			readonly List<string> log;
			public Recorded(string name, List<string> log) { this.name = name; this.log = log; }
			public override void Activation() { log.Add(name + ".activation"); base.Activation(); }
			public override void Deactivation() { log.Add(name + ".deactivation"); base.Deactivation(); }
			public override void Remove() { log.Add(name + ".remove"); base.Remove(); }
		}

		[Fact]
		public void PushPopAndReplaceKeepTheStackOrder()
		{
			GameRun.ClearScreens();
			var log = new List<string>();
			var a = new Recorded("a", log);
			var b = new Recorded("b", log);
			var c = new Recorded("c", log);

			Environment.PushEnvironment(a);
			Environment.UpdateCicle();
			Assert.Same(a, Environment.current);

			Environment.PushEnvironment(b);
			Environment.UpdateCicle();
			Assert.Same(b, Environment.current);
			Assert.False(a.removed);

			Environment.PopEnvironment();
			Environment.UpdateCicle();
			Assert.Same(a, Environment.current);
			Assert.True(b.removed);

			Environment.ReplaceEnvironment(c);
			Environment.UpdateCicle();
			Assert.Same(c, Environment.current);
			Assert.True(a.removed);

			Assert.Equal(new[] {
				"a.activation",
				"a.deactivation", "b.activation",
				"b.deactivation", "b.remove", "a.activation",
				"a.deactivation", "a.remove", "c.activation" }, log);
		}

		/// <summary>
		/// A scene that arrives after its environment was removed (a race left while its map loads) is
		/// released, so the next load of that name gets its own scene.
		/// </summary>
		[Fact]
		public void SceneArrivingAfterTheEnvironmentIsRemovedIsReleased()
		{
			GameRun.ClearScreens();
			LanteTra.BundleManager.Init();
			var log = new List<string>();
			var race = new Recorded("race", log);
			Environment.PushEnvironment(new Recorded("garage", log));
			Environment.PushEnvironment(race);
			Environment.UpdateCicle();

			// The map asked for in the same frame as the race leaves, as a race's loading chain can.
			Environment.ExecuteAfterUpdate(() => LanteTra.BundleManager.LoadBundle("maps/map_dragstrip", "currentMap", race.SetScene), "map load");
			Environment.PopEnvironment();
			Environment.UpdateCicle();
			Environment.UpdateCicle();
			Assert.True(race.removed);
			Assert.False(LanteTra.BundleManager.BundleExists("currentMap"));
		}
	}
}
