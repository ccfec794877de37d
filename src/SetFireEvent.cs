public class SetFireEvent : RecordingEvent
{
	public override RecordingEventType Type { get { return RecordingEventType.SetFire; } }

	public SetFireEvent(RecordingEventData data) : base(data)
	{
	}

	protected override void ApplyInternal(RecordPlayer player)
	{
		TransformRecordObject recordObject = player.GetRecordObject(ounerIdentifier) as TransformRecordObject;
		if (recordObject != null)
		{
			RecordFire.Get(recordObject).SetFire(recordObject.CachedCharacterPart);
		}
	}

	protected override RecordingEventData CreateData()
	{
		return new SetFireEventData { objectIdentifier = ounerIdentifier, eventTime = eventTime };
	}
}
