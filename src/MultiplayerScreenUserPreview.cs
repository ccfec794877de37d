/*
 * Shows one lobby player's slot: a ready icon, a name label and a character model copied from the
 * GUIManager.GUICharacters prototypes. SetUserCharacter destroys the previous model before asking
 * the virtual SetUserCharacterAnimation for a new one. Subclasses override that method to change
 * placement, for example the opponent preview flips the model. currentCharacter holds the spawned
 * model, and RemoveCharatcer and subclasses use it to clean up.
 */
using UnityEngine;

public class MultiplayerScreenUserPreview : MonoBehaviour
{
    [SerializeField] protected tk2dSprite userIcon;
    [SerializeField] protected tk2dTextMesh userNameLabel;
    [SerializeField] GUIControl readyIconControl;
    [SerializeField] protected Transform characterTransform;

    protected GUICharacter currentCharacter;

    public void SetReady(bool result)
    {
        if(result)
        {
            readyIconControl.Show();
        }
        else
        {
            readyIconControl.Hide();
        }
    }

    /// <summary>
    /// A null or empty name is ignored, so the label keeps its previous text.
    /// </summary>
    public void SetUserName(string userNickName)
    {
        if (!string.IsNullOrEmpty(userNickName))
        {
            userNameLabel.text = userNickName;
        }
    }

    public void RemoveCharatcer()
    {
        if (currentCharacter != null)
        {
            Destroy(currentCharacter.gameObject);
            currentCharacter = null;
        }
    }

    /// <summary>
    /// An empty ID leaves the current model in place rather than removing it.
    /// </summary>
    public void SetUserCharacter(string characterID)
    {
        if(!string.IsNullOrEmpty(characterID))
        {
            RemoveCharatcer();
            currentCharacter = SetUserCharacterAnimation(characterID);
        }
    }

    protected virtual GUICharacter SetUserCharacterAnimation(string characterID)
    {
        return CreateCharacterAnimation(characterID, characterTransform);
    }

    /// <summary>
    /// Finds the prototype whose CharacterID matches and instantiates a copy under parentTransform.
    /// The copy gets local origin, scale 0.9 and zero rotation, then starts its long idle. Returns
    /// null if the ID is empty, the parent is null or no prototype matches; in that case
    /// currentCharacter in SetUserCharacter becomes null.
    /// </summary>
    protected GUICharacter CreateCharacterAnimation(string characterID, Transform parentTransform, bool isFlip = false)
    {
        if (!string.IsNullOrEmpty(characterID))
        {
            if (parentTransform != null)
            {
                string currentCharacterID = !string.IsNullOrEmpty(characterID) ? characterID : CharacterManager.Instance.CurrentCharacterID;
                GUICharacter guiCharacterCurrent = GUIManager.GUICharacters.Find(obj => obj.CharacterID == currentCharacterID);
                if (guiCharacterCurrent != null)
                {
                    GUICharacter guiCharacterDisplay = Instantiate(guiCharacterCurrent);
                    // Assigning Transform.parent keeps the world transform, so local position,
                    // scale and rotation must be reset afterwards.
                    guiCharacterDisplay.CachedTransform.parent = parentTransform;
                    guiCharacterDisplay.CachedTransform.localPosition = Vector3.zero;
                    guiCharacterDisplay.CachedTransform.localScale = Vector3.one * 0.9f;
                    guiCharacterDisplay.CachedTransform.localEulerAngles = Vector3.zero;
                    guiCharacterDisplay.PlayIdleLong();
                    // The flip is applied after the rotation reset, otherwise the reset would undo
                    // it.
                    if(isFlip)
					{
                        guiCharacterDisplay.CachedTransform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                    }
                    return guiCharacterDisplay;
                }
            }
        }

        return null;
    }
}
