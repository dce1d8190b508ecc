// Stand-in for the game's servers (version, data server, command.aspx): one small HTTP/1.1 listener on 127.0.0.1
// that the game reaches through the standard http_proxy setting, so requests arrive in proxy form
// ("POST http://data.gameservice.example/ HTTP/1.1") and are told apart by host and path:
//   ver.gameservice.example           -> the version answer (AlphaGame.RequestVersion)
//   the data server that answer names -> AlphaGame's mtype messages (DataServer.cs)
//   any host, path ending command.aspx -> WebComm's play data
// Every other host is answered 502: nothing is forwarded anywhere. State lives in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Crypto;

namespace GameServer
{
	public partial class Server
	{
		public const string cryptoKey = "YOUR_DATA_SERVER_KEY_32BYTES____";            // AlphaGame.cryptoKey
		public const string cryptoKeyForVersion = "YOUR_VERSION_SERVER_KEY_32BYTES_";  // AlphaGame.cryptoKeyForVersion
		public const string commandCryptoKey = "YOUR_CRYPTO_KEY_32BYTES_________";     // WebComm.cryptoKey
		public const string versionUrl = "http://ver.gameservice.example/";            // AlphaGame.versionUrl
		public const int emptyTeam = 100;                                              // AlphaGame.emptyTeam

		#region 버전 서버
		/* the version answer: one row "version \t dataServer \t host:port \n host:port ..." */
		public string currentVersion = "1.0.0.2";
		public string dataServerUrl = "http://data.gameservice.example/";
		public string[] gameServers = new string[] { "127.0.0.1:25002" };
		#endregion

		#region command.aspx
		/* WebComm ciphers its messages with AlphaCrypto.Crypto (the project's Rijndael-hex coding) and WebComm's key */
		public Func<string, string> commandDecode = delegate( string text ) { return CryptoRijndaelHex.Decode( commandCryptoKey, text ); };
		public Func<string, string> commandEncode = delegate( string text ) { return CryptoRijndaelHex.Encode( commandCryptoKey, text ); };

		public Dictionary<string, Dictionary<string, string>> playData = new Dictionary<string, Dictionary<string, string>>();   // useridx -> name -> value
		public Dictionary<string, string> passkeys = new Dictionary<string, string>();   // useridx -> the passkey its first message carried
		#endregion

		/* one line per request handled: "data lOGIn Success" */
		public Action<string> log;

		/* lock this while reading the state below from another thread */
		public readonly object sync = new object();

		TcpListener listener;
		readonly List<TcpClient> clients = new List<TcpClient>();

		public int Start( int port )
		{
			listener = new TcpListener( IPAddress.Loopback, port );
			listener.Start();
			weekEnd = WeekEnd();
			TcpListener l = listener;
			Thread thread = new Thread( delegate() { AcceptLoop( l ); } );
			thread.IsBackground = true;
			thread.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			if( listener == null ) return;
			listener.Stop();
			listener = null;
			lock( clients )
			{
				foreach( TcpClient c in clients ) c.Close();
				clients.Clear();
			}
		}

		void AcceptLoop( TcpListener l )
		{
			while( true )
			{
				TcpClient client;
				try {
					client = l.AcceptTcpClient();
				} catch( Exception ) {
					return;      // stopped
				}
				lock( clients ) clients.Add( client );
				ThreadPool.QueueUserWorkItem( delegate { Serve( client ); } );
			}
		}

		void Log( string line )
		{
			Action<string> l = log;
			if( l != null ) l( line );
		}

		#region HTTP
		/* keep-alive: one request after another on the same connection until it closes */
		void Serve( TcpClient client )
		{
			try {
				NetworkStream stream = client.GetStream();
				BufferedStream input = new BufferedStream( stream );
				while( true )
				{
					string requestLine = ReadLine( input );
					if( requestLine == null ) break;
					if( requestLine.Length == 0 ) continue;

					Dictionary<string, string> headers = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
					string line;
					while( (line = ReadLine( input )) != null && line.Length > 0 )
					{
						int colon = line.IndexOf( ':' );
						if( 0 < colon ) headers[line.Substring( 0, colon ).Trim()] = line.Substring( colon + 1 ).Trim();
					}
					if( line == null ) break;

					string[] parts = requestLine.Split( ' ' );
					if( parts.Length < 3 )
					{
						Respond( stream, 400, "bad request line", true );
						break;
					}
					if( Header( headers, "Expect" ).Equals( "100-continue", StringComparison.OrdinalIgnoreCase ) )
					{
						byte[] go = Encoding.ASCII.GetBytes( "HTTP/1.1 100 Continue\r\n\r\n" );
						stream.Write( go, 0, go.Length );
					}
					int length = 0;
					// Only Content-Length sizes the body, so a chunked body, which HTTP/1.1 lets a
					// client send instead, is not read here.
					int.TryParse( Header( headers, "Content-Length" ), out length );
					byte[] body = ReadBytes( input, length );
					if( body == null ) break;

					bool close = parts[2] == "HTTP/1.0" || Header( headers, "Connection" ).Equals( "close", StringComparison.OrdinalIgnoreCase );
					int status;
					string answer = Dispatch( parts[0], parts[1], headers, body, out status );
					Respond( stream, status, answer, close );
					if( close ) break;
				}
			} catch( Exception ) {
				;      // the peer went away
			} finally {
				client.Close();
				lock( clients ) clients.Remove( client );
			}
		}

		static string Header( Dictionary<string, string> headers, string name )
		{
			string value;
			return headers.TryGetValue( name, out value ) ? value : string.Empty;
		}

		static string ReadLine( Stream input )
		{
			List<byte> bytes = new List<byte>();
			while( true )
			{
				int b = input.ReadByte();
				if( b < 0 ) return 0 < bytes.Count ? Encoding.UTF8.GetString( bytes.ToArray() ) : null;
				if( b == '\n' ) break;
				bytes.Add( (byte)b );
			}
			if( 0 < bytes.Count && bytes[bytes.Count - 1] == '\r' ) bytes.RemoveAt( bytes.Count - 1 );
			return Encoding.UTF8.GetString( bytes.ToArray() );
		}

		static byte[] ReadBytes( Stream input, int length )
		{
			byte[] body = new byte[length];
			int n = 0;
			while( n < length )
			{
				int got = input.Read( body, n, length - n );
				if( got <= 0 ) return null;
				n += got;
			}
			return body;
		}

		static void Respond( Stream stream, int status, string text, bool close )
		{
			string reason = status == 200 ? "OK" : status == 400 ? "Bad Request" : "Bad Gateway";
			byte[] body = Encoding.UTF8.GetBytes( text );
			string head = "HTTP/1.1 " + status + " " + reason + "\r\n"
				+ "Content-Type: text/plain; charset=utf-8\r\n"
				+ "Content-Length: " + body.Length + "\r\n"
				+ "Connection: " + (close ? "close" : "keep-alive") + "\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes( head );
			stream.Write( headBytes, 0, headBytes.Length );
			stream.Write( body, 0, body.Length );
			stream.Flush();
		}

		string Dispatch( string method, string target, Dictionary<string, string> headers, byte[] body, out int status )
		{
			string host;
			string path;
			Uri uri;
			if( target.StartsWith( "http://", StringComparison.OrdinalIgnoreCase ) && Uri.TryCreate( target, UriKind.Absolute, out uri ) )
			{
				host = uri.Host;
				path = uri.AbsolutePath;
			}
			else
			{
				host = Header( headers, "Host" );
				if( 0 <= host.IndexOf( ':' ) ) host = host.Substring( 0, host.IndexOf( ':' ) );
				path = target;
				if( 0 <= path.IndexOf( '?' ) ) path = path.Substring( 0, path.IndexOf( '?' ) );
			}

			status = 200;
			if( path.EndsWith( "command.aspx", StringComparison.OrdinalIgnoreCase ) )
			{
				return Command( Form( headers, body ) );
			}
			if( SameHost( host, versionUrl ) )
			{
				return Version();
			}
			if( SameHost( host, dataServerUrl ) )
			{
				return Data( Form( headers, body ) );
			}
			status = 502;
			Log( method + " " + host + path + " -> 502 (no such server here)" );
			return "no such server here: " + host;
		}

		static bool SameHost( string host, string url )
		{
			Uri uri;
			return Uri.TryCreate( url, UriKind.Absolute, out uri ) && uri.Host.Equals( host, StringComparison.OrdinalIgnoreCase );
		}

		/* the posted fields: application/x-www-form-urlencoded (WWWForm), or multipart/form-data */
		static Dictionary<string, string> Form( Dictionary<string, string> headers, byte[] body )
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string text = Encoding.UTF8.GetString( body );
			string type = Header( headers, "Content-Type" );
			int b = type.IndexOf( "boundary=", StringComparison.OrdinalIgnoreCase );
			if( type.StartsWith( "multipart/form-data", StringComparison.OrdinalIgnoreCase ) && 0 <= b )
			{
				string boundary = "--" + type.Substring( b + 9 ).Trim( '"', ' ' );
				foreach( string part in text.Split( new string[] { boundary }, StringSplitOptions.None ) )
				{
					int split = part.IndexOf( "\r\n\r\n" );
					int name = part.IndexOf( "name=\"" );
					if( split < 0 || name < 0 || split < name ) continue;
					string key = part.Substring( name + 6, part.IndexOf( '"', name + 6 ) - name - 6 );
					string value = part.Substring( split + 4 );
					if( value.EndsWith( "\r\n" ) ) value = value.Substring( 0, value.Length - 2 );
					form[key] = value;
				}
				return form;
			}
			foreach( string pair in text.Split( '&' ) )
			{
				if( pair.Length == 0 ) continue;
				int eq = pair.IndexOf( '=' );
				string key = WebUtility.UrlDecode( eq < 0 ? pair : pair.Substring( 0, eq ) );
				form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode( pair.Substring( eq + 1 ) );
			}
			return form;
		}
		#endregion

		#region 버전 서버
		string Version()
		{
			string row = currentVersion + "\t" + dataServerUrl + "\t" + string.Join( "\n", gameServers );
			Log( "version " + currentVersion + " " + dataServerUrl + " " + string.Join( " ", gameServers ) );
			return CryptoRijndaelHex.Encode( cryptoKeyForVersion, row );
		}
		#endregion

		#region 데이터 서버
		/* "data" = CryptoRijndaelHex( cryptoKey, mtype \r field \r field ... ); the answer is ciphered the same way */
		string Data( Dictionary<string, string> form )
		{
			string data;
			form.TryGetValue( "data", out data );
			string text = CryptoRijndaelHex.Decode( cryptoKey, data );
			string[] cols = text.Split( splitField );
			string answer;
			lock( sync )
			{
				answer = Handle( cols );
			}
			Log( "data " + (cols[0].Length == 0 ? "(unreadable)" : cols[0]) + " " + answer.Split( splitField )[0] );
			return CryptoRijndaelHex.Encode( cryptoKey, answer );
		}
		#endregion

		#region command.aspx
		const int cmdSetPlayData = 200;    // WebComm.cmdSetPlayData
		const int cmdGetPlayData = 201;    // WebComm.cmdGetPlayData
		const int resultSuccess = 0;
		const int resultError = 1;

		/* WebComm: lines "serial \t cmd", "useridx \t N", "passkey \t N", then "name \t value" for each changed item;
		   answer "serial \t result" and, for cmdGetPlayData, the saved "name \t value" lines */
		string Command( Dictionary<string, string> form )
		{
			string data;
			form.TryGetValue( "data", out data );
			string[] lines = commandDecode( data ?? string.Empty ).Split( '\n' );
			string[] first = lines[0].Split( '\t' );
			int cmd = 0;
			if( 1 < first.Length ) int.TryParse( first[1], out cmd );

			string useridx = string.Empty;
			string passkey = string.Empty;
			List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
			for( int i = 1; i < lines.Length; ++i )
			{
				int tab = lines[i].IndexOf( '\t' );
				if( tab < 0 ) continue;
				string name = lines[i].Substring( 0, tab );
				string value = lines[i].Substring( tab + 1 );
				if( name == "useridx" ) useridx = value;
				else if( name == "passkey" ) passkey = value;
				else items.Add( new KeyValuePair<string, string>( name, value ) );
			}

			int result = resultError;
			string answer = string.Empty;
			lock( sync )
			{
				string known;
				bool keyOk = useridx.Length > 0 && (!passkeys.TryGetValue( useridx, out known ) || known == passkey);
				if( keyOk && (cmd == cmdSetPlayData || cmd == cmdGetPlayData) )
				{
					passkeys[useridx] = passkey;
					Dictionary<string, string> saved;
					if( !playData.TryGetValue( useridx, out saved ) )
					{
						saved = new Dictionary<string, string>();
						playData[useridx] = saved;
					}
					if( cmd == cmdSetPlayData )
					{
						foreach( KeyValuePair<string, string> item in items ) saved[item.Key] = item.Value;
					}
					else
					{
						foreach( KeyValuePair<string, string> item in saved ) answer += item.Key + "\t" + item.Value + "\n";
					}
					result = resultSuccess;
				}
			}
			Log( "command.aspx " + cmd + " " + result );
			return commandEncode( first[0] + "\t" + result + "\n" + answer );
		}
		#endregion
	}
}
