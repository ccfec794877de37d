using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

// Records the local player's race in a ghost race (Record, Tutorial): body poses, fire and joint breaks,
// into a ghost file (FileHeader_V1, AnimationInfoData, timelines of TransformFrameData, events); uploads it in a Record race.
public class Recorder : SingletonMonoBehaviour<Recorder>
{
	#region Constants
	public const int RECORD_VERSION = 1;
	private const float FRAME_INTERVAL = 0.1f;
	#endregion

	#region Variables
	private readonly Dictionary<string, List<TransformFrameData>> timeLines = new Dictionary<string, List<TransformFrameData>>();
	private readonly List<RecordingEvent> events = new List<RecordingEvent>();
	private readonly List<BreakJointEventData> breakJointEvents = new List<BreakJointEventData>();
	private TransformRecordObject[] recordObjects;
	private JointHandler[] jointHandlers;
	private Character character;
	private string levelID;
	private float recordTime;
	private float nextFrameTime;
	private bool isRecording;
	private byte[] recordData;
	#endregion

	#region Properties
	public bool IsRecording { get { return isRecording; } }
	// The last record made
	public byte[] RecordData { get { return recordData; } }
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		CompanyLevel.OnCharacterDead += CompanyLevel_OnCharacterDead;
		CompanyLevel.OnEnterFinishPlatform += CompanyLevel_OnEnterFinishPlatform;
		LevelManager.OnClearLevel += LevelManager_OnClearLevel;
		JointHandler.OnJointBreak += JointHandler_OnJointBreak;
	}

	protected override void OnDestroy()
	{
		CompanyLevel.OnCharacterDead -= CompanyLevel_OnCharacterDead;
		CompanyLevel.OnEnterFinishPlatform -= CompanyLevel_OnEnterFinishPlatform;
		LevelManager.OnClearLevel -= LevelManager_OnClearLevel;
		JointHandler.OnJointBreak -= JointHandler_OnJointBreak;
		base.OnDestroy();
	}

	private void Update()
	{
		MultiplayerLevel level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel as MultiplayerLevel;
		if (level == null || !level.IsActiveLevel)
		{
			return;
		}
		MultiplayerType type = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType;
		if (!isRecording && character == null && (type == MultiplayerType.Record || type == MultiplayerType.Tutorial) && level.LevelCharacter != null)
		{
			StartRecord(level.LevelCharacter, SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID);
		}
		if (isRecording)
		{
			recordTime = level.LevelTime;
			if (recordTime >= nextFrameTime)
			{
				RecordFrames();
				nextFrameTime = recordTime + FRAME_INTERVAL;
			}
		}
	}
	#endregion

	#region Public methods
	public void StartRecord(Character recordCharacter, string recordLevelID)
	{
		timeLines.Clear();
		events.Clear();
		breakJointEvents.Clear();
		character = recordCharacter;
		levelID = recordLevelID;
		recordObjects = character.GetComponentsInChildren<TransformRecordObject>();
		jointHandlers = character.GetComponentsInChildren<JointHandler>();
		for (int i = 0; i < jointHandlers.Length; i++)
		{
			jointHandlers[i].IsEventListening = true;
		}
		recordTime = 0f;
		nextFrameTime = 0f;
		isRecording = true;
	}

	// Ends the record; in a Record race it is uploaded.
	public void StopRecord(bool isFinished)
	{
		if (!isRecording)
		{
			return;
		}
		isRecording = false;
		RecordFrames();
		recordData = BuildRecord(isFinished);
		if (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Record)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["level"] = levelID;
			parameters["character"] = character != null ? character.CharacterID : string.Empty;
			parameters["time"] = recordTime.ToString(CultureInfo.InvariantCulture);
			parameters["isFail"] = (!isFinished).ToString().ToLowerInvariant();
			SingletonMonoBehaviour<MultiplayerGameManager>.Instance.UploadLevel(recordData, parameters);
		}
	}

	public void AddRecordEvent(RecordingEvent recordingEvent)
	{
		if (isRecording && recordingEvent != null)
		{
			recordingEvent.EventTime = recordTime;
			events.Add(recordingEvent);
		}
	}

	// Reports the place taken in the last ghost race.
	public void SendPlace(int place)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["level"] = string.IsNullOrEmpty(levelID) ? SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID : levelID;
		parameters["place"] = place.ToString();
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.SendPlace(parameters);
	}

	public static void Write(BinaryWriter writer, object data)
	{
		byte[] buffer = new byte[Marshal.SizeOf(data.GetType())];
		GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
		Marshal.StructureToPtr(data, handle.AddrOfPinnedObject(), false);
		handle.Free();
		writer.Write(buffer);
	}

	public static T Read<T>(BinaryReader reader)
	{
		byte[] buffer = reader.ReadBytes(Marshal.SizeOf(typeof(T)));
		if (buffer.Length < Marshal.SizeOf(typeof(T)))
		{
			throw new EndOfStreamException("The record ends inside a " + typeof(T).Name);
		}
		GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
		T data = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
		handle.Free();
		return data;
	}
	#endregion

	#region Private methods
	private void RecordFrames()
	{
		for (int i = 0; recordObjects != null && i < recordObjects.Length; i++)
		{
			if (recordObjects[i] != null)
			{
				List<TransformFrameData> frames;
				if (!timeLines.TryGetValue(recordObjects[i].ObjectIdentifier, out frames))
				{
					timeLines[recordObjects[i].ObjectIdentifier] = frames = new List<TransformFrameData>();
				}
				frames.Add(recordObjects[i].GetFrameData(recordTime));
			}
		}
	}

	private byte[] BuildRecord(bool isFinished)
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			DateTime now = DateTime.UtcNow;
			FileHeader_V1 header = new FileHeader_V1 { version = RECORD_VERSION, duration = recordTime, isFinished = isFinished, levelID = levelID, characterID = character != null ? character.CharacterID : string.Empty };
			header.creationDate = new DateData { year = now.Year, month = now.Month, day = now.Day, hour = now.Hour, minute = now.Minute, second = now.Second };
			Write(writer, header);
			AnimationInfoData info = new AnimationInfoData { translateTimelineCount = timeLines.Count, timelineBuffer = new char[128], eventsBuffer = new char[124], breakJointEventsCount = breakJointEvents.Count };
			info.upgradeLevel = character != null && character.CachedMultiplayerPlayerBase != null ? character.CachedMultiplayerPlayerBase.CharacterUpgradeLevel : 0;
			info.setFireEventsCount = events.FindAll(e => e.Type == RecordingEventType.SetFire).Count;
			info.stopFireEventsCount = events.FindAll(e => e.Type == RecordingEventType.StopFire).Count;
			info.playSoundEventsCount = events.FindAll(e => e.Type == RecordingEventType.PlaySound).Count;
			info.stopSoundEventsCount = events.FindAll(e => e.Type == RecordingEventType.StopSound).Count;
			info.playParticleSystemEventsCount = events.FindAll(e => e.Type == RecordingEventType.PlayParticleSystem).Count;
			info.stopParticleSystemEventsCount = events.FindAll(e => e.Type == RecordingEventType.StopParticleSystem).Count;
			Write(writer, info);
			foreach (KeyValuePair<string, List<TransformFrameData>> timeLine in timeLines)
			{
				Write(writer, new TimeLineData { objectIdentifier = timeLine.Key, framesCount = timeLine.Value.Count });
				timeLine.Value.ForEach(frame => Write(writer, frame));
			}
			foreach (RecordingEventType type in RecordPlayer.EVENTS_ORDER)
			{
				events.FindAll(e => e.Type == type).ForEach(e => Write(writer, e.GetData()));
			}
			breakJointEvents.ForEach(e => Write(writer, e));
			writer.Flush();
			return stream.ToArray();
		}
	}
	#endregion

	#region Handlers
	private void CompanyLevel_OnCharacterDead(CompanyLevel level)
	{
		StopRecord(false);
	}

	private void CompanyLevel_OnEnterFinishPlatform()
	{
		StopRecord(true);
	}

	private void LevelManager_OnClearLevel()
	{
		StopRecord(false);
		character = null;
	}

	private void JointHandler_OnJointBreak(JointHandler jointHandler, BreakJointEventData data)
	{
		if (isRecording && Array.IndexOf(jointHandlers, jointHandler) >= 0)
		{
			data.eventTime = recordTime;
			breakJointEvents.Add(data);
		}
	}
	#endregion
}
