// Stand-in for the Spine runtime (Spine, Spine.Unity): SkeletonDataAsset, AtlasAsset and the inspector attributes. Not Spine's code; written from the game's calls.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Spine.Unity
{
	// One SkeletonData per asset until Reset. Blank unless skeletonJSON is set: then it is read as a Spine skeleton JSON, of which only
	// "animations" count (each animation's duration is its last keyed "time"; its "events" keys are raised at their times).
	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];
		public TextAsset skeletonJSON;
		SkeletonData data;

		public void Reset() { data = null; }

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (data != null) return data;
			data = new SkeletonData();
			if (skeletonJSON == null) return data;
			data.blank = false;
			var animations = JObject.Parse(skeletonJSON.text)["animations"] as JObject;
			foreach (var p in animations?.Properties() ?? Enumerable.Empty<JProperty>())
			{
				var a = data.FindAnimation(p.Name);
				a.Duration = p.Value.SelectTokens("$..time").OfType<JValue>().Select(t => (float)t).DefaultIfEmpty().Max();
				var keys = (p.Value["events"] as JArray) ?? new JArray();
				a.keys = keys.Select(k => new Event((float?)k["time"] ?? 0, data.FindEvent((string)k["name"]))).OrderBy(e => e.Time).ToList();
			}
			return data;
		}
	}

	public class AtlasAsset : ScriptableObject
	{
		public void Reset() { }
	}

	public class SpineAnimationAttribute : PropertyAttribute
	{
		public string dataField;

		public SpineAnimationAttribute(string startsWith = "", string dataField = "", bool includeNone = true) { this.dataField = dataField; }
	}

	public class SpineEventAttribute : PropertyAttribute
	{
		public string dataField;

		public SpineEventAttribute(string startsWith = "", string dataField = "") { this.dataField = dataField; }
	}
}
