using System.Globalization;

// A trick that lasts a time (CSV column 4); negative ones (headless, burning) count down to death.
public class TrickInterval : TrickTime
{
	#region Constants
	protected const int DURATION = 4;
	#endregion

	#region Variables
	public bool isNegative;
	protected float duration;
	#endregion

	#region Properties
	public float Duration { get { return duration; } }
	#endregion

	#region Public methods
	public override void Update(float deltaTime)
	{
		if (timer >= duration)
		{
			IsCompleted = true;
		}
		else
		{
			base.Update(deltaTime);
		}
	}

	// Stopped before its time is out: failed.
	public override void Stop()
	{
		IsFailed = true;
	}
	#endregion

	#region Protected methods
	protected override bool Initialize(string[] trickInfo)
	{
		return trickInfo != null && trickInfo.Length > DURATION && base.Initialize(trickInfo)
			&& bool.TryParse(trickInfo[NEGATIVE].Trim(), out isNegative)
			&& float.TryParse(trickInfo[DURATION], NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
	}
	#endregion
}
