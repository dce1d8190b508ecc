// Stand-in for the game's servers (version, data server, command.aspx): the program that runs them.
// `dotnet run --project stubs/GameServer -- 8090 [weekSeconds]` listens on 127.0.0.1:8090 (0 = a free port, printed) and prints
// one line per request handled; point the game at it with http_proxy=http://127.0.0.1:8090. World War's week lasts
// weekSeconds (default: to Monday 00:00), then closes.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main( string[] args )
		{
			int port = 8090;
			Server server = new Server();
			if( (0 < args.Length && !int.TryParse( args[0], out port )) || (1 < args.Length && !int.TryParse( args[1], out server.weekSeconds )) )
			{
				Console.Error.WriteLine( "usage: GameServer [port] [weekSeconds]   (0 = pick a free port; the week's length, default to Monday 00:00)" );
				return 2;
			}

			server.log = delegate( string line ) { Console.WriteLine( line ); };
			int bound = server.Start( port );
			Console.WriteLine( "GameServer listening on 127.0.0.1:" + bound );

			ManualResetEvent quit = new ManualResetEvent( false );
			Console.CancelKeyPress += delegate( object sender, ConsoleCancelEventArgs e ) { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += delegate { quit.Set(); };
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
