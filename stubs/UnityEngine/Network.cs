// Stand-in for Unity's legacy networking (Network, NetworkView, [RPC], MasterServer, NetworkPlayer, HostData).
// Everything runs inside this process: a server hosted here is listed in MasterServer, and an RPC is
// dispatched by name to the [RPC] methods of the view's GameObject for the receivers that live here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's legacy networking for a game that holds only this one process.
	/// InitializeServer, Connect and Disconnect set or clear static server and client flags, then
	/// announce the outcome through Broadcast, which calls the named message on every MonoBehaviour
	/// of every active GameObject. A NetworkView keeps a static map from view id to view, so Find
	/// can locate it, and its RPC calls go to Dispatch. Dispatch invokes the [RPC]-marked methods
	/// of that name on the view's own GameObject, filling parameters past the given arguments with
	/// a NetworkMessageInfo from the local player or null. MasterServer keeps a list of the hosts
	/// registered here, and RequestHostList copies the matching ones for PollHostList to return.
	/// </summary>
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }

	public enum NetworkConnectionError
	{
		NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
		ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
		IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}

	public struct NetworkPlayer
	{
		internal int index;
		public NetworkPlayer(int index) { this.index = index; }
		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return Network.listenPort; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		/// <summary>
		/// Always true in this stub, unlike Unity, where only views allocated by the local peer are
		/// its own.
		/// </summary>
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp;
		public NetworkPlayer sender;
		public NetworkView networkView;
	}

	public class BitStream
	{
		public bool isReading, isWriting = true;
		/// <summary>
		/// Each Serialize overload leaves the value as it is and reads or writes nothing, unlike
		/// Unity, where it copies the value to or from the stream.
		/// </summary>
		public void Serialize(ref int value) { }
		public void Serialize(ref float value) { }
		public void Serialize(ref bool value) { }
		public void Serialize(ref Vector3 value) { }
		public void Serialize(ref Quaternion value) { }
	}

	public class NetworkView : Behaviour
	{
		static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
		NetworkViewID m_ViewID;

		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		public int group;

		public NetworkViewID viewID
		{
			get { return m_ViewID; }
			set
			{
				if (views.ContainsKey(m_ViewID.id) && views[m_ViewID.id] == this) views.Remove(m_ViewID.id);
				m_ViewID = value;
				if (value.id != 0) views[value.id] = this;
			}
		}

		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }

		public static NetworkView Find(NetworkViewID viewID)
		{
			NetworkView v;
			return views.TryGetValue(viewID.id, out v) && v != null ? v : null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			// Only this process is in the game: "Others" reach no one; "Server" reaches us when we host it.
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			if (here) Network.Dispatch(gameObject, name, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) Network.Dispatch(gameObject, name, args);
		}
	}

	public static class Network
	{
		static bool server, client;
		static int nextViewID = 1;
		internal static int listenPort;

		public static bool useNat;
		public static bool useProxy;
		public static bool isMessageQueueRunning = true;
		public static int maxConnections;
		public static string incomingPassword = "";

		public static bool isServer { get { return server; } }
		public static bool isClient { get { return client; } }
		public static NetworkPeerType peerType { get { return server ? NetworkPeerType.Server : client ? NetworkPeerType.Client : NetworkPeerType.Disconnected; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(0); } }
		/// <summary>
		/// Always empty in this stub, unlike Unity, which lists the players connected to this peer.
		/// </summary>
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		/// <summary>
		/// The local real time since start in this stub, unlike Unity, which gives a network time
		/// kept in step across the connected peers.
		/// </summary>
		public static double time { get { return Time.realtimeSinceStartup; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			server = true;
			Network.listenPort = listenPort;
			maxConnections = connections;
			Runtime.Log("[network] server started on port " + listenPort);
			Broadcast("OnServerInitialized", player);
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }

		public static bool HavePublicAddress() { return false; }

		// No other device runs here: a connection to another host fails as an unreachable one does.
		public static NetworkConnectionError Connect(string ip, int remotePort)
		{
			Runtime.Log("[network] connect to " + ip + ":" + remotePort + " failed: no such host here");
			Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.NoError;
		}
		public static NetworkConnectionError Connect(string[] ips, int remotePort) { return Connect(ips.Length > 0 ? ips[0] : "", remotePort); }
		public static NetworkConnectionError Connect(HostData host) { return Connect(host.ip, host.port); }

		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			bool was = server || client;
			server = client = false;
			MasterServer.Unregister();
			if (was) Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		/// <summary>
		/// These calls do nothing in this stub, unlike Unity, which closes the connection, turns
		/// group traffic on or off, removes buffered RPCs or destroys a player's objects.
		/// </summary>
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetReceivingEnabled(NetworkPlayer p, int group, bool enabled) { }
		public static void RemoveRPCs(NetworkPlayer p) { }
		public static void RemoveRPCs(NetworkViewID v) { }
		public static void DestroyPlayerObjects(NetworkPlayer p) { }
		public static void Destroy(GameObject go) { Object.Destroy(go); }

		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = nextViewID++ }; }

		internal static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in Runtime.AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour) Runtime.Call(c, message, arg);
		}

		internal static void Dispatch(GameObject target, string name, object[] args)
		{
			foreach (Component c in target.components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetCustomAttribute<RPC>() != null)
						{
							ParameterInfo[] ps = m.GetParameters();
							object[] a = new object[ps.Length];
							for (int i = 0; i < ps.Length; i++)
								a[i] = i < args.Length ? args[i] : ps[i].ParameterType == typeof(NetworkMessageInfo) ? new NetworkMessageInfo { sender = player } : null;
							try { m.Invoke(c, a); }
							catch (TargetInvocationException e) { Runtime.LogException(e.InnerException); }
						}
			}
		}
	}

	public sealed class HostData
	{
		public string gameType = "", gameName = "", comment = "";
		public int connectedPlayers, playerLimit, port;
		public string[] ip = new string[0];
		public bool passwordProtected, useNat;
		public string guid = "";
	}

	public static class MasterServer
	{
		static readonly List<HostData> registered = new List<HostData>();
		static HostData[] received = new HostData[0];

		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		public static bool dedicatedServer;

		public static void RegisterHost(string gameTypeName, string gameName) { RegisterHost(gameTypeName, gameName, ""); }
		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			Unregister();
			registered.Add(new HostData
			{
				gameType = gameTypeName, gameName = gameName, comment = comment, connectedPlayers = 1,
				playerLimit = Network.maxConnections + 1, port = Network.listenPort, ip = new[] { "127.0.0.1" }
			});
			Runtime.Log("[masterserver] registered " + gameTypeName + " \"" + gameName + "\"");
			Network.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
		}

		public static void UnregisterHost() { Unregister(); }
		internal static void Unregister() { registered.Clear(); }

		public static void RequestHostList(string gameTypeName)
		{
			received = registered.FindAll(h => h.gameType == gameTypeName).ToArray();
			Network.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		public static HostData[] PollHostList() { return received; }
		public static void ClearHostList() { received = new HostData[0]; }
	}
}
