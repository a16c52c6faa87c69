// Stand-in for the Unity engine, written for the scripts in src/: legacy networking as a plain
// loopback in this one process. No game server is rebuilt: calls that include this process run
// here, calls for other peers are kept in Host.sentRPCs, and the host delivers a peer's calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute { }

	public struct NetworkPlayer
	{
		internal int index;
		public NetworkPlayer(string ip, int port) { index = 0; ipAddress = ip; this.port = port; }
		public string ipAddress { get; internal set; }
		public int port { get; internal set; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.index == b.index;
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.index != b.index;
		public override bool Equals(object o) => o is NetworkPlayer p && p == this;
		public override int GetHashCode() => index;
		public override string ToString() => index.ToString();
	}

	public struct NetworkViewID
	{
		internal int id;
		internal NetworkPlayer owner;
		public bool isMine => owner == Network.player;
		public static bool operator ==(NetworkViewID a, NetworkViewID b) => a.id == b.id;
		public static bool operator !=(NetworkViewID a, NetworkViewID b) => a.id != b.id;
		public override bool Equals(object o) => o is NetworkViewID v && v == this;
		public override int GetHashCode() => id;
		public override string ToString() => "ViewID " + id + " " + owner;
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public NetworkView networkView;
	}

	/// <summary>A call this process sent to other peers, kept for the host to read.</summary>
	public sealed class RPCCall
	{
		public NetworkViewID view;
		public string name;
		public RPCMode? mode;
		public NetworkPlayer? target;
		public NetworkPlayer sender;
		public object[] args;
	}

	public class NetworkView : Behaviour
	{
		[NonSerialized] NetworkViewID id;
		[NonSerialized] bool assigned;

		public NetworkViewID viewID
		{
			get { if (!assigned) viewID = Network.AllocateViewID(); return id; }
			set { id = value; assigned = true; }
		}

		public bool isMine => viewID.isMine;

		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (var g in Host.objects.ToArray())
				if (g.inScene && g.networkView is NetworkView v && v.viewID == viewID) return v;
			return null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer;
			if (!(mode == RPCMode.Server && Network.isServer))
				Network.Send(new RPCCall { view = viewID, name = name, mode = mode, sender = Network.player, args = args });
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
				Network.buffered.Add(new RPCCall { view = viewID, name = name, mode = mode, sender = Network.player, args = args });
			if (here) Network.Deliver(this, name, Network.player, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) Network.Deliver(this, name, Network.player, args);
			else Network.Send(new RPCCall { view = viewID, name = name, target = target, sender = Network.player, args = args });
		}
	}

	public static class Network
	{
		static int lastViewID;
		internal static readonly List<RPCCall> sent = new List<RPCCall>(), buffered = new List<RPCCall>();
		public static bool isServer { get; internal set; }
		public static bool isClient { get; internal set; }
		public static int maxConnections { get; set; }
		public static NetworkPlayer player { get; internal set; } = new NetworkPlayer("127.0.0.1", 0);

		internal static void Clear()
		{
			lastViewID = 0;
			sent.Clear();
			buffered.Clear();
			isServer = isClient = false;
			maxConnections = 0;
			player = new NetworkPlayer("127.0.0.1", 0);
		}

		/// <summary>
		/// Always reports NoError. The port is only stored in player, and the useNat argument is
		/// ignored; Unity opens a listening socket.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			isServer = true;
			isClient = false;
			maxConnections = connections;
			player = new NetworkPlayer("127.0.0.1", listenPort);
			return NetworkConnectionError.NoError;
		}

		internal static NetworkViewID AllocateViewID() => AllocateViewID(player);
		internal static NetworkViewID AllocateViewID(NetworkPlayer owner) => new NetworkViewID { id = ++lastViewID, owner = owner };

		/// <summary>
		/// The group argument is ignored, where Unity tags the instantiation with that network
		/// group.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) => Host.InstantiateFor(player, prefab, position, rotation);

		/// <summary>
		/// Destroys only the local copy, where Unity also destroys the object on the connected
		/// peers.
		/// </summary>
		public static void Destroy(GameObject gameObject) => Object.Destroy(gameObject);

		/// <summary>Drops the calls of that player kept in the buffer.</summary>
		public static void RemoveRPCs(NetworkPlayer player) => buffered.RemoveAll(c => c.sender == player);

		public static void DestroyPlayerObjects(NetworkPlayer player)
		{
			foreach (var g in Host.objects.ToArray())
				if (g.inScene && g.networkView is NetworkView v && v.viewID.owner == player)
					Object.Destroy(g.transform.root.gameObject);
		}

		internal static void Send(RPCCall call) => sent.Add(call);

		/// <summary>Runs the [RPC] method on the view's object, adding a NetworkMessageInfo when its last parameter takes one.</summary>
		internal static void Deliver(NetworkView view, string name, NetworkPlayer sender, object[] args)
		{
			foreach (var c in view.gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour b)) continue;
				foreach (var m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || m.GetCustomAttribute<RPCAttribute>() == null) continue;
					var ps = m.GetParameters();
					var call = new List<object>(args ?? new object[0]);
					if (ps.Length == call.Count + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo))
						call.Add(new NetworkMessageInfo { sender = sender, networkView = view });
					Host.Invoke(b, m, call.ToArray());
				}
			}
		}
	}
}
