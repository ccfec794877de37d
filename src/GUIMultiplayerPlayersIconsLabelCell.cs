/*
 * Shows one character icon per multiplayer room player, ordered by place, and keeps the icons
 * updated from room events. Initialize rebuilds the icons from the room's player list on each
 * enable. It adds a 20-unit spacer between neighbouring icons, stores the total width in
 * iconsCell, and sets isChange. The next Update then resets the three layouters. After the end of
 * that frame plus 0.2 s, it records each icon's world position. Room_OnUserChangePlace moves icons
 * to those recorded positions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIMultiplayerPlayersIconsLabelCell : MonoBehaviour 
{
	#region Variables
	[SerializeField]
	private GUIMultiplayerCharacterIcon iconPrefab;

	[SerializeField]
	private GUILayoutCell iconsCell;

	[SerializeField]
	private GUILayouter iconsLayout;

	[SerializeField]
	private GUILayouter iconsBaseLayout;

	[SerializeField]
	private GUILayouter layoutUpdater;

	private Transform cachedTransform;

	/// <summary>
	/// Delays the layouter reset to Update, which runs only while the component is active and
	/// enabled.
	/// </summary>
	private bool isChange = false;
	/// <summary>
	/// Slot positions captured by CollectInformation. Room_OnUserChangePlace reads slot place from
	/// index Count - place.
	/// </summary>
	private List<Vector3> iconsPositions = new List<Vector3>();
	/// <summary>
	/// Keyed by connection ID. Add throws if two players share an ID.
	/// </summary>
	private Dictionary<int, GUIMultiplayerCharacterIcon> multiplayerCharacterIcons = new Dictionary<int, GUIMultiplayerCharacterIcon>();
	#endregion

	#region Properties
	public Transform ChachedTransform
	{
		get
		{
			if (this.cachedTransform == null)
			{
				this.cachedTransform = this.transform;
			}

			return this.cachedTransform;
		}
	}
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// Room event subscriptions are made here and removed in OnDisable, and Initialize runs on each
	/// enable.
	/// </summary>
	private void OnEnable()
	{
		var room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
		room.OnUserDead += this.Room_OnUserDead;
		room.OnUserFinished += this.Room_OnUserFinished;
		room.OnUserChangePlace += this.Room_OnUserChangePlace;

		Initialize();
	}

	private void OnDisable()
	{
		var room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
		room.OnUserDead -= this.Room_OnUserDead;
		room.OnUserFinished -= this.Room_OnUserFinished;
		room.OnUserChangePlace -= this.Room_OnUserChangePlace;
	}

	private void Update()
	{
		if (isChange && this.isActiveAndEnabled)
		{
			this.isChange = false;
			this.ResetLayouter();
		}
	}
	#endregion

	#region Methods
	public void Initialize()
	{
		isChange = true;

		// Clears the previous icons and spacers before the list is rebuilt.
		StuffUtility.DestroyAllChildren(this.iconsLayout.CachedTransform);

		this.multiplayerCharacterIcons.Clear();

		iconsCell.SizeValue = 0f;
		iconsLayout.ResetLayouter();
		iconsLayout.Initialize();

		float size = 0f;
		var room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
		// Goes from the highest place down to place 1. A place gets an icon only if some player
		// holds it, and Find takes the first such player.
		for (int i = room.MaxPlayersCount - 1; i >= 0; i--)
		{
			int place = i + 1;
			var P = room.PlayersInformations.Find(inf => inf.place == place);
			if (P != null)
			{
				var icon = (GameObject.Instantiate(iconPrefab) as GUIMultiplayerCharacterIcon);
				icon.SetUser(P.characterID, P.country);
				icon.SetPlace(place);
				icon.HidePlace();

				if (P.isDead)
					icon.SetUserInfo(PlayerInfo.Dead);
				else if(P.isFinished)
				{
					icon.SetUserInfo(PlayerInfo.Win);
					icon.ShowPlace();
				}
				else
					icon.SetUserInfo(PlayerInfo.None);

				multiplayerCharacterIcons.Add(P.connectionID, icon);

				icon.CachedTransform.SetParent(this.iconsLayout.CachedTransform);
				icon.CachedTransform.localPosition = Vector3.zero;

				// The second test always holds, so every icon except place 1's is followed by a
				// spacer. Three players in a four-slot room give icons for places 3, 2 and 1, two
				// spacers, and a size of three icon widths plus 40.
				if (i > 0 && i < room.MaxPlayersCount)
				{
					var fixedSizeObject = new GameObject("__fixedSize");
					var cell = fixedSizeObject.AddComponent<GUILayoutCell>();
					cell.Type = GUILayoutCellType.FixedSize;
					cell.SizeValue = 20f;
					cell.CachedTransform.SetParent(this.iconsLayout.CachedTransform);
					cell.CachedTransform.localPosition = Vector3.zero;
					size += cell.SizeValue;
				}

				size += icon.CachedCell.SizeValue;
			}
		}

		// The summed size is halved on retina.
		this.iconsCell.SizeValue = size * (tk2dSystem.IsRetina ? 0.5f : 1f);
	}

	private void ResetLayouter()
	{
		this.iconsLayout.ResetLayouter();
		this.iconsLayout.Initialize();

		this.layoutUpdater.ResetLayouter();
		this.layoutUpdater.Initialize();

		this.iconsBaseLayout.ResetLayouter();
		this.iconsBaseLayout.Initialize();

		StartCoroutine(CollectInformation());
	}

	private IEnumerator CollectInformation()
	{
		// Positions are read only after the end of the frame plus 0.2 s following the layouter
		// resets.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.2f);

		iconsPositions.Clear();
		foreach (var icon in multiplayerCharacterIcons.Values)
		{
			iconsPositions.Add(icon.CachedTransform.position);
		}
	}

	private IEnumerator ResetLayouterOnEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		this.ResetLayouter();
	}
	#endregion

	#region Events handlers
	private void Room_OnUserFinished(int connectedID, bool result)
	{
		GUIMultiplayerCharacterIcon icon = null;
		if (multiplayerCharacterIcons.TryGetValue(connectedID, out icon))
		{
			icon.SetUserInfo(PlayerInfo.Win);

			var P = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.PlayersInformations.Find(obj => connectedID == obj.connectionID);
			if (P.isFinished)
				icon.ShowPlace();
		}
	}

	private void Room_OnUserDead(int connectedID, bool result)
	{
		GUIMultiplayerCharacterIcon icon = null;
		if (multiplayerCharacterIcons.TryGetValue(connectedID, out icon))
		{
			icon.SetUserInfo(result ? PlayerInfo.Dead : PlayerInfo.None);
		}
	}
	private void Room_OnUserChangePlace(int connectedID, int place)
	{
		// Place is 1-based and maps from the end of the list. With three recorded slots, place 1
		// uses index 2 and place 3 uses index 0. Places above the slot count are ignored.
		if (iconsPositions.Count >= place)
		{
			GUIMultiplayerCharacterIcon icon = null;
			if (multiplayerCharacterIcons.TryGetValue(connectedID, out icon))
			{
				icon.MoveTo(iconsPositions[iconsPositions.Count - place], 0.1f);
				icon.SetPlace(place);
			}
		}
	}
	#endregion
}
