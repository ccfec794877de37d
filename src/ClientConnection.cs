using UnityEngine.Networking;

public abstract class ClientConnection : BaseNetworkConnection
{
	#region Variables
	private int serverConnection = -1;
	#endregion

	#region Connection
	public void Connect(string address, int port)
	{
		if (IsStarted && hostId >= 0 && serverConnection < 0)
		{
			byte error;
			serverConnection = NetworkTransport.Connect(hostId, address, port, 0, out error);
			if (error != 0)
			{
				CustomDebug.LogWarning("Connect to " + address + ":" + port + " failed: " + GetUnityNetworkErrorDescription((UnityNetworkErrorTypes)error));
				serverConnection = -1;
			}
		}
	}

	public override void Send(QosType qosType, short msgType, NetworkMessageBase message)
	{
		SendToServer(qosType, msgType, message);
	}

	protected void SendToServer(QosType qosType, short msgType, NetworkMessageBase message)
	{
		if (IsConnected)
		{
			SendTo(serverConnection, ConnectionID, qosType, msgType, message);
		}
	}

	protected override void StartInternal()
	{
		base.StartInternal();
		OpenHost(0);
	}

	protected override void Disconnect()
	{
		base.Disconnect();
		serverConnection = -1;
	}

	// The server's first message (AuthorizationSuccess) tells this client its id; the server is 0 in the room.
	protected override void OnTransportConnect(int connection)
	{
	}

	protected override void OnTransportDisconnect(int connection, NetworkError error)
	{
		if (connection == serverConnection)
		{
			serverConnection = -1;
			OnDisconnect(hostId, 0, error);
		}
	}

	protected override void OnData(int connection, NetworkMessageBase message, short msgType, int id)
	{
		if (connection == serverConnection)
		{
			message.channelID = 0;
			if (!IsConnected)
			{
				ConnectedID = id;
				OnConnect(hostId, 0, NetworkError.Ok);
			}
			base.OnData(connection, message, msgType, id);
		}
	}
	#endregion
}
