// The skeletons' part of the scene: the data their art gives them (each event keyed in the animation the code waits for it in,
// the roulette's in its `spin`; the Settings screen's two tumblers on one tumbler art), and the GUI's skeletons running in unscaled time as the GUI does.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Spine.Unity;
using UnityEngine;

namespace HappyRacingStart
{
	public static partial class Scene
	{
		// An animation field and, in their order in it, the event fields that the code waits for while that animation plays.
		private static readonly Dictionary<string, string[]> spineAnimationEvents = new Dictionary<string, string[]>
		{
			{ "nameAnimationAppear", new[] { "nameEventAppearEnd" } },
			{ "nameAnimationUnlock", new[] { "nameEventUnlockStart", "nameEventUnlockEnd" } },
			{ "nameAnimationOpen", new[] { "nameEventOpenJumpStart", "nameEventOpenStartOpen", "nameEventOpenEndOpen" } },
			{ "nameAnimatioOneStar", new[] { "nameEventStarFirst", "nameEventStarsEnded" } },
			{ "nameAnimationTwoStars", new[] { "nameEventStarFirst", "nameEventStarSecond", "nameEventStarsEnded" } },
			{ "nameAnimationThreeStars", new[] { "nameEventStarFirst", "nameEventStarSecond", "nameEventStarThird", "nameEventStarsEnded" } },
			{ "tumblerTurnOn", new[] { "nameEventTurnOnMusic", "nameEventTurnOnSounds" } },
			{ "tumblerTurnOff", new[] { "nameEventTurnOffMusic", "nameEventTurnOffSounds" } }
		};

		private static void SetUpSkeletons(GameObject prefab)
		{
			foreach (Component component in prefab.GetComponentsInChildren<Component>(true))
			{
				if (component is SettingsScreenNew)
				{
					((SkeletonAnimation)Get(component, "soundsTumblerAnimation")).skeletonDataAsset = ((SkeletonAnimation)Get(component, "musicTumblerAnimation")).skeletonDataAsset;
				}
				JObject animations = new JObject();
				SkeletonAnimation skeleton = null;
				foreach (FieldInfo field in SerializedFields(component.GetType()).Where(field => spineAnimationEvents.ContainsKey(field.Name) && field.IsDefined(typeof(SpineAnimationAttribute), false)))
				{
					skeleton = (SkeletonAnimation)Get(component, field.GetCustomAttribute<SpineAnimationAttribute>().dataField);
					string[] events = spineAnimationEvents[field.Name];
					animations[(string)field.GetValue(component)] = Keyed(events.Select(name => (string)Get(component, name)).ToArray());
				}
				if (component is RoulettePopup)
				{
					skeleton = (SkeletonAnimation)Get(component, "rouletteAnimation");
					animations["spin"] = Keyed("Switch_Sound", "Fade_Start", "Effects_Start", "Item_Switch", "Spin_End");
				}
				if (skeleton != null && skeleton.skeletonDataAsset != null && skeleton.skeletonDataAsset.skeletonJSON == null)
				{
					skeleton.skeletonDataAsset.skeletonJSON = new TextAsset(new JObject { ["animations"] = animations }.ToString());
					skeleton.skeletonDataAsset.Reset();
				}
			}
			if (prefab.GetComponent<GUIManager>() != null)
			{
				UnscaledSkeletons(prefab, new HashSet<GameObject>());
			}
		}

		// An animation's events, keyed in their order over its one second.
		private static JObject Keyed(params string[] events)
		{
			return new JObject { ["events"] = new JArray(events.Select((name, i) => new JObject { ["time"] = (i + 1f) / events.Length, ["name"] = name })) };
		}

		// Every skeleton the GUI holds, in its objects and the templates and prefabs they refer to, goes on while the game is paused.
		private static void UnscaledSkeletons(GameObject gameObject, HashSet<GameObject> seen)
		{
			if (gameObject == null || !seen.Add(gameObject))
			{
				return;
			}
			foreach (Component component in gameObject.GetComponentsInChildren<Component>(true))
			{
				if (component is SkeletonAnimation skeleton)
				{
					skeleton.unscaledTime = true;
				}
				foreach (object value in SerializedFields(component.GetType()).Select(field => field.GetValue(component)))
				{
					foreach (UnityEngine.Object reference in value as IEnumerable<UnityEngine.Object> ?? new[] { value as UnityEngine.Object })
					{
						UnscaledSkeletons(reference as GameObject ?? (reference as Component)?.gameObject, seen);
					}
				}
			}
		}
	}
}
