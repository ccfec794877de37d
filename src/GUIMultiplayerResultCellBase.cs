/*
 * A result-table row for one multiplayer player: it fills in the place badge, country flag, place
 * number and name, and animates itself into view. A caller first fills the row through
 * SetUserResultFrandRace or SetUserResultQuickRace, which both route to the virtual SetUserResult.
 * It then calls Show, which rescales the row and starts a coroutine that scales it in after a
 * delay. SetResultPrice can later swap the place badge behind a hide/show transition. Both the
 * fill path and the badge swap map a ResultPlace to one of four inspector-assigned sprite names
 * through GetPriceIconName.
 */
using System.Collections;
using Spine;
using UnityEngine;
public class GUIMultiplayerResultCellBase : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite countryIcon;
    [SerializeField]
    protected tk2dSprite placeIcon;
    [SerializeField, SpriteName("placeIcon")]
    protected string goldPlaceSpriteName;
    [SerializeField, SpriteName("placeIcon")]
    protected string silverPlaceSpriteName;
    [SerializeField, SpriteName("placeIcon")]
    protected string brounzePlaceSpriteName;
    [SerializeField, SpriteName("placeIcon")]
    protected string violetPlaceSpriteName;
    [SerializeField]
    private tk2dTextMesh placeLabel;
    [SerializeField]
    private tk2dTextMesh userNameText;
    [SerializeField]
    private GUIControl placeControl;
    [SerializeField]
    private GUIControl scaleControl;
    
    private Transform cachedTransform;
    /// <summary>
    /// Caches the Transform on first read; later reads return the stored reference.
    /// </summary>
    public Transform CachedTransform
    {
        get { return cachedTransform != null ? cachedTransform : cachedTransform = transform; }
    }

    private GUILayoutCell cachedCell;
    /// <summary>
    /// Caches the sibling GUILayoutCell; if none exists, GetComponent yields null and the lookup
    /// repeats on every read.
    /// </summary>
    public GUILayoutCell CachedCell
    {
        get { return cachedCell != null ? cachedCell : cachedCell = this.GetComponent<GUILayoutCell>(); }
    }
    
    private int connectedID;
    public int ConnectedID {
        get {
            return connectedID;
        }
        set {
            connectedID = value;
        }
    }

    public virtual void Show(float delay, System.Action<GUIControl> callback = null)
    {
        // Sets the local scale to the inverse of the global GUI scale, so a GuiScale of 2 gives
        // 0.5 on each axis.
        CachedTransform.localScale = Vector3.one * 1f / GUIManager.GuiScale;
        StartCoroutine(ShowAfterDelay(delay, callback));
    }

    public virtual void Hide()
    {
        scaleControl.HideImmediately();        
    }

    public void SetUserResultFrandRace(ResultPlace price, string country, string userName, bool isWin)
    {   
        // Goes through the virtual SetUserResult so that a subclass override, such as the one that
        // replaces the name, also applies to this entry point.
        SetUserResult(price, country, userName);
    }

    public void SetUserResultQuickRace(ResultPlace price, string country, string userName, int score)
    {   
        SetUserResult(price, country, userName);
    }

    public void SetResultPrice(ResultPlace price)
    {
        string placeIconName = GetPriceIconName(price);
        // If the badge is already hidden, the sprite is swapped and shown at once. Otherwise the
        // hide transition runs first, and the swap and re-show happen in its completion callback,
        // so the new sprite never appears while the old one is still visible.
        if (placeControl.IsHidden)
        {
            placeIcon.SetSprite(placeIconName);
            placeControl.Show();
        }
        else
        {
            placeControl.Hide(c =>
            {
                placeIcon.SetSprite(placeIconName);
                placeControl.Show();
            });
        }
    }

    protected virtual IEnumerator ShowAfterDelay(float delay, System.Action<GUIControl> callback)
    {        
        // WaitForSecondsRealtime ignores Time.timeScale, so the delay still elapses while game
        // time is paused or slowed.
        yield return new WaitForSecondsRealtime(delay);
        // Hiding immediately before Show makes the scale-in start from the hidden state every
        // time, even if the row was visible.
        scaleControl.HideImmediately();
        scaleControl.Show(callback);        
    }

    protected virtual void SetUserResult(ResultPlace price, string country, string userName)
    {
        placeIcon.SetSprite(GetPriceIconName(price));

        string countryIconName = GetCountryIconName(country);
        // The country string is used directly as the sprite name; null or empty leaves the
        // previous flag in place.
        if (!string.IsNullOrEmpty(countryIconName))
            countryIcon.SetSprite(countryIconName);

        // Shows the enum's numeric value plus one, so a place stored as 0 is displayed as "1".
        placeLabel.text = ((int)price + 1).ToString();
        userNameText.text = !string.IsNullOrEmpty(userName) ? userName : string.Empty;
    }

    protected string GetPriceIconName(ResultPlace place)
    {
        switch (place)
        {
            case ResultPlace.Gold: return goldPlaceSpriteName;
            case ResultPlace.Silver: return silverPlaceSpriteName;
            case ResultPlace.Brounze: return brounzePlaceSpriteName;
            case ResultPlace.Violet: return violetPlaceSpriteName;
            // Any place other than the four named ones gives a null sprite name.
            default: return null;
        }
    }

    /// <summary>
    /// Identity mapping: the country value itself is the flag sprite name.
    /// </summary>
    protected string GetCountryIconName(string country)
    {
        return country;
    }
}
