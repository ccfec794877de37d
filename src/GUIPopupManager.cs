/*
 * Keeps one popup on screen at a time: ShowPopup looks up a prefab by PopupType in a map filled
 * when the game loads, queues it with its callbacks, and ShowPopupsQueue instantiates the next
 * queued prefab under this object only while no popup is flagged as shown. Any popup's static
 * OnHide event clears that flag, destroys the popup if it was the active one and pulls the next
 * entry, so requests made while a popup is up wait their turn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class GUIPopupManager : MonoBehaviour
{
	#region Constants

	#endregion
	#region Variables

	[SerializeField] private List <GUIPopup> popups;


	private GUIPopup activePopup;
	private Transform cachedTransform;
    /// <summary>
    /// Set when an entry is dequeued and cleared by any popup's OnHide; while true, new requests
    /// only wait in the queue.
    /// </summary>
    private bool isPopupShown;
    /// <summary>
    /// Filled only in GameManager_OnGameLoaded; a lookup before that finds no key and the indexer
    /// throws.
    /// </summary>
    private Dictionary <PopupType, GUIPopup> popupByType = new Dictionary<PopupType, GUIPopup>();
	private Queue<GUIPopupInfo> showingPopupsQueue = new Queue<GUIPopupInfo>();
    private Queue<KeyValuePair <GUIPopup, Action <GUIControl>>> popupsQueue = new Queue<KeyValuePair<GUIPopup, Action<GUIControl>>>();

    #endregion
    #region Properties

    public GUIPopup ActivePopup {
		get {
			return activePopup; }
		private set {
			activePopup = value; }
	}

    public Transform CachedTransform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	#endregion Properties

	#region Mono & Events

	private void Awake()
	{
		GameManager.OnGameLoaded += GameManager_OnGameLoaded;
        GUIPopup.OnHide += GUIPopup_OnHide;
	}

	private void OnDestroy()
	{
		GameManager.OnGameLoaded -= GameManager_OnGameLoaded;
        GUIPopup.OnHide -= GUIPopup_OnHide;
    }

    #endregion

    #region Methods

    public void ShowMessagePopup (MessagePopup.MessageType messageType)
    {
        // Sets the message on the prefab itself, so ShowPopup's duplicate check sees this type;
        // the create callback then sets it on the new instance too.
        ReturnPopupWithId<MessagePopup>(PopupType.MessagePopup).SetMessage(messageType);
        ShowPopup(PopupType.MessagePopup, null, (GUIPopup obj) => {
            MessagePopup poup = obj as MessagePopup;

            if (poup != null)
                poup.SetMessage(messageType);
        });
    }

    private void ShowPopupsQueue(Queue<KeyValuePair <GUIPopup, Action <GUIControl>>> queue)
    {
        if (queue.Count > 0 )
        {
            GUIPopup popup = queue.Dequeue().Key;
            if (popup != null)
            {

            }
        }
    }

    private void ShowPopupsQueue(Queue<GUIPopupInfo> queue)
    {
        if (queue.Count > 0 && !isPopupShown)
        {
            isPopupShown = true;
            GUIPopupInfo popup = queue.Dequeue ();

            if (popup.prefab != null)
            {
                if (ActivePopup != null)
                {
                    // When the active popup already has the requested type, the entry is consumed
                    // and nothing new is shown.
                    if (ActivePopup.TypePopup != popup.prefab.TypePopup)
                    {
                        GUIPopup temp = ActivePopup;
                        // Cleared before Hide so that, if Hide raises OnHide, the handler's
                        // equality check does not match temp; the Hide callback destroys it
                        // instead.
                        ActivePopup = null;
                        temp.Hide(delegate (GUIControl obj)
                        {
                            Destroy(temp.gameObject);
                        });
                        ActivePopup = Instantiate(popup.prefab);
                        ActivePopup.name = popup.prefab.name;

                        // Parented under the manager and reset to its origin with unit scale, so
                        // it is laid out relative to this object.
                        ActivePopup.CachedTransform.parent = CachedTransform;
                        ActivePopup.CachedTransform.localPosition = Vector3.zero;
                        ActivePopup.CachedTransform.localScale = Vector3.one;

                        // Runs before Show, letting the caller configure the new instance first.
                        if (popup.onCreatePopupCallback != null)
                            popup.onCreatePopupCallback (ActivePopup);

                        ActivePopup.Show(popup.onFinishCallback);
                    }
                }
                else
                {

                    ActivePopup = null;

                    ActivePopup = Instantiate(popup.prefab);
                    ActivePopup.name = popup.prefab.name;

                    ActivePopup.CachedTransform.parent = CachedTransform;
                    ActivePopup.CachedTransform.localPosition = Vector3.zero;
                    ActivePopup.CachedTransform.localScale = Vector3.one;

                    if (popup.onCreatePopupCallback != null)
                        popup.onCreatePopupCallback (ActivePopup);

                    ActivePopup.Show(popup.onFinishCallback);
                }
           }
        }
    }

    public GUIPopup ShowPopup(PopupType typePopup, Action<GUIControl> onFinished = null, Action <GUIPopup> onCreatePopupCallback = null)
	{

        GUIPopup popup = ReturnPopupWithId(typePopup);

        if (showingPopupsQueue.Count > 0)
        {
            // Peek reads the oldest pending entry; if both it and the requested prefab are message
            // popups with the same message, the request is dropped and null is returned.
            GUIPopupInfo lastPopup = showingPopupsQueue.Peek();
            if (lastPopup != null && lastPopup.prefab != null)
            {
                MessagePopup popup1 = lastPopup.prefab as MessagePopup;
                MessagePopup popup2 = popup as MessagePopup;

                if (popup1 !=null && popup2 != null && lastPopup.message == popup2.Message)
                {
                    return null;
                }
            }
        }

        showingPopupsQueue.Enqueue(new GUIPopupInfo(popup, onFinished, onCreatePopupCallback));

        ShowPopupsQueue(showingPopupsQueue);

        // May still be an earlier popup if this request only joined the queue.
        return ActivePopup;
	}

	public void ClearPopups()
	{
		if (ActivePopup != null)
		{
			ActivePopup.Hide();
		}
    }

    public GUIPopup ReturnPopupWithId (PopupType typePopup)
    {
        return popupByType [typePopup];
    }

    private T ReturnPopupWithId <T> (PopupType typePopup) where T : GUIPopup
    {
        return popupByType[typePopup] as T;
    }

    #endregion

    #region Events

    private void GameManager_OnGameLoaded() 
	{
		foreach (GUIPopup item in popups) {
			// Add throws if two listed popups share a type or if this handler runs twice.
			popupByType.Add(item.TypePopup, item);
		}
    }

    private void GUIPopup_OnHide(GUIPopup popup)
    {
        // OnHide is static, so every popup's hide lands here; only the active one is destroyed,
        // but the shown flag is cleared either way.
        if (ActivePopup == popup)
        {
            Destroy(ActivePopup.gameObject);
            ActivePopup = null;
        }

        isPopupShown = false;
        ShowPopupsQueue(showingPopupsQueue);
    }

    #endregion

}
