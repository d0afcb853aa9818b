// Stands in for the game's server process: runs OnlineServer on 127.0.0.1 at the port GAME_SERVER_ADDRESS names until stopped.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		/// <summary>
		/// Listens on 127.0.0.1 only, TCP (server API) and UDP (race server) on the port of the setting
		/// GAME_SERVER_ADDRESS ("host:port", 4091 when unset; the host part is not used), or the port
		/// given as the first argument. Runs until Ctrl+C (SIGINT) or SIGTERM.
		/// </summary>
		static int Main(string[] args)
		{
			int port = OnlineServer.PortFromSetting();
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer [port]");
				return 2;
			}
			if (port == 0) port = 4091;

			OnlineServer server = new OnlineServer(port, port);
			server.Log = message => Console.WriteLine(DateTime.UtcNow.ToString("HH:mm:ss.fff") + " " + message);
			server.Start();
			Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + server.TcpPort + " (TCP server API, UDP race server " + server.UdpPort + ")");

			ManualResetEvent stop = new ManualResetEvent(false);
			Action<PosixSignalContext> onSignal = context => { context.Cancel = true; stop.Set(); };
			using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
				stop.WaitOne();
			server.Stop();
			Console.WriteLine("Game server stand-in stopped");
			return 0;
		}
	}
}
