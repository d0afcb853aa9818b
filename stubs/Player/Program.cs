// Stand-in for the engine's player executable: reads the host's commands on standard input.
using System;

namespace Player
{
	static class Program
	{
		static int Main(string[] args)
		{
			// The client's server is this machine's unless the setting names another.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS")))
				Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "127.0.0.1:4091");
			var host = new Host();
			host.Start();
			// The scene starts on the first frame, as the engine calls Start before the first Update.
			host.Frame();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// The Player ends after the frame in which the game called Application.Quit.
				if (!host.Command(line, Console.Out) || UnityEngine.Application.QuitRequested)
					break;
			}
			return 0;
		}
	}
}
