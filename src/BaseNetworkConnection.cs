using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public abstract class BaseNetworkConnection : NetworkConnectionBase
{
	public static event Action<int> OnPlayerDisconnect;

	#region Variables
	[SerializeField]
	protected int socketPort = 7777;
	[SerializeField]
	private int maxConnections = 4;

	protected int hostId = -1;

	private bool isConnected;
	private ConnectionConfig config;
	private readonly byte[] receiveBuffer = new byte[ushort.MaxValue];
	private readonly Dictionary<short, Action<NetworkMessageBase>> handlers = new Dictionary<short, Action<NetworkMessageBase>>();
	#endregion

	#region Properties
	public virtual bool IsConnected
	{
		get { return isConnected; }
	}

	public int ConnectionID
	{
		get { return ConnectedID; }
	}

	protected int connectionId
	{
		get { return ConnectedID; }
	}
	#endregion

	#region Unity lifecycle
	protected virtual void Awake()
	{
		Initialize();
	}

	private void Update()
	{
		UpdateNetworkConnection(Time.unscaledDeltaTime);
	}

	private void OnDestroy()
	{
		Shutdown();
	}
	#endregion

	#region Connection
	public abstract void Send(QosType qosType, short msgType, NetworkMessageBase message);

	protected override void StartConnectionInternal()
	{
		StartInternal();
	}

	protected override void StopConnectionInternal()
	{
		StopInternal();
	}

	protected virtual void StartInternal()
	{
	}

	protected virtual void StopInternal()
	{
		base.StopConnectionInternal();
	}

	protected void OpenHost(int port)
	{
		if (config == null)
		{
			config = new ConnectionConfig();
			foreach (QosType qosType in Enum.GetValues(typeof(QosType)))
			{
				config.AddChannel(qosType);
			}
		}
		NetworkTransport.Init();
		hostId = NetworkTransport.AddHost(new HostTopology(config, maxConnections), port);
		if (hostId < 0)
		{
			CustomDebug.LogError("Network host is not opened on port " + port);
		}
	}

	protected override void Disconnect()
	{
		if (hostId >= 0)
		{
			NetworkTransport.RemoveHost(hostId);
			hostId = -1;
		}
		isConnected = false;
	}

	protected void RegisterHandler(short msgType, Action<NetworkMessageBase> handler)
	{
		handlers[msgType] = handler;
	}

	protected void SendTo(int connection, int id, QosType qosType, short msgType, NetworkMessageBase message)
	{
		byte[] data = message.Pack(msgType, id);
		byte error;
		if (!NetworkTransport.Send(hostId, connection, (int)qosType, data, data.Length, out error))
		{
			CustomDebug.LogWarning("Send " + msgType + " failed: " + GetUnityNetworkErrorDescription((UnityNetworkErrorTypes)error));
		}
	}

	protected virtual void OnConnect(int hostId, int connectionId, NetworkError error)
	{
		isConnected = true;
	}

	protected virtual void OnDisconnect(int hostId, int connectionId, NetworkError error)
	{
		isConnected = false;
		if (OnPlayerDisconnect != null)
		{
			OnPlayerDisconnect(connectionId);
		}
	}

	protected abstract void OnTransportConnect(int connection);

	protected abstract void OnTransportDisconnect(int connection, NetworkError error);

	protected virtual void OnData(int connection, NetworkMessageBase message, short msgType, int id)
	{
		Action<NetworkMessageBase> handler;
		if (handlers.TryGetValue(msgType, out handler))
		{
			handler(message);
		}
		else
		{
			CustomDebug.LogWarning("No handler for network message " + msgType);
		}
	}

	// Pumps this connection's own host: the server and the client live side by side, so never NetworkTransport.Receive.
	protected override void UpdateNetworkConnectionInternal(float deltaTime)
	{
		int connection, channel, size;
		byte error;
		while (hostId >= 0)
		{
			NetworkEventType eventType = NetworkTransport.ReceiveFromHost(hostId, out connection, out channel, receiveBuffer, receiveBuffer.Length, out size, out error);
			switch (eventType)
			{
				case NetworkEventType.ConnectEvent:
					OnTransportConnect(connection);
					break;
				case NetworkEventType.DisconnectEvent:
					OnTransportDisconnect(connection, (NetworkError)error);
					break;
				case NetworkEventType.DataEvent:
					short msgType;
					int id;
					NetworkMessageBase message = NetworkMessageBase.Unpack(receiveBuffer, size, connection, out msgType, out id);
					OnData(connection, message, msgType, id);
					break;
				default:
					return;
			}
		}
	}
	#endregion
}
