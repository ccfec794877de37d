using System.Collections;
using UnityEngine;

// A racer's icon in the in-race row of the game screen: character, flag, place, dead/winner state; it slides to a new
// position when places change.
public class GUIMultiplayerCharacterIcon : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dBaseSprite characterIcon;
	[SerializeField] private tk2dBaseSprite flag;
	[SerializeField] private tk2dTextMesh placeLabel;
	[SerializeField] private GUIControl placeControl;
	[SerializeField] private GameObject deadObject;
	[SerializeField] private GameObject winObject;

	private Transform cachedTransform;
	private GUILayoutCell cachedCell;
	#endregion

	#region Properties
	public Transform CachedTransform { get { return cachedTransform != null ? cachedTransform : cachedTransform = transform; } }

	public GUILayoutCell CachedCell { get { return cachedCell != null ? cachedCell : cachedCell = GetComponent<GUILayoutCell>(); } }
	#endregion

	#region Methods
	public void SetUser(string characterID, string country)
	{
		characterIcon.SetSprite("icon_" + characterID);
		if (!string.IsNullOrEmpty(country))
		{
			flag.SetSprite(country);
		}
	}

	public void SetPlace(int place)
	{
		placeLabel.text = place.ToString();
	}

	public void ShowPlace()
	{
		placeControl.Show();
	}

	public void HidePlace()
	{
		placeControl.HideImmediately();
	}

	public void SetUserInfo(PlayerInfo info)
	{
		deadObject.SetActive(info == PlayerInfo.Dead);
		winObject.SetActive(info == PlayerInfo.Win);
	}

	public void MoveTo(Vector3 position, float time)
	{
		StopAllCoroutines();
		if (isActiveAndEnabled && time > 0f)
		{
			StartCoroutine(Move(position, time));
		}
		else
		{
			CachedTransform.position = position;
		}
	}

	private IEnumerator Move(Vector3 position, float time)
	{
		Vector3 start = CachedTransform.position;
		for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
		{
			CachedTransform.position = Vector3.Lerp(start, position, t / time);
			yield return null;
		}
		CachedTransform.position = position;
	}
	#endregion
}
