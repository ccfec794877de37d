// Stand-in for the Spine runtime (Spine, Spine.Unity): AnimationState (tracks, queue, Event/Complete/End with the pre-3.5 signatures), TrackEntry, AnimationStateData. Not Spine's code; written from the game's calls.
using System;
using System.Collections.Generic;

namespace Spine
{
	public delegate void StartEndDelegate(AnimationState state, int trackIndex);
	public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

	public class TrackEntry
	{
		internal TrackEntry next;
		internal float delay, last = -1;
		internal bool completed;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation ?? throw new ArgumentNullException(nameof(animation));
			Loop = loop;
		}

		public Animation Animation { get; }
		public bool Loop { get; }
		public float Time { get; internal set; }
	}

	public class AnimationStateData
	{
		readonly Dictionary<(string, string), float> mixes = new Dictionary<(string, string), float>();

		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }

		public SkeletonData SkeletonData { get; }

		public void SetMix(string fromName, string toName, float duration) { mixes[(fromName, toName)] = duration; }

		internal float GetMix(Animation from, Animation to)
		{
			float d;
			return mixes.TryGetValue((from.Name, to.Name), out d) ? d : 0;
		}
	}

	// Time goes on only through Update. A track's animation raises its events and Complete each time it reaches its end
	// (every loop when looping); a queued entry takes over once the current one has played its delay (End is raised);
	// a finished non-looping entry with nothing queued is cleared on the next update (End is raised).
	public class AnimationState
	{
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data) { Data = data; }

		public AnimationStateData Data { get; }

		public event EventDelegate Event;
		public event CompleteDelegate Complete;
		public event StartEndDelegate End;

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var entry = new TrackEntry(animation, loop);
			SetCurrent(trackIndex, entry, 0);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return AddAnimation(trackIndex, Find(animationName), loop, delay); }

		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			var entry = new TrackEntry(animation, loop);
			var last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry, 0);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			entry.delay = delay > 0 ? delay : delay + last.Animation.Duration - Data.GetMix(last.Animation, animation);
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			if (GetCurrent(trackIndex) == null) return;
			tracks[trackIndex] = null;
			End?.Invoke(this, trackIndex);
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				var e = tracks[i];
				if (e == null) continue;
				bool finished = !e.Loop && e.last >= Length(e);
				if (!Step(i, e, delta)) continue;
				if (e.next != null)
				{
					if (e.Time >= e.next.delay) SetCurrent(i, e.next, e.Time - e.next.delay);
				}
				else if (finished) ClearTrack(i);
			}
		}

		Animation Find(string name)
		{
			return Data.SkeletonData.FindAnimation(name) ?? throw new ArgumentException("Animation not found: " + name, nameof(name));
		}

		void SetCurrent(int i, TrackEntry entry, float time)
		{
			ClearTrack(i);
			while (tracks.Count <= i) tracks.Add(null);
			entry.Time = time;
			tracks[i] = entry;
		}

		static float Length(TrackEntry e) { return Math.Max(e.Animation.Duration, 1e-3f); }

		// Advances one entry; false when a listener replaced or cleared it.
		bool Step(int i, TrackEntry e, float delta)
		{
			float last = e.last, now = e.Time + delta, len = Length(e);
			e.Time = e.last = now;
			int n = e.Loop && last > 0 ? (int)(last / len) : 0;
			for (int guard = 0; guard < 100; guard++, n++)
			{
				float start = n * len, lo = last - start, hi = Math.Min(now, start + len) - start;
				foreach (var ev in e.Animation.Keys())
				{
					if (ev.Time <= lo || ev.Time > hi) continue;
					Event?.Invoke(this, i, ev);
					if (GetCurrent(i) != e) return false;
				}
				if (now < start + len || last >= start + len) break;
				e.completed = true;
				Complete?.Invoke(this, i, n + 1);
				if (GetCurrent(i) != e) return false;
				if (!e.Loop) break;
			}
			return true;
		}
	}
}
