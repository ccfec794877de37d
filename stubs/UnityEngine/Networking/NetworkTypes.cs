// Stand-in for Unity's UNET low-level transport (UnityEngine.Networking): a small working replacement over sockets. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public enum QosType { Unreliable, UnreliableFragmented, UnreliableSequenced, Reliable, ReliableFragmented, ReliableSequenced, StateUpdate, ReliableStateUpdate, AllCostDelivery, UnreliableFragmentedSequenced, ReliableFragmentedSequenced }

	public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError }

	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing, BroadcastEvent }

	public class ConnectionConfig
	{
		readonly List<QosType> channels = new List<QosType>();

		public int ChannelCount { get { return channels.Count; } }

		public byte AddChannel(QosType value)
		{
			if (channels.Count >= 255)
				throw new System.ArgumentOutOfRangeException("value", "too many channels");
			channels.Add(value);
			return (byte)(channels.Count - 1);
		}

		public QosType GetChannel(byte idx) { return channels[idx]; }
	}

	public class HostTopology
	{
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			DefaultConfig = defaultConfig;
			MaxDefaultConnections = maxDefaultConnections;
		}

		public ConnectionConfig DefaultConfig { get; private set; }
		public int MaxDefaultConnections { get; private set; }
	}

	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader) { }
		public virtual void Serialize(NetworkWriter writer) { }
	}

	public class NetworkConnection
	{
		public int hostId = -1;
		public int connectionId = -1;
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
		public int channelId;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			return reader.ReadMessage<TMsg>();
		}
	}
}
