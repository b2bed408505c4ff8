// A stand-in for the Unity engine: its network layer, doing the real work over TCP on this machine.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RPCMode { Others, All }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed }
	public struct NetworkPlayer { }
	public struct NetworkMessageInfo { }

	public struct NetworkViewID
	{
		internal int id;
		public override string ToString() => id.ToString();
	}

	public class BitStream
	{
		internal BinaryWriter writer;
		internal BinaryReader reader;
		public bool isWriting => writer != null;

		float Serialize(float value)
		{
			if (isWriting)
				writer.Write(value);
			return isWriting ? value : reader.ReadSingle();
		}

		public void Serialize(ref Vector3 value) => value = new Vector3(Serialize(value.x), Serialize(value.y), Serialize(value.z));
		public void Serialize(ref Quaternion value) =>
			value = new Quaternion(Serialize(value.x), Serialize(value.y), Serialize(value.z), Serialize(value.w));
	}

	public class NetworkView : Behaviour
	{
		// Scene views are numbered in creation order from the same start at each scene load, so both peers' views match.
		public NetworkViewID viewID = new NetworkViewID { id = ++Network.sceneViews };
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;

		// Scene views and the server's ids belong to the server, the client's ids to the client.
		public bool isMine => Network.isClient == viewID.id >= Network.clientViews;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.Send('r', viewID, w =>
			{
				w.Write(name);
				w.Write(args.Length);
				// Only int, NetworkViewID and string arguments are carried here, and any other
				// type fails the string cast; Unity's RPCs also take floats, vectors, quaternions
				// and players.
				foreach (object arg in args)
					if (arg is int i) { w.Write('i'); w.Write(i); }
					else if (arg is NetworkViewID v) { w.Write('v'); w.Write(v.id); }
					else { w.Write('s'); w.Write((string)arg); }
			});
			if (mode == RPCMode.All)
				Engine.SendTo(gameObject, name, args);
		}

		internal override string State() => "NetworkView " + viewID + (isMine ? " mine" : "");
	}

	public static class Network
	{
		internal const int serverViews = 1000000, clientViews = 2000000;
		internal static int sceneViews, allocated;
		static TcpListener listener;
		static TcpClient peer;
		static Task connecting;
		static BinaryWriter writer;
		static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();

		public static bool isServer => listener != null;
		public static bool isClient { get; private set; }
		internal static bool active => isServer || isClient || connecting != null;

		// Listens on 127.0.0.1 at the port.
		public static void InitializeServer(int connections, int listenPort, bool useNat)
		{
			try
			{
				// At most one peer is ever accepted here, since Step stops accepting once a peer
				// is set, whatever connections says; Unity's server admits up to that many
				// clients.
				listener = new TcpListener(IPAddress.Loopback, listenPort);
				listener.Start();
			}
			catch (SocketException e)
			{
				listener = null;
				Debug.LogError(e.Message);
			}
		}

		// Connects in the background: OnConnectedToServer or OnFailedToConnect follows.
		public static void Connect(string IP, int remotePort)
		{
			peer = new TcpClient();
			connecting = peer.ConnectAsync(IP, remotePort);
		}

		public static void Disconnect()
		{
			listener?.Stop();
			peer?.Close();
			listener = null;
			peer = null;
			writer = null;
			connecting = null;
			isClient = false;
			inbox.Clear();
		}

		public static NetworkViewID AllocateViewID() => new NetworkViewID { id = (isClient ? clientViews : serverViews) + ++allocated };

		// Destroys the object here and on the peer.
		public static void Destroy(GameObject gameObject)
		{
			Send('d', gameObject.networkView.viewID, w => { });
			Object.Destroy(gameObject);
		}

		internal static void Send(char kind, NetworkViewID view, Action<BinaryWriter> body)
		{
			if (writer == null)
				return;
			try
			{
				writer.Write(kind);
				writer.Write(view.id);
				body(writer);
				writer.Flush();
			}
			catch (IOException) { }
		}

		static void Open(TcpClient client)
		{
			peer = client;
			writer = new BinaryWriter(client.GetStream());
			var reader = new BinaryReader(client.GetStream());
			new Thread(() =>
			{
				try
				{
					while (true)
						inbox.Enqueue(Read(reader));
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		// Reads one message on the reader thread; the frame carries it out.
		static Action Read(BinaryReader r)
		{
			char kind = r.ReadChar();
			int id = r.ReadInt32();
			if (kind == 'r')
			{
				string name = r.ReadString();
				object[] args = new object[r.ReadInt32()];
				for (int i = 0; i < args.Length; i++)
				{
					char type = r.ReadChar();
					args[i] = type == 'i' ? r.ReadInt32() : type == 'v' ? new NetworkViewID { id = r.ReadInt32() } : r.ReadString();
				}
				return () => View(id, v => Engine.SendTo(v.gameObject, name, args));
			}
			if (kind == 's')
			{
				byte[] data = r.ReadBytes(r.ReadInt32());
				return () => View(id, v => Serialize(v, new BitStream { reader = new BinaryReader(new MemoryStream(data)) }));
			}
			return () => View(id, v => Object.Destroy(v.gameObject));
		}

		static void View(int id, Action<NetworkView> act)
		{
			NetworkView view = Engine.Live<NetworkView>().FirstOrDefault(v => v.viewID.id == id);
			if (view != null)
				act(view);
		}

		static void Serialize(NetworkView view, BitStream stream) =>
			Engine.SendTo(view.gameObject, "OnSerializeNetworkView", stream, new NetworkMessageInfo());

		// Each frame: a joining peer, the outcome of a connect, the peer's messages (held while a level waits to
		// load), then the state of the views this peer owns.
		internal static void Step()
		{
			if (listener != null && peer == null && listener.Pending())
			{
				Open(listener.AcceptTcpClient());
				Engine.SendAll("OnPlayerConnected", new NetworkPlayer());
			}
			if (connecting != null && connecting.IsCompleted)
			{
				if (connecting.IsFaulted)
				{
					peer = null;
					Debug.LogError("Failed to connect: " + connecting.Exception.InnerException.Message);
					Engine.SendAll("OnFailedToConnect");
				}
				else
				{
					isClient = true;
					Open(peer);
					Engine.SendAll("OnConnectedToServer");
				}
				connecting = null;
			}
			while (Engine.pendingLevel == null && inbox.TryDequeue(out Action message))
				message();
			if (writer == null)
				return;
			// State is sent every frame and in full here, while Unity sends at Network.sendRate,
			// and ReliableDeltaCompressed skips data that has not changed.
			foreach (NetworkView view in Engine.Live<NetworkView>().Where(v => v.stateSynchronization != NetworkStateSynchronization.Off && v.isMine).ToList())
			{
				var data = new MemoryStream();
				Serialize(view, new BitStream { writer = new BinaryWriter(data) });
				if (data.Length > 0)
					Send('s', view.viewID, w => { w.Write((int)data.Length); w.Write(data.ToArray()); });
			}
		}
	}
}
