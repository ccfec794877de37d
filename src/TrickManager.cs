using System;
using System.Collections.Generic;
using UnityEngine;

// Runs the tricks of the characters: registered by the game rules, rewarded when completed.
public class TrickManager : SingletonMonoBehaviour<TrickManager>
{
	#region Constants
	private const string TRICKS_TABLE = "Tricks";
	#endregion

	#region Variables
	private readonly Dictionary<TrickIdentifier, string[]> tricksInfo = new Dictionary<TrickIdentifier, string[]>();
	private readonly List<KeyValuePair<Character, Trick>> activeTricks = new List<KeyValuePair<Character, Trick>>();
	private readonly List<Trick> completedTricks = new List<Trick>();
	#endregion

	#region Events
	public static event Action<Trick> OnTrickCompleted;
	public static event Action<TrickInterval> OnTrickIntervalStarted;
	#endregion

	#region Properties
	public IEnumerable<Trick> CompletedTricks { get { return completedTricks; } }

	public int CompletedTricksReward
	{
		get
		{
			float reward = 0f;
			for (int i = 0; i < completedTricks.Count; i++)
			{
				reward += completedTricks[i].Reward;
			}
			return Mathf.RoundToInt(reward);
		}
	}
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		TextAsset table = Resources.Load<TextAsset>(TRICKS_TABLE);
		if (table != null)
		{
			foreach (string row in CSVReader.SplitCsvGridByRows(table.text))
			{
				string[] trickInfo = CSVReader.SplitCsvLine(row);
				Trick trick = Trick.Create(trickInfo);
				if (trick != null)
				{
					tricksInfo[trick.identifier] = trickInfo;
				}
			}
		}
		LevelManager.OnClearLevel += ClearTricks;
	}

	protected override void OnDestroy()
	{
		LevelManager.OnClearLevel -= ClearTricks;
		base.OnDestroy();
	}

	private void Update()
	{
		for (int i = activeTricks.Count - 1; i >= 0 && i < activeTricks.Count; i--)
		{
			Trick trick = activeTricks[i].Value;
			TrickTime timeTrick = trick as TrickTime;
			if (timeTrick != null && !trick.IsCompleted && !trick.IsFailed)
			{
				timeTrick.Update(Time.deltaTime);
			}
			CheckTrick(trick);
		}
	}
	#endregion

	#region Public methods
	// Starts the trick for the character, counts it again if it runs; an instant trick completes at once.
	public Trick RegisterTrick(TrickIdentifier identifier, Character character)
	{
		Trick trick = FindTrick(identifier, character);
		if (trick != null)
		{
			TrickCounter counter = trick as TrickCounter;
			if (counter != null)
			{
				counter.AddCount();
				CheckTrick(trick);
			}
			return trick;
		}
		string[] trickInfo;
		if (!tricksInfo.TryGetValue(identifier, out trickInfo) || (trick = Trick.Create(trickInfo)) == null)
		{
			return null;
		}
		if (trick is TrickTime)
		{
			trick.OnStarted += Trick_OnStarted;
			activeTricks.Add(new KeyValuePair<Character, Trick>(character, trick));
		}
		else
		{
			Complete(trick);
		}
		return trick;
	}

	public void StopTrick(TrickIdentifier identifier, Character character)
	{
		Trick trick = FindTrick(identifier, character);
		if (trick != null)
		{
			trick.Stop();
			CheckTrick(trick);
		}
	}

	public void ClearTricks()
	{
		activeTricks.Clear();
		completedTricks.Clear();
	}
	#endregion

	#region Private methods
	private Trick FindTrick(TrickIdentifier identifier, Character character)
	{
		KeyValuePair<Character, Trick> pair = activeTricks.Find(p => p.Key == character && p.Value.identifier == identifier);
		return pair.Value;
	}

	private void CheckTrick(Trick trick)
	{
		if (trick.IsCompleted || trick.IsFailed)
		{
			activeTricks.RemoveAll(p => p.Value == trick);
			if (trick.IsCompleted)
			{
				Complete(trick);
			}
		}
	}

	private void Complete(Trick trick)
	{
		trick.IsCompleted = true;
		completedTricks.Add(trick);
		if (OnTrickCompleted != null)
		{
			OnTrickCompleted(trick);
		}
	}
	#endregion

	#region Handlers
	private void Trick_OnStarted(Trick trick)
	{
		TrickInterval interval = trick as TrickInterval;
		if (interval != null && OnTrickIntervalStarted != null)
		{
			OnTrickIntervalStarted(interval);
		}
	}
	#endregion
}
