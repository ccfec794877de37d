// Something that happened to a recorded object at a time of the record, replayed by a RecordPlayer.
public abstract class RecordingEvent
{
	#region Variables
	protected string ounerIdentifier;
	protected float eventTime;
	#endregion

	#region Properties
	public abstract RecordingEventType Type { get; }
	public float EventTime { get { return eventTime; } set { eventTime = value; } }
	#endregion

	protected RecordingEvent(RecordingEventData data)
	{
		ounerIdentifier = data.objectIdentifier;
		eventTime = data.eventTime;
	}

	#region Public methods
	public void Apply(RecordPlayer player)
	{
		ApplyInternal(player);
	}

	public RecordingEventData GetData()
	{
		return CreateData();
	}
	#endregion

	#region Protected methods
	protected abstract void ApplyInternal(RecordPlayer player);
	protected abstract RecordingEventData CreateData();
	#endregion
}
