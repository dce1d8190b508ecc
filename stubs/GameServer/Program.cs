// Stand-in for the game's servers (version, data server, command.aspx): the program that runs them.
// `dotnet run --project stubs/GameServer -- 8090` listens on 127.0.0.1:8090 (0 = a free port, printed) and prints
// one line per request handled; point the game at it with http_proxy=http://127.0.0.1:8090.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main( string[] args )
		{
			int port = 8090;
			if( 0 < args.Length && !int.TryParse( args[0], out port ) )
			{
				Console.Error.WriteLine( "usage: GameServer [port]   (0 = pick a free port)" );
				return 2;
			}

			Server server = new Server();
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
