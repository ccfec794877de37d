// Stand-in for Unity's UNET low-level transport (UnityEngine.Networking): a small working replacement over sockets. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	// Each host is a TCP listener on its port; a connection is one TCP stream carrying frames
	// [int size][byte channel][payload]. Channel 255 is the "accepted" frame that raises ConnectEvent
	// on the connecting side. Socket threads queue events; Receive/ReceiveFromHost poll the queue.
	public static class NetworkTransport
	{
		class Host
		{
			public int id;
			public HostTopology topology;
			public TcpListener listener;
			public int nextConnection = 1;
			public readonly Dictionary<int, Conn> conns = new Dictionary<int, Conn>();
		}

		class Conn
		{
			public Host host;
			public int id;
			public Socket socket;
			public bool established, closed;
		}

		struct Event
		{
			public NetworkEventType type;
			public int host, conn, channel;
			public byte[] data;
			public NetworkError error;
		}

		const byte AcceptedFrame = 255;
		const int PacketMax = 1400;
		static readonly object sync = new object();
		static readonly Dictionary<int, Host> hosts = new Dictionary<int, Host>();
		static readonly List<Event> events = new List<Event>();
		static int nextHost;

		// Stand-in hook: where discovery broadcasts go (HAPPYRACING_BROADCAST, default 127.0.0.1).
		public static IPAddress BroadcastAddress
		{
			get { return IPAddress.Parse(Environment.GetEnvironmentVariable("HAPPYRACING_BROADCAST") ?? "127.0.0.1"); }
		}

		public static void Init() { }

		public static void Shutdown()
		{
			lock (sync)
			{
				foreach (int id in new List<int>(hosts.Keys))
					RemoveHost(id);
				events.Clear();
			}
		}

		public static int GetNetworkTimestamp() { return Environment.TickCount; }

		public static int AddHost(HostTopology topology, int port = 0, string ip = null)
		{
			TcpListener listener = new TcpListener(ip == null ? IPAddress.Any : IPAddress.Parse(ip), port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return -1;
			}
			Host host = new Host { topology = topology, listener = listener };
			lock (sync)
			{
				host.id = nextHost++;
				hosts[host.id] = host;
			}
			Run(() => AcceptLoop(host));
			return host.id;
		}

		public static bool RemoveHost(int hostId)
		{
			lock (sync)
			{
				Host host;
				if (!hosts.TryGetValue(hostId, out host))
					return false;
				hosts.Remove(hostId);
				host.listener.Stop();
				foreach (Conn c in new List<Conn>(host.conns.Values))
					Close(c);
				events.RemoveAll(e => e.host == hostId);
				return true;
			}
		}

		public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
		{
			IPAddress ip;
			if (!IPAddress.TryParse(address, out ip))
			{
				try { ip = Array.Find(Dns.GetHostAddresses(address), a => a.AddressFamily == AddressFamily.InterNetwork); }
				catch (Exception) { }
				if (ip == null)
				{
					error = (byte)NetworkError.DNSFailure;
					return 0;
				}
			}
			Conn c;
			lock (sync)
			{
				Host host;
				if (!hosts.TryGetValue(hostId, out host))
				{
					error = (byte)NetworkError.WrongHost;
					return 0;
				}
				if (host.conns.Count >= host.topology.MaxDefaultConnections)
				{
					error = (byte)NetworkError.NoResources;
					return 0;
				}
				c = Add(host, new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
			}
			Run(() =>
			{
				try
				{
					c.socket.Connect(ip, port);
				}
				catch (Exception)
				{
					Lost(c, NetworkError.Timeout);
					return;
				}
				ReadLoop(c, false);
			});
			error = 0;
			return c.id;
		}

		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			lock (sync)
			{
				Conn c = Find(hostId, connectionId, out error);
				if (c == null)
					return false;
				Close(c);
				events.RemoveAll(e => e.host == hostId && e.conn == connectionId);
				return true;
			}
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			Conn c;
			lock (sync)
				c = Find(hostId, connectionId, out error);
			if (c == null)
				return false;
			ConnectionConfig config = c.host.topology.DefaultConfig;
			if (channelId < 0 || channelId >= config.ChannelCount)
				error = (byte)NetworkError.WrongChannel;
			else if (size > (config.GetChannel((byte)channelId).ToString().Contains("Fragmented") ? ushort.MaxValue : PacketMax))
				error = (byte)NetworkError.MessageToLong;
			else if (!c.established)
				error = (byte)NetworkError.WrongConnection;
			else if (!WriteFrame(c, (byte)channelId, buffer, size))
				error = (byte)NetworkError.Timeout;
			return error == 0;
		}

		public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			return Take(-1, out hostId, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
		}

		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			int host;
			return Take(hostId, out host, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
		}

		static NetworkEventType Take(int only, out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			Event e = new Event { type = NetworkEventType.Nothing, host = only };
			lock (sync)
			{
				int i = events.FindIndex(x => only < 0 || x.host == only);
				if (i >= 0)
				{
					e = events[i];
					events.RemoveAt(i);
				}
			}
			hostId = e.host;
			connectionId = e.conn;
			channelId = e.channel;
			receivedSize = e.data == null ? 0 : e.data.Length;
			error = (byte)e.error;
			if (receivedSize > bufferSize)
				error = (byte)NetworkError.MessageToLong;
			else if (receivedSize > 0)
				Buffer.BlockCopy(e.data, 0, buffer, 0, receivedSize);
			return e.type;
		}

		static void Run(ThreadStart body)
		{
			new Thread(body) { IsBackground = true, Name = "NetworkTransport" }.Start();
		}

		static Conn Add(Host host, Socket socket)
		{
			socket.NoDelay = true;
			Conn c = new Conn { host = host, id = host.nextConnection++, socket = socket };
			host.conns[c.id] = c;
			return c;
		}

		static Conn Find(int hostId, int connectionId, out byte error)
		{
			Host host;
			Conn c = null;
			if (!hosts.TryGetValue(hostId, out host))
				error = (byte)NetworkError.WrongHost;
			else if (!host.conns.TryGetValue(connectionId, out c))
				error = (byte)NetworkError.WrongConnection;
			else
				error = 0;
			return c;
		}

		static void Queue(Conn c, NetworkEventType type, int channel, byte[] data, NetworkError error)
		{
			events.Add(new Event { type = type, host = c.host.id, conn = c.id, channel = channel, data = data, error = error });
		}

		// Local close: the peer reads end of stream and gets DisconnectEvent; no event here.
		static void Close(Conn c)
		{
			c.closed = true;
			c.host.conns.Remove(c.id);
			try { c.socket.Shutdown(SocketShutdown.Send); }
			catch (Exception) { c.socket.Close(); }
		}

		static void Lost(Conn c, NetworkError error)
		{
			lock (sync)
			{
				if (c.closed)
					return;
				Close(c);
				Queue(c, NetworkEventType.DisconnectEvent, 0, null, error);
			}
		}

		static void AcceptLoop(Host host)
		{
			try
			{
				while (true)
				{
					Socket socket = host.listener.AcceptSocket();
					Conn c = null;
					lock (sync)
					{
						if (host.conns.Count < host.topology.MaxDefaultConnections && hosts.ContainsKey(host.id))
							c = Add(host, socket);
					}
					if (c == null)
						socket.Close();
					else
						Run(() => ReadLoop(c, true));
				}
			}
			catch (Exception) { }
		}

		static void ReadLoop(Conn c, bool accepted)
		{
			NetworkError error = NetworkError.Timeout;
			try
			{
				if (accepted && WriteFrame(c, AcceptedFrame, new byte[0], 0))
					Established(c);
				byte[] head = new byte[5];
				while (ReadFull(c.socket, head))
				{
					byte[] data = new byte[BitConverter.ToInt32(head, 0)];
					if (!ReadFull(c.socket, data))
						break;
					if (head[4] == AcceptedFrame)
						Established(c);
					else
						lock (sync)
							if (!c.closed)
								Queue(c, NetworkEventType.DataEvent, head[4], data, NetworkError.Ok);
				}
				if (c.established)
					error = NetworkError.Ok;
			}
			catch (Exception) { }
			Lost(c, error);
			c.socket.Close();
		}

		static void Established(Conn c)
		{
			lock (sync)
			{
				if (c.closed || c.established)
					return;
				c.established = true;
				Queue(c, NetworkEventType.ConnectEvent, 0, null, NetworkError.Ok);
			}
		}

		static bool ReadFull(Socket socket, byte[] data)
		{
			for (int got = 0, n; got < data.Length; got += n)
				if ((n = socket.Receive(data, got, data.Length - got, SocketFlags.None)) <= 0)
					return false;
			return true;
		}

		static bool WriteFrame(Conn c, byte channel, byte[] buffer, int size)
		{
			byte[] frame = new byte[size + 5];
			BitConverter.GetBytes(size).CopyTo(frame, 0);
			frame[4] = channel;
			Buffer.BlockCopy(buffer, 0, frame, 5, size);
			try
			{
				lock (c)
					c.socket.Send(frame);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
