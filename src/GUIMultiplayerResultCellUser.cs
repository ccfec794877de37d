/*
 * Specialises the result row for the local player by adding a rating counter, a league progress
 * bar and the rank-up reward flow. The expected order is SetRating, then AddRating(). SetRating
 * records oldRating and newRating from the current rating plus the place reward, and primes the
 * counter and the bar. AddRating() then reports and displays the gained points and advances the
 * bar. When the bar reports it is filled in a Record game, the row sends the place to the
 * Recorder. It then either plays a rank-up effect and opens the reward popup, plays it and raises
 * OnOpenChest, or finishes directly.
 */
using System.Collections;
using UnityEngine;
using System;
using Spine;


public class GUIMultiplayerResultCellUser : GUIMultiplayerResultCellBase
{
    [SerializeField]
    private GUILeagueProgressBar leagueProgressBar;
    [SerializeField]
    private GUIDynamicCounter rating;
    [SerializeField]
    private tk2dTextMesh addingRating;
    [SerializeField]
    private GUIControl addingRatingControl;
    [SerializeField]
    private tk2dSprite leagueCupSprite;
    [SerializeField]
    private tk2dSprite leagueKeySprite;
    [SerializeField]
    private GUIControl leagueControl;
    [SerializeField]
    private Transform leagueTransform;
    [SerializeField]
    private ParticleSystem newRankParticleSystemPrefab;

    /// <summary>
    /// Raised when this row's sequence is over, either after the reward popup opens or directly
    /// when no reward applies.
    /// </summary>
    public event System.Action OnShownFinished;
    /// <summary>
    /// Static, so listeners hear it from any row; it passes the row that reached the delta-reward
    /// branch.
    /// </summary>
    public static event Action<GUIMultiplayerResultCellUser> OnOpenChest;

    /// <summary>
    /// Set by SetRating and read by AddRating() and the filled handler. If SetRating cannot find
    /// the player entry or the network user, both keep their previous values, which are 0 at first.
    /// </summary>
    private int newRating;
    private int oldRating;

    private void Awake()
    {
        // Subscribed for the component's lifetime and removed in OnDestroy, so a destroyed row
        // stops receiving bar callbacks.
        leagueProgressBar.OnProgressBarFilled += LeagueProgressBar_OnProgressBarFilled;
    }

    private void OnDestroy()
    {
        leagueProgressBar.OnProgressBarFilled -= LeagueProgressBar_OnProgressBarFilled;
    }

    public override void Hide()
    {
        base.Hide();
    }

    protected override void SetUserResult(ResultPlace price, string country, string userName)
    {
        // The displayed name is always the literal "YOU"; place and country pass through
        // unchanged.
        base.SetUserResult(price, country, "YOU");
    }

    public void AddRating(int addRating)
    {
        // The delta is reported to the reward manager before it is shown; the label prefixes a
        // plus sign, so 20 is shown as "+20".
        SingletonMonoBehaviour<LeagueProgressRewardManager>.Instance.AddDeltaRating(addRating);
        addingRating.text = "+" + addRating.ToString();
        addingRatingControl.Show();
    }

    public void SetRating()
    {
        MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
        // The local player is the entry whose connectionID matches room.CurrentID; Find returns
        // null when there is none.
        MultiplayerUserInformation userInformation = room.PlayersInformations.Find(inf => inf.connectionID == room.CurrentID);
        if (userInformation != null)
        { 

            NetworkUser networkUser = NetworkUserManager.Instance.CurrentNetworkUser;                     
            if (networkUser != null)
            {
               oldRating = networkUser.Rating;
               // The new rating is the current rating plus the reward for the finishing place. For
               // example, rating 100 with place 2 and RewardSecondPlace 20 gives 120.
               newRating = networkUser.Rating + GetReward(userInformation.place);

               var leaguesInfo = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.NetworkLeaguesInfos; 
               if (leaguesInfo != null)
               {
                    // When the rank for the new rating is at or beyond the number of leagues, the
                    // key sprite replaces the cup. For example, with 5 leagues, rank 5 shows the
                    // key.
                    if (leaguesInfo.Length <= SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetRank(newRating))
                    {
                        StuffUtility.SetObjectActive(leagueKeySprite.gameObject, true);
                        StuffUtility.SetObjectActive(leagueCupSprite.gameObject, false);

                    }   
                    else
                    {
                        StuffUtility.SetObjectActive(leagueKeySprite.gameObject, false);
                        StuffUtility.SetObjectActive(leagueCupSprite.gameObject, true);                                             
                    }        
                }
            }      
        }        
        // The counter starts at the old rating with negatives clamped up to 0, so a rating of -10
        // displays as 0.
        rating.SetValue(Mathf.Clamp(oldRating,0,Int32.MaxValue), true);                
        // The bar receives both endpoints so it can later move from the old rating to the new one.
        leagueProgressBar.Initialize(oldRating, newRating);
    }

    public void AddRating()
    {
        MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
        MultiplayerUserInformation userInformation = room.PlayersInformations.Find(inf => inf.connectionID == room.CurrentID);
        if (userInformation != null)
        {            
            // The reward is derived from the place exactly as in SetRating, so the "+N" label
            // matches newRating - oldRating whenever both lookups succeed.
            AddRating(GetReward(userInformation.place));
        }
        rating.SetValue(Mathf.Clamp(newRating,0,Int32.MaxValue));

        // Advances the bar by the same difference that SetRating prepared.
        leagueProgressBar.AddRating(newRating - oldRating);        
    }

    protected override IEnumerator ShowAfterDelay(float delay, System.Action<GUIControl> callback)
    {
        // Yielding the base enumerator runs it as a nested coroutine, so the delay and the
        // scale-in call finish before the lines below run.
        yield return base.ShowAfterDelay(delay, callback);

        // The gain label and the league panel start hidden; AddRating and the filled handler show
        // them later.
        addingRatingControl.HideImmediately();        
        leagueControl.HideImmediately();

        switch (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType)
        {
            // WiFi and Tutorial games hide the league section entirely, Record keeps it, and any
            // other type leaves it as it was.
            case MultiplayerType.WiFi:
            case MultiplayerType.Tutorial:
                leagueTransform.gameObject.SetActive(false);       
                break;
            case MultiplayerType.Record:        
                break;
        }        
    }

    /// <summary>
    /// Expects a 1-based place from 1 to 4; any other value earns a reward of 0.
    /// </summary>
    private int GetReward(int place)
    {
        MultiplayerGameManager manager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
        switch (place)
        {
            case 1: return manager.RewardFirstPlace;
            case 2: return manager.RewardSecondPlace;
            case 3: return manager.RewardThirdPlace;
            case 4: return manager.RewardFourthPlace;
            default: return 0;
        }       
    }


    /// <summary>
    /// Input was disabled by the filled handler. It is re-enabled one second after the reward popup
    /// opens, and then listeners are told the sequence has finished.
    /// </summary>
    private IEnumerator ShowPopupAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        SingletonMonoBehaviour<LeagueProgressRewardManager>.Instance.OpenReward();
        GUIManager.InputEnableAfterDelay(1f, this);

        if (this.OnShownFinished != null)
            this.OnShownFinished();
    }

    /// <summary>
    /// After the realtime delay, hands this row to any OnOpenChest listeners.
    /// </summary>
    private IEnumerator ShowOpenChestAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        if (OnOpenChest != null)
            OnOpenChest(this);
    }

    private void LeagueProgressBar_OnProgressBarFilled()
    {
        MultiplayerType type = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType;

        // Only Record games react to the bar filling; other types do nothing here.
        if (type == MultiplayerType.Record)
        {
            MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
            MultiplayerUserInformation userInformation = room.GetUserInformation(room.CurrentID);
            if (userInformation != null && SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Record)
            {
                SingletonMonoBehaviour<Recorder>.Instance.SendPlace(userInformation.place);
            }

            // The full reward check takes priority over the delta reward. Both checks judge the
            // move from oldRating to newRating.
            if (SingletonMonoBehaviour<LeagueProgressRewardManager>.Instance.CheckIfRewardAvailable(oldRating, newRating))
            {
                // Input stays disabled until ShowPopupAfterDelay re-enables it.
                GUIManager.InputDisable(this);
                // The effect is parented to the league control and placed at its local origin, so
                // it plays centred on the league badge.
                ParticleSystem particleSystem = Instantiate(newRankParticleSystemPrefab, leagueControl.CachedTransform);
                leagueControl.Show();

                if (particleSystem != null)
                {
                    particleSystem.transform.localPosition = Vector3.zero;
                    particleSystem.Play();
                    // The 3.2 second wait lets the rank-up effect play before the reward popup
                    // opens.
                    StartCoroutine(ShowPopupAfterDelay(3.2f));
                }
            }            
            else if (SingletonMonoBehaviour<LeagueProgressRewardManager>.Instance.CheckIfDeltaRewardAvailable(oldRating, newRating))
            {
                // Delta-reward path: the same effect plays, but input stays enabled, and after the
                // delay OnOpenChest is raised instead of the popup.
                ParticleSystem particleSystem = Instantiate(newRankParticleSystemPrefab, leagueControl.CachedTransform);
                leagueControl.Show();

                if (particleSystem != null)
                {
                    particleSystem.transform.localPosition = Vector3.zero;
                    particleSystem.Play();
                    StartCoroutine(ShowOpenChestAfterDelay(3.2f));
                }
            }
            else
            {
                // No reward: if the pending proposal is PurchaseCoins, the ad result is shown
                // first, then listeners are told the row has finished.
                var proposalType = SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup;
                if (proposalType == ProposalPopupType.PurchaseCoins)
                    SingletonMonoBehaviour<ProposalManager>.Instance.ShowADResult();

                if (this.OnShownFinished != null)
                    this.OnShownFinished();
            }
        }
    }
}
