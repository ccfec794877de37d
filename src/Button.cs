/*
 * Runs a pressable trigger. It fires when a character part enters its trigger area, or any
 * collider if TriggeredByNonCharacter is set. On firing it plays a sound, calls TriggerEnter once
 * on every linked object and starts sinking its sprite. UpdateObject lowers the sprite while
 * triggered and raises it back to rest otherwise. With auto-release on, it counts time since the
 * press and calls DisableTrigger once TimeToRelease is reached. Serialize and Deserialize carry
 * the settings and the linked object UIDs through JSON, with the UIDs held as strings.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Button : TriggerBase 
{
	private const string PREFAB_NAME = "Button";
	private const int PRESS_SPEED = 1;


	public override string PrefabName { get { return PREFAB_NAME; } }

	[Serializable]
	public class ButtonDescription 
	{
		/// <summary>
		/// JsonUtility uses field names as keys, so this spelling is part of the saved data, and
		/// renaming the field stops old data from loading into it.
		/// </summary>
		public bool isAutorelese;
		public float timeToRelease;
		public List<string> uids;
		public bool triggeredByNonCharacter;
	}
	
	[SerializeField]
	private ButtonDescription description;

	[SerializeField]
	private tk2dSprite buttonSprite;

	/// <summary>
	/// Seconds since the last press. EnableTrigger resets it, and it only advances while the button
	/// is triggered with auto-release on.
	/// </summary>
	private float currentTime;
	
	#region Properties
	public bool TriggeredByNonCharacter 
	{
		get { return description.triggeredByNonCharacter; }
		set 
		{
			if (description.triggeredByNonCharacter != value) 
			{
				description.triggeredByNonCharacter = value;
			}
		}
	}

	public bool IsAutorelease 
	{
		get { return description.isAutorelese; }
		set
		{
			if (description.isAutorelese != value) 
			{
				description.isAutorelese = value;
			}
		}
	}
	public float TimeToRelease 
	{
		get { return description.timeToRelease; }
		set 
		{
			if (description.timeToRelease != value) 
			{
				description.timeToRelease = value;
			}
		}
	}
	#endregion


	#region  Custom methods
	public override void StopObject ()
	{
		StopAudioWithKey("ButtonPressed");
	}
	#endregion


	#region Overrides
	public override void UpdateObject (float deltaTime)
	{
		// Returning here also skips base.UpdateObject.
		if (buttonSprite == null) 
		{
			return;
		}
		if (isTriggered) 
		{
			// Sinks at PRESS_SPEED units per second until y passes 40% of the sprite height below
			// zero. For example, a 1-unit-tall sprite stops just past -0.4, up to one frame's step
			// beyond it.
			if (buttonSprite.transform.localPosition.y > -buttonSprite.GetUntrimmedBounds().size.y * 0.4f)
			{
				buttonSprite.transform.localPosition -= new Vector3(0, PRESS_SPEED * deltaTime, 0);
			}
			if (IsAutorelease) 
			{
				currentTime += deltaTime;
				if (currentTime >= TimeToRelease) 
				{
					DisableTrigger();
				}
			}
		} 
		else 
		{
			// Rises until y is no longer below zero, so the last step can overshoot slightly above
			// 0.
			if (buttonSprite.transform.localPosition.y < 0)
			{
				buttonSprite.transform.localPosition += new Vector3(0, PRESS_SPEED * deltaTime, 0);
			}
		}
		base.UpdateObject(deltaTime);
	}
	#endregion


	#region Unity calls
	public override void OnTriggerEnter2D (Collider2D collider)
	{
		if (collider.gameObject.GetComponent<CharacterPart>() || TriggeredByNonCharacter) 
		{
			EnableTrigger();
		}
	}
	#endregion
	

	public override void EnableTrigger()
	{
		// The guard keeps repeated enters while the button is held from replaying the sound or
		// notifying linked objects again.
		if (!isTriggered) 
		{
			PlayAudioWithKey("ButtonPressed");
			for (int i=0; i<linkedObjects.Count; i++) 
			{	
				(linkedObjects[i] as ITriggerable).TriggerEnter();
			}
			isTriggered = true;
			currentTime = 0;
		}
	}

	
	#region Serialization/Deserialization
	protected override string Serialize ()
	{
		var UIDs = new List<string>();
		for (int i=0; i<LinkedObjects.Count; i++) 
		{
			// Stored as strings so that JsonUtility can write them.
			UIDs.Add(LinkedObjects[i].UID.ToString());
		}
		description.uids = UIDs;
		return JsonUtility.ToJson(description);
	}
	
	protected override void Deserialize (string jsonString)
	{
		var tempDescription = JsonUtility.FromJson<ButtonDescription>(jsonString);
		TimeToRelease = tempDescription.timeToRelease;
		IsAutorelease = tempDescription.isAutorelese;
		description = tempDescription;
		var guidList = new List<Guid>();
		for (int i=0; i<description.uids.Count; i++) 
		{
			// new Guid throws on a malformed string, and SerializedUIDs is then never assigned.
			guidList.Add( new Guid(description.uids[i]));
		}
		SerializedUIDs = guidList;
	}
	#endregion
}
