using System;
using System.Collections.Generic;

public class Timer
{
	private class TimerEvent
	{
		public string key;
		public float time;
		public Action<Timer> action;
	}

	#region Variables
	private readonly List<TimerEvent> events = new List<TimerEvent>();
	private float duration;
	private bool isLooped;
	private bool isStarted;
	private float currentTime;
	#endregion

	#region Properties
	public float Duration
	{
		get { return duration; }
	}

	public float CurrentTime
	{
		get { return currentTime; }
	}

	public float CurrentT
	{
		get { return duration > 0f ? Math.Min(currentTime / duration, 1f) : 1f; }
	}

	public bool IsStarted
	{
		get { return isStarted; }
	}

	public bool IsFinished
	{
		get { return !isLooped && currentTime >= duration; }
	}
	#endregion

	#region Public functions
	public static Timer Create(float duration, bool isLooped)
	{
		return duration < 0f ? null : new Timer { duration = duration, isLooped = isLooped };
	}

	public void AddEvent(string key, float time, Action<Timer> action)
	{
		events.RemoveAll(e => e.key == key);
		events.Add(new TimerEvent { key = key, time = time, action = action });
		events.Sort((a, b) => a.time.CompareTo(b.time));
	}

	public void RemoveEvent(string key)
	{
		events.RemoveAll(e => e.key == key);
	}

	// Starts the timer from zero; a started timer goes on.
	public void Start()
	{
		if (!isStarted)
		{
			isStarted = true;
			currentTime = 0f;
		}
	}

	public void Stop()
	{
		isStarted = false;
		currentTime = 0f;
	}

	public void Update(float deltaTime)
	{
		if (!isStarted || IsFinished)
		{
			return;
		}
		float target = currentTime + deltaTime;
		if (isLooped && duration > 0f && target >= duration)
		{
			Advance(duration);
			currentTime = 0f;
			FireBetween(-1f, 0f);
			Advance(target % duration);
		}
		else
		{
			Advance(Math.Min(target, duration));
		}
	}

	// Moves the timer to the given time since its start, looping over its duration.
	public void LoopUpdate(float time)
	{
		if (!isStarted || duration <= 0f)
		{
			return;
		}
		float loopTime = time % duration;
		if (loopTime < currentTime)
		{
			Advance(duration);
			currentTime = 0f;
			FireBetween(-1f, 0f);
		}
		Advance(loopTime);
	}
	#endregion

	#region Private functions
	private void Advance(float time)
	{
		float previous = currentTime;
		currentTime = time;
		FireBetween(previous, time);
	}

	private void FireBetween(float from, float to)
	{
		foreach (TimerEvent timerEvent in events.ToArray())
		{
			if (timerEvent.time > from && timerEvent.time <= to)
			{
				timerEvent.action(this);
			}
		}
	}
	#endregion
}
