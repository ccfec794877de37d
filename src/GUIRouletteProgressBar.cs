using UnityEngine;

// The roulette's progress toward the chest that wins a character: chests opened of those needed.
public class GUIRouletteProgressBar : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dProgressBar bar;
	[SerializeField] private tk2dTextMesh label;
	#endregion

	#region Methods
	public void Initialize()
	{
		RouletteManager manager = SingletonMonoBehaviour<RouletteManager>.Instance;
		int need = Mathf.Max(1, manager.ChestsForCharacter);
		bar.fillAmount = (float)manager.ChestsOpenedForCharacter / need;
		label.text = manager.ChestsOpenedForCharacter + "/" + need;
	}
	#endregion
}
