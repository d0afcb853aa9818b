// Stand-in for the engine's player executable: reads the host's commands on standard input.
using System;

namespace Player
{
	static class Program
	{
		static int Main(string[] args)
		{
			var host = new Host();
			host.Start();
			// The scene starts on the first frame, as the engine calls Start before the first Update.
			host.Frame();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!host.Command(line, Console.Out))
					break;
			}
			return 0;
		}
	}
}
