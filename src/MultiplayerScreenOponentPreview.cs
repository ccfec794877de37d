/*
 * Controls the opponent's slot in the multiplayer lobby. It switches between a waiting state
 * (waiting control, animated waiting label and a Spine animation) and the opponent's info panel.
 * Each switch hides one panel before showing the other. The opponent's character is rotated 180
 * degrees about Y, unlike the local player's.
 */
using UnityEngine;

public class MultiplayerScreenOponentPreview : MultiplayerScreenUserPreview
{
    [SerializeField] GUIWaitingLabel waitingLabel;
    [SerializeField] GUIControl userInfoControl;
    [SerializeField] GUIControl waitingControl;
    [SerializeField] Spine.Unity.SkeletonAnimation waitingAnimation;

    /// <summary>
    /// Starts true, so WaitOponent does nothing until StopWaiting has run once. The flag makes
    /// repeated calls to either method harmless.
    /// </summary>
    bool isWaiting = true;

	private void OnEnable()
	{
        waitingLabel.SetWaitingText(LocalisationManager.LocalizedStringOrSource("wating.label"));
    }

	public void WaitOponent()
    {
        if(!isWaiting)
        {
            isWaiting = true;
            ShowWaiting(false);
            waitingControl.Show();
            userInfoControl.Hide();
            waitingLabel.StartWaiting();
            waitingAnimation.gameObject.SetActive(isWaiting);           

            // The opponent's model is destroyed when waiting starts, so a later SetUserCharacter
            // call has to create a new one once someone joins.
            if(currentCharacter != null)
            {
                Destroy(currentCharacter.gameObject);
                currentCharacter = null;
            }
        }
    }

    public void StopWaiting()
    {
        if(isWaiting)
        {
            isWaiting = false;
            ShowOponentInfo(false);
            waitingControl.Hide();
            waitingLabel.StopWaiting();
            waitingAnimation.gameObject.SetActive(isWaiting);
        }
    }

    /// <summary>
    /// If the waiting control is visible, the info panel is shown only in Hide's completion
    /// callback, so the two never animate in together. Otherwise it is shown at once. ShowWaiting
    /// works the same way in reverse.
    /// </summary>
    private void ShowOponentInfo(bool immediately)
    {
        if (!waitingControl.IsHidden)
        {
            waitingControl.Hide((obj) =>
            {
                userInfoControl.Show(null, immediately);
            }, immediately);
        }
        else
        {
            userInfoControl.Show(null, immediately);
        }
    }

    private void ShowWaiting(bool immediately)
    {
        if (!userInfoControl.IsHidden)
        {
            userInfoControl.Hide((obj) =>
            {
                waitingControl.Show(null, immediately);
            }, immediately);
        }
        else
        {
            waitingControl.Show(null, immediately);
        }
    }

    /// <summary>
    /// Passes isFlip true, so the opponent's model faces the other way from the local player's
    /// model.
    /// </summary>
    protected override GUICharacter SetUserCharacterAnimation(string characterID)
    {
        return CreateCharacterAnimation(characterID, characterTransform, true);
    }
}
