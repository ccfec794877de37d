/*
 * Animates a league progress bar from an old rating toward a new one, and wraps to an empty bar
 * when the gain passes into the next rank. Initialize sets the starting fill from where the rating
 * sits between the current and next rank thresholds. AddRating sets the target fill and stores any
 * amount above 1. Update moves the fill each frame and raises OnProgressBarFilled when it reaches
 * the final target. Initialize must run before AddRating, because AddRating divides by the rank
 * span that Initialize records.
 */
using UnityEngine;
using System;


public class GUILeagueProgressBar : MonoBehaviour
{
    [SerializeField]
    private tk2dProgressBar progressBar;

    public event Action OnProgressBarFilled;

    private bool isValueChanged;
    /// <summary>
    /// Fill added per second. At 1.33 an empty-to-full bar takes about 0.75 seconds.
    /// </summary>
    private const float FILLING_SPEED = 1.33f; 
    private float minFill = 0.01f;
    private float maxFill = 0.99f;
    private float newFillAmount;
    private bool isNewRankReach;
    private float currentRankRating;
    private float ratingForNextLeague;     
    
    private int currentRating;
    private int oldRaiting;
    private int deltaRating;    
    private int newRating;
    private float nextFillAmount;

    private void Update()
    {
        if (isValueChanged)
        {
            if (progressBar.fillAmount < newFillAmount)
            {
                // The step is not clamped, so the fill can go past the target by up to one frame's
                // step before the else branch runs.
                progressBar.fillAmount += FILLING_SPEED * Time.deltaTime;
            }
            else
            {
                // When a wrap is pending, the bar restarts from 0 and animates to the stored
                // overflow. isValueChanged stays true, so the next frames carry on without a new
                // AddRating call.
                if (isNewRankReach)
                {
                    isNewRankReach = false;
                    isValueChanged = true;

                    progressBar.fillAmount = 0;
                    newFillAmount = nextFillAmount;
                }
                else
                {

                    isValueChanged = false;
                    if (OnProgressBarFilled != null)
                        OnProgressBarFilled();
                }
            }
        }
    }

    public void Initialize(int oldRaiting, int newRating)
    {
        this.oldRaiting = oldRaiting;
        this.newRating = newRating;
        currentRankRating = MultiplayerGameManager.Instance.GetCurrentRankRating(oldRaiting);
        ratingForNextLeague = MultiplayerGameManager.Instance.GetNextRankRating(oldRaiting);

        // A next-rank rating of 0 is treated as having no further rank, and the bar is shown
        // almost full at 0.99.
        if (ratingForNextLeague == 0)
        {
            progressBar.fillAmount = maxFill;
        }
        else
        {
            // Example: a current rank at 1000, the next at 1500 and an old rating of 1250 give
            // (1250 - 1000) / 500 = 0.5.
            float fillAmount = ((float)oldRaiting - currentRankRating) / (ratingForNextLeague - currentRankRating);
            progressBar.fillAmount = fillAmount;
        }            
    }

    public void AddRating(int additionalRating)
    {
        isValueChanged = true;                                 
        // Example: a fill of 0.5, a span of 500 and 300 added rating give a target of 1.1. The
        // check below turns that into a target of 1 and a carry-over of 0.1 after the wrap.
        newFillAmount = progressBar.fillAmount + ((float)additionalRating / (ratingForNextLeague - currentRankRating));

        if (newFillAmount > 1)
        {
            nextFillAmount = (newFillAmount - 1);
            newFillAmount = 1;
            isNewRankReach = true;
        }
    }
}
