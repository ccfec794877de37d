using System.Collections.Generic;
using UnityEngine;

// Lays out the roulette's slots (one per RouletteManager slot) from a slot template, `step` apart.
public class GUIRouletteSlotsCreator : MonoBehaviour
{
	#region Variables
	[SerializeField] private GUIRouletteSlot slotPrefab;
	[SerializeField] private Transform slotsParent;
	[SerializeField] private Vector3 step = new Vector3(0f, -60f, 0f);
	#endregion

	#region Methods
	public List<GUIRouletteSlot> CreateSlots()
	{
		var slots = new List<GUIRouletteSlot>();
		for (int i = 0; i < RouletteManager.SLOTS_COUNT; i++)
		{
			GUIRouletteSlot slot = Instantiate(slotPrefab, slotsParent);
			slot.name = "slot_" + i;
			slot.transform.localPosition = step * i;
			slots.Add(slot);
		}
		return slots;
	}
	#endregion
}
