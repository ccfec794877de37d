using System;
using UnityEngine;

// A trick of the trick table (Resources/Tricks.csv: identifier, class, reward, negative[, class columns...]).
public class Trick
{
	#region Constants
	protected const int IDENTIFIER = 0;
	protected const int TYPE = 1;
	protected const int REWARD = 2;
	protected const int NEGATIVE = 3;
	#endregion

	#region Variables
	public TrickIdentifier identifier;
	protected float reward;

	private bool isCompleted;
	private bool isFailed;
	private bool isStarted;
	#endregion

	#region Events
	public event Action<Trick> OnStarted;
	#endregion

	#region Properties
	public virtual float Reward { get { return reward; } }
	public virtual bool IsCompleted { get { return isCompleted; } set { isCompleted = value; } }
	public bool IsFailed { get { return isFailed; } set { isFailed = value; } }
	#endregion

	#region Public methods
	// Makes the trick of a table row, or null if the row is not a trick.
	public static Trick Create(string[] trickInfo)
	{
		Type type = trickInfo != null && trickInfo.Length > TYPE ? Type.GetType(trickInfo[TYPE].Trim()) : null;
		if (type == null || !typeof(Trick).IsAssignableFrom(type))
		{
			return null;
		}
		Trick trick = (Trick)Activator.CreateInstance(type);
		return trick.Initialize(trickInfo) ? trick : null;
	}

	// Ends a running trick: completed if it may be, else failed.
	public virtual void Stop()
	{
		IsCompleted = true;
		if (!IsCompleted)
		{
			IsFailed = true;
		}
	}
	#endregion

	#region Protected methods
	protected void FireOnStart()
	{
		if (!isStarted)
		{
			isStarted = true;
			if (OnStarted != null)
			{
				OnStarted(this);
			}
		}
	}

	protected virtual bool Initialize(string[] trickInfo)
	{
		return trickInfo != null && trickInfo.Length > NEGATIVE
			&& Enum.TryParse(trickInfo[IDENTIFIER].Trim(), out identifier)
			&& float.TryParse(trickInfo[REWARD], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out reward);
	}
	#endregion
}
