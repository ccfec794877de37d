/*
 * Shows a player's name and country flag on a background that fits both. SetUser chooses the
 * background sprite for the current player or an opponent, and switches between the user sprite
 * and the board. While the board's renderer is visible, Update sizes the background to the flag
 * plus the name plus padding, places the flag and name from left to right, and applies the alpha
 * that Fade computes from the distance to another board.
 */
using UnityEngine;
using System.Text;
using Debug = UnityEngine.Debug;

public class GUIMultiplayerPlayerInfoBoard : MonoBehaviour
{
	#region Variables
	[SerializeField, SpriteName("boardBack")]
	private string currentPlayerSprite;
	[SerializeField, SpriteName("boardBack")]
	private string opponentPlayerSprite;
	[SerializeField]
	private tk2dTextMesh userNameLabel;
	[SerializeField]
	private tk2dSprite country;
	[SerializeField]
	private tk2dSprite countryBack;
	[SerializeField]
	private tk2dSlicedSprite boardBack;
	[SerializeField]
	private tk2dSprite userSprite;
	[SerializeField]
	private float fixedSpaceX;
	[SerializeField]
	private float fixedSpaceY;

	private Transform cachedTransform;
	private bool isCurrent;
	private Mesh cachedCountryBackIconMesh;

	private Mesh cachedUserNameLabelMesh;
	private Renderer cachedRenderer;
	private StringBuilder sb = new StringBuilder();

	private float fadeCoeff = 1f;
	private float prevCoeff = 1f;
	#endregion

	#region Properties
	/// <summary>
	/// This is the background's renderer. Update does its layout only while it is visible.
	/// </summary>
	private Renderer CachedRenderer
	{
		get
		{
			if (this.cachedRenderer == null)
			{
				this.cachedRenderer = boardBack.GetComponent<Renderer>();
			}

			return this.cachedRenderer;
		}
	}

	public Transform CachedTransform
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
	/// Distances under 50 give full transparency (0). From 50 to 200 the value is 1 -
	/// cos(dist/200·π/2); for example, 100 gives about 0.29. At 200 or more the coefficient is left
	/// unchanged.
	/// </summary>
	public void Fade(GUIMultiplayerPlayerInfoBoard userBoard)
	{
		var dist = Vector3.Distance(userBoard.CachedTransform.localPosition, this.CachedTransform.localPosition);
		if (dist < 200)
		{
			this.fadeCoeff = dist < 50 ? 0f : 1f - Mathf.Cos(dist / 200f * Mathf.PI * 0.5f);
		}
	}

	private void Update()
	{
		if (CachedRenderer.isVisible)
		{
			Vector2 coutryIconSize = countryBack.GetBounds().size;
			Vector2 userNameSize = userNameLabel.CurrentMeshBounds.size;

			// Padding is doubled on retina displays.
			float fixedSpaceXCached = fixedSpaceX * (tk2dSystem.IsRetina ? 2f : 1f);
			float fixedSpaceYCached = fixedSpaceY * (tk2dSystem.IsRetina ? 2f : 1f);

			// Example: a flag 30 wide, a name 100 wide and padding 10 give a width of 30 + 100 +
			// 20 = 150. The height is the taller of the two items plus twice the vertical padding.
			Vector2 sunSize = new Vector2(coutryIconSize.x + userNameSize.x + fixedSpaceXCached * 2f, Mathf.Max(coutryIconSize.y, userNameSize.y) + fixedSpaceYCached * 2f);
			boardBack.dimensions = sunSize * 1f;

			// The flag is centred just after the left padding. The label starts at -width/2 + flag
			// width + padding, which is -75 + 30 + 10 = -35 in the example above.
			countryBack.CachedTransform.localPosition = new Vector3(-sunSize.x * 0.5f + fixedSpaceXCached + coutryIconSize.x * 0.5f, 0f);
			userNameLabel.CachedTransform.localPosition = new Vector3(-sunSize.x * 0.5f + coutryIconSize.x + fixedSpaceXCached, 0f);
		
			// Colours are reassigned only when the coefficient has changed since the last applied
			// value.
			if (prevCoeff != fadeCoeff)
			{
				prevCoeff = fadeCoeff;
				boardBack.color = new Color(1f, 1f, 1f, fadeCoeff);
				userNameLabel.color = new Color(1f, 1f, 1f, fadeCoeff);
				country.color = new Color(1f, 1f, 1f, fadeCoeff);
				countryBack.color = new Color(1f, 1f, 1f, fadeCoeff);
			}
		}
	}
	#endregion

	#region Methods
	public void SetUser(string userName, string countryID, bool isCurrentUser = false)
	{
		userSprite.gameObject.SetActive(isCurrentUser);
		boardBack.gameObject.SetActive(!isCurrentUser);

		userNameLabel.text = userName;
		country.SetSprite(GetCountryIconName(countryID));
		isCurrent = isCurrentUser;
		if (isCurrentUser)
		{
			boardBack.SetSprite(currentPlayerSprite);
		}
		else
		{
			boardBack.SetSprite(opponentPlayerSprite);
		}
	}
	#endregion

	#region Utility methods
	/// <summary>
	/// The icon name is the flag ID unchanged, built through the reused StringBuilder.
	/// </summary>
	private string GetCountryIconName(string flagID)
	{
		StuffUtility.Clear(sb);
		sb.Append(flagID);
		return sb.ToString();
	}
	#endregion
}
