using System.Collections.Generic;
using UnityEngine.Networking;

public abstract class ServerConnection : BaseNetworkConnection
{
	#region Variables
	private readonly List<int> connections = new List<int>();
	#endregion

	#region Properties
	public override bool IsConnected
	{
		get { return connections.Count > 0; }
	}
	#endregion

	#region Connection
	public override void Send(QosType qosType, short msgType, NetworkMessageBase message)
	{
		SendToAll(qosType, msgType, message);
	}

	protected void SendToAll(QosType qosType, short msgType, NetworkMessageBase message)
	{
		for (int i = 0; i < connections.Count; i++)
		{
			SendTo(connections[i], connections[i], qosType, msgType, message);
		}
	}

	protected override void StartInternal()
	{
		base.StartInternal();
		ConnectedID = 0;
		OpenHost(socketPort);
	}

	protected override void Disconnect()
	{
		base.Disconnect();
		connections.Clear();
	}

	// A client's room id is its connection id on this host; AuthorizationSuccess carries it to the client.
	protected override void OnTransportConnect(int connection)
	{
		connections.Add(connection);
		SendTo(connection, connection, QosType.ReliableFragmented, (short)Mode.AuthorizationSuccess, new AuthorizationSuccessMessage());
		OnConnect(hostId, connection, NetworkError.Ok);
	}

	protected override void OnTransportDisconnect(int connection, NetworkError error)
	{
		if (connections.Remove(connection))
		{
			OnDisconnect(hostId, connection, error);
		}
	}
	#endregion
}
