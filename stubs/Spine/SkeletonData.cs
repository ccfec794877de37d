// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton data, skeletons, animations and events. Not Spine's code; written from the game's calls.
// A skeleton is a blank placeholder: every animation or event name asked for exists (made on first ask, kept per SkeletonData).
using System.Collections.Generic;

namespace Spine
{
	public class SkeletonData
	{
		internal bool blank = true;
		internal readonly List<Animation> animations = new List<Animation>();
		internal readonly List<EventData> events = new List<EventData>();

		public Animation FindAnimation(string animationName)
		{
			if (string.IsNullOrEmpty(animationName)) return null;
			var a = animations.Find(x => x.Name == animationName);
			if (a == null) animations.Add(a = new Animation(animationName, this));
			return a;
		}

		public EventData FindEvent(string eventDataName)
		{
			if (string.IsNullOrEmpty(eventDataName)) return null;
			var e = events.Find(x => x.Name == eventDataName);
			if (e == null) events.Add(e = new EventData(eventDataName));
			return e;
		}
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data) { Data = data; }

		public SkeletonData Data { get; }

		public void SetToSetupPose() { }
	}

	public class Animation
	{
		readonly SkeletonData data;
		internal List<Event> keys;

		internal Animation(string name, SkeletonData data)
		{
			Name = name;
			this.data = data;
			if (!data.blank) keys = new List<Event>();
		}

		public string Name { get; }
		public float Duration { get; set; } = 1;

		// Keyed events (from the skeleton's JSON); a blank skeleton's animation raises, at its end, every event looked up on its data so far.
		internal List<Event> Keys() { return keys ?? data.events.ConvertAll(d => new Event(Duration, d)); }
	}

	public class EventData
	{
		public EventData(string name) { Name = name; }

		public string Name { get; }
	}

	public class Event
	{
		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}

		public EventData Data { get; }
		public float Time { get; }

		public override string ToString() { return Data.Name; }
	}
}
