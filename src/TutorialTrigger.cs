/*
 * A box trigger in the level that raises OnCharacterEntered with its tutorial types when the level
 * character's follow body first enters it. Init re-arms it. Serialize and Deserialize save and
 * load the trigger size and tutorial types as JSON through the nested description.
 */
using System;
using UnityEngine;

public class TutorialTrigger : ObstacleBase
{
#region Constants
	private const string PREFAB_NAME = "TutorialTrigger";
#endregion

#region Fields
	[SerializeField]
	private TutorialTriggerDescription description;
	[SerializeField]
	private BoxCollider2D triggerZone;
	[SerializeField]
	private TutorialType[] typeTutorial;

	private bool triggered;
#endregion

#region Events
	public static event System.Action<TutorialType[]> OnCharacterEntered;
#endregion

#region Properties
	public override string PrefabName
	{
		get
		{
			return PREFAB_NAME;
		}
	}

	public Vector2 TriggerSize
	{
		get
		{
			return description.triggerSize;
		}
		set
		{
			// The collider is resized only when the size actually changes, which keeps it the same
			// as the description.
			if (description.triggerSize != value)
			{
				description.triggerSize = value;
				triggerZone.size = value;
			}
		}
	}
#endregion

#region ObstacleBase implementation
	public override void Init(Level initLevel)
	{
		base.Init(initLevel);
		triggered = false;
	}

	public override void OnTriggerEnter2D(Collider2D collider)
	{
		if (!triggered)
		{
			var part = collider.gameObject.GetComponent<CharacterPart>();
			// Counts only a character part whose Body is the level character's follow rigidbody;
			// other parts and objects are ignored.
			if (part != null && SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.FollowRigid == part.Body)
			{
				// Set before the event is raised, so each Init allows one notification.
				triggered = true;
				if (OnCharacterEntered != null)
				{
					OnCharacterEntered(this.typeTutorial);
				}
			}
		}
	}
#endregion

#region Serialization
	protected override void Deserialize(string jsonString)
	{
		var tutorialTriggerDescription = JsonUtility.FromJson<TutorialTriggerDescription>(jsonString);

		// Set through the property so that the collider is resized as well.
		TriggerSize = tutorialTriggerDescription.triggerSize;
		typeTutorial = tutorialTriggerDescription.typeTutorial;

		this.description = tutorialTriggerDescription;
	}

	protected override string Serialize()
	{
		// The current types are copied back into the description first, so they are saved even if
		// changed since loading.
		this.description.typeTutorial = typeTutorial;
		return JsonUtility.ToJson(this.description);
	}
#endregion

#region Nested types
	[System.Serializable]
	public class TutorialTriggerDescription
	{
		public Vector2 triggerSize;
		public TutorialType[] typeTutorial;
	}
#endregion
}
