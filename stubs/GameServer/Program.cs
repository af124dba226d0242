// Part of the game-server stand-in (stubs/GameServer): the command line. GameServer [port] [state folder]
// runs the server on localhost until Ctrl+C (defaults: port 18080, folder ./GameServerState).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = Server.DEFAULT_PORT;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer [port] [state folder]");
				return 2;
			}
			string folder = args.Length > 1 ? args[1] : Server.DEFAULT_STATE_FOLDER;

			Server server = new Server(port, folder);
			server.Start();
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
