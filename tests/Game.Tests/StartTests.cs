using LanteTra;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void PlayerStartsMainLoopAndPushesInitialization()
		{
			GameRun.ClearEngine();
			var host = new Player.Host();
			host.Start();
			// MainLoop.Start queues the push; it runs after the first frame's update.
			host.Frame();
			Assert.IsType<DB.Environments.Initialization>(Environment.current);
			host.Frames(3);
			Assert.IsType<DB.Environments.ProfileSelect>(Environment.current);
		}
	}
}
