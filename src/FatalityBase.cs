using System;
using System.Collections;
using UnityEngine;

// A fatality scene played on the dead character; ends with a fast restart.
public class FatalityBase : MonoBehaviour
{
	#region Variables
	[SerializeField] private FatalityType type;
	[SerializeField] private float fastRestartDelay = 1f;
	[SerializeField] private float duration = 3f;

	protected Character character;
	protected Level level;
	#endregion

	#region Events
	public event Action<FatalityBase> OnFastRestartEnabled;
	public event Action<FatalityBase> OnFatalityEnded;
	#endregion

	#region Properties
	public FatalityType Type { get { return type; } }
	#endregion

	#region Public methods
	// Places the fatality at the character's body; false if it cannot be played.
	public virtual bool Init(Character character, Level level)
	{
		if (character == null || character.MainRagdoll == null || character.MainRagdoll.Body == null || character.MainRagdoll.IsExploded)
		{
			return false;
		}
		this.character = character;
		this.level = level;
		transform.position = character.MainRagdoll.Body.CachedTransform.position;
		StartCoroutine(PlayFatality());
		return true;
	}
	#endregion

	#region Private methods
	private IEnumerator PlayFatality()
	{
		yield return new WaitForSeconds(fastRestartDelay);
		if (OnFastRestartEnabled != null)
		{
			OnFastRestartEnabled(this);
		}
		yield return new WaitForSeconds(Mathf.Max(0f, duration - fastRestartDelay));
		if (OnFatalityEnded != null)
		{
			OnFatalityEnded(this);
		}
		Destroy(gameObject);
	}
	#endregion
}
