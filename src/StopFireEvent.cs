public class StopFireEvent : RecordingEvent
{
	public override RecordingEventType Type { get { return RecordingEventType.StopFire; } }

	public StopFireEvent(StopFireEventData data) : base(data)
	{
	}

	protected override void ApplyInternal(RecordPlayer player)
	{
		TransformRecordObject recordObject = player.GetRecordObject(ounerIdentifier) as TransformRecordObject;
		if (recordObject != null)
		{
			RecordFire.Get(recordObject).StopFire();
		}
	}

	protected override RecordingEventData CreateData()
	{
		return new StopFireEventData { objectIdentifier = ounerIdentifier, eventTime = eventTime };
	}
}
