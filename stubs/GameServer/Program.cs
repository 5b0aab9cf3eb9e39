// Stand-in for the game's server and data bucket: the console start,
//   dotnet run --project stubs/GameServer -- [--port 8085]
using System;
using System.IO;
using System.Threading;

namespace EvtaTix.GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8085;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port" when i + 1 < args.Length:
						port = int.Parse(args[++i]);
						break;
					default:
						Console.Error.WriteLine("usage: GameServer [--port N (0 = any free)]");
						return 2;
				}
			}
			string resources = FindDefaultResources();
			if (resources == null)
			{
				Console.Error.WriteLine("resources folder not found: EvtaTix/Resources");
				return 1;
			}

			var server = new Server(resources);
			server.Log = line => Console.WriteLine(line);
			server.Start(port);
			Console.WriteLine("Game server stand-in on " + server.BaseUrl + " (game: " + server.BaseUrl + "game/, data: " + server.BaseUrl + "data/), resources " + server.Bucket.Root);
			Console.WriteLine("Set EVTATIX_SERVER_URL=" + server.BaseUrl + " for the game. Ctrl+C stops.");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}

		/// <summary>EvtaTix/Resources in the first folder upward (from here, then from the program) that has it.</summary>
		private static string FindDefaultResources()
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					var candidate = Path.Combine(dir.FullName, "EvtaTix", "Resources");
					if (Directory.Exists(candidate))
						return candidate;
				}
			}
			return null;
		}
	}
}
