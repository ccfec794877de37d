using System;
using System.Collections.Generic;

// A player of a WiFi race: the local one reports its joint breaks, a remote one is moved by the received frames.
public class MultiplayerPlayer : MultiplayerPlayerBase
{
	#region Variables
	private readonly List<JointHandler> jointHandlers = new List<JointHandler>();
	#endregion

	#region Events
	public event Action<JointHandler> OnJointBreak;
	#endregion

	#region Public methods
	public override void SetCharacter(int connectionID, Character character, int characterUpgradeLevel)
	{
		SubscribeJoints(false);
		base.SetCharacter(connectionID, character, characterUpgradeLevel);
		if (character != null)
		{
			character.GetComponentsInChildren<JointHandler>(true, jointHandlers);
			SubscribeJoints(true);
		}
	}

	// Frame index: the index of the recorded object in the character (the same on every device).
	public void SetTransformData(int index, float startTime, float endTime, TransformFrameData data)
	{
		TransformRecordObject recordObject = index >= 0 && index < recordObjects.Count ? recordObjects[index] as TransformRecordObject : null;
		if (recordObject != null && data != null)
		{
			recordObject.SetFrame(startTime, endTime, data);
		}
	}

	// The frames to send: one per recorded object, in their order.
	public List<TransformFrameData> GetTransformFrames(float frameTime)
	{
		List<TransformFrameData> frames = new List<TransformFrameData>();
		for (int i = 0; i < recordObjects.Count; i++)
		{
			TransformRecordObject recordObject = recordObjects[i] as TransformRecordObject;
			frames.Add(recordObject != null ? recordObject.GetFrameData(frameTime) : new TransformFrameData { frameTime = frameTime });
		}
		return frames;
	}
	#endregion

	#region Unity lifecycle
	private void Update()
	{
		MultiplayerLevel level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel as MultiplayerLevel;
		if (level != null)
		{
			for (int i = 0; i < recordObjects.Count; i++)
			{
				TransformRecordObject recordObject = recordObjects[i] as TransformRecordObject;
				if (recordObject != null)
				{
					recordObject.ApplyTime(level.LevelTime);
				}
			}
		}
	}

	private void OnDestroy()
	{
		SubscribeJoints(false);
	}
	#endregion

	#region Private methods
	private void SubscribeJoints(bool subscribe)
	{
		for (int i = 0; i < jointHandlers.Count; i++)
		{
			if (jointHandlers[i] != null)
			{
				jointHandlers[i].OnJointHandlerBreak -= JointHandler_OnJointHandlerBreak;
				if (subscribe)
				{
					jointHandlers[i].OnJointHandlerBreak += JointHandler_OnJointHandlerBreak;
				}
			}
		}
	}

	private void JointHandler_OnJointHandlerBreak(JointHandler jointHandler)
	{
		if (OnJointBreak != null)
		{
			OnJointBreak(jointHandler);
		}
	}
	#endregion
}
