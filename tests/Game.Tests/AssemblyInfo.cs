using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The game keeps its state in statics (the environment stack, the progress), as the engine runs one game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	static class TestSetup
	{
		/// <summary>
		/// Saves go to a fresh folder of this run, the online server is the one on this machine, and the
		/// data is the checkout's Assets/Resources wherever the build output lies.
		/// </summary>
		[ModuleInitializer]
		internal static void Init()
		{
			System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.GetFullPath(Path.Combine(SourceFolder(), "../../Assets/Resources")));
			string data = Path.Combine(Path.GetTempPath(), "GameTests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
			System.Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "127.0.0.1:4091");
		}

		static string SourceFolder([CallerFilePath] string path = "")
		{
			return Path.GetDirectoryName(path);
		}
	}
}
