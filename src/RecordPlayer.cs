using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// A ghost of a ghost race: replays a record made by the Recorder on its character, by the level time.
public class RecordPlayer : MultiplayerPlayerBase
{
	#region Constants
	// The order of the events in a record, after the timelines (then the joint breaks)
	public static readonly RecordingEventType[] EVENTS_ORDER = { RecordingEventType.PlayParticleSystem, RecordingEventType.StopParticleSystem,
		RecordingEventType.PlaySound, RecordingEventType.StopSound, RecordingEventType.SetFire, RecordingEventType.StopFire };
	#endregion

	#region Variables
	private readonly List<KeyValuePair<TransformRecordObject, TransformFrameData[]>> timeLines = new List<KeyValuePair<TransformRecordObject, TransformFrameData[]>>();
	private readonly List<RecordingEvent> events = new List<RecordingEvent>();
	private readonly List<BreakJointEventData> breakJointEvents = new List<BreakJointEventData>();
	private FileHeader_V1 header;
	private int nextEvent;
	private int nextBreakJoint;
	private bool isEnded;
	#endregion

	#region Public methods
	public override void SetCharacter(int connectionID, Character character, int characterUpgradeLevel)
	{
		base.SetCharacter(connectionID, character, characterUpgradeLevel);
		RecordUserData userData = SingletonMonoBehaviour<RecorderManager>.Instance.GetRecordUserData(connectionID);
		if (userData != null && userData.data != null)
		{
			Load(userData.data);
		}
	}

	// Reads a record; false if it is not one.
	public bool Load(byte[] data)
	{
		timeLines.Clear();
		events.Clear();
		breakJointEvents.Clear();
		nextEvent = nextBreakJoint = 0;
		isEnded = false;
		try
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				header = Recorder.Read<FileHeader_V1>(reader);
				AnimationInfoData info = Recorder.Read<AnimationInfoData>(reader);
				for (int i = 0; i < info.translateTimelineCount; i++)
				{
					TimeLineData timeLine = Recorder.Read<TimeLineData>(reader);
					TransformFrameData[] frames = new TransformFrameData[timeLine.framesCount];
					for (int j = 0; j < frames.Length; j++)
					{
						frames[j] = Recorder.Read<TransformFrameData>(reader);
					}
					TransformRecordObject recordObject = GetRecordObject(timeLine.objectIdentifier) as TransformRecordObject;
					if (recordObject != null && frames.Length > 0)
					{
						timeLines.Add(new KeyValuePair<TransformRecordObject, TransformFrameData[]>(recordObject, frames));
					}
				}
				ReadEvents(reader, info.playParticleSystemEventsCount, r => new PlayParticleSystemEvent(Recorder.Read<PlayParticleSystemEventData>(r)));
				ReadEvents(reader, info.stopParticleSystemEventsCount, r => new StopParticleSystemEvent(Recorder.Read<StopParticleSystemEventData>(r)));
				ReadEvents(reader, info.playSoundEventsCount, r => new PlaySoundEvent(Recorder.Read<PlaySoundEventData>(r)));
				ReadEvents(reader, info.stopSoundEventsCount, r => new StopSoundEvent(Recorder.Read<StopSoundEventData>(r)));
				ReadEvents(reader, info.setFireEventsCount, r => new SetFireEvent(Recorder.Read<SetFireEventData>(r)));
				ReadEvents(reader, info.stopFireEventsCount, r => new StopFireEvent(Recorder.Read<StopFireEventData>(r)));
				for (int i = 0; i < info.breakJointEventsCount; i++)
				{
					breakJointEvents.Add(Recorder.Read<BreakJointEventData>(reader));
				}
			}
		}
		catch (Exception exception)
		{
			CustomDebug.LogError("RecordPlayer: bad record " + exception.Message);
			header = null;
			return false;
		}
		events.Sort((a, b) => a.EventTime.CompareTo(b.EventTime));
		breakJointEvents.Sort((a, b) => a.eventTime.CompareTo(b.eventTime));
		return true;
	}

	// Shows the record at a time: poses between frames, the events up to it; at its end the ghost finishes or dies.
	public void PlayRecord(float time)
	{
		if (header == null || isEnded)
		{
			return;
		}
		for (int i = 0; i < timeLines.Count; i++)
		{
			TransformFrameData[] frames = timeLines[i].Value;
			int next = Array.FindIndex(frames, f => f.frameTime > time);
			TransformFrameData from = frames[next > 0 ? next - 1 : (next == 0 ? 0 : frames.Length - 1)];
			TransformFrameData to = next >= 0 ? frames[next] : from;
			float t = to.frameTime > from.frameTime ? Mathf.Clamp01((time - from.frameTime) / (to.frameTime - from.frameTime)) : 1f;
			Transform target = timeLines[i].Key.CachedTransform;
			Transform2DData a = from.transformData, b = to.transformData;
			target.position = new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), target.position.z);
			target.rotation = Quaternion.Euler(0f, 0f, a.rotation + Mathf.DeltaAngle(a.rotation, b.rotation) * t);
		}
		for (; nextEvent < events.Count && events[nextEvent].EventTime <= time; nextEvent++)
		{
			events[nextEvent].Apply(this);
		}
		for (; nextBreakJoint < breakJointEvents.Count && breakJointEvents[nextBreakJoint].eventTime <= time; nextBreakJoint++)
		{
			string identifier = breakJointEvents[nextBreakJoint].jointIdentifier;
			JointHandler jointHandler = Array.Find(currentCharacter.GetComponentsInChildren<JointHandler>(), h => h.Identifier == identifier);
			if (jointHandler != null)
			{
				jointHandler.BreakJoint();
			}
		}
		if (time >= header.duration)
		{
			isEnded = true;
			if (header.isFinished)
			{
				Record_OnFinished();
			}
			else
			{
				Record_OnDead();
			}
		}
	}
	#endregion

	#region Unity lifecycle
	private void Update()
	{
		MultiplayerLevel level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel as MultiplayerLevel;
		if (level != null && level.IsActiveLevel)
		{
			PlayRecord(level.LevelTime);
		}
	}
	#endregion

	#region Private methods
	private void ReadEvents(BinaryReader reader, int count, Func<BinaryReader, RecordingEvent> read)
	{
		for (int i = 0; i < count; i++)
		{
			events.Add(read(reader));
		}
	}
	#endregion
}
