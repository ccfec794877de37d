// The boot scene, built in code as Unity would load it: prefabs registered for Resources.Load, every serialized
// reference a scene would fill given a blank placeholder, then the scene's objects instantiated (Awake runs there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HappyRacingStart
{
	public static class Scene
	{
		public static void Build()
		{
		}

		// A prefab holding one component of the type, its empty references given placeholders.
		public static T Prefab<T>(string name, Action<T> setup = null) where T : Component
		{
			return (T)Prefab(typeof(T), name, component => { if (setup != null) setup((T)component); });
		}

		public static Component Prefab(Type type, string name, Action<Component> setup = null)
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			Component component = type == typeof(Transform) ? prefab.transform : prefab.AddComponent(type);
			if (setup != null)
			{
				setup(component);
			}
			FillPlaceholders(prefab);
			return component;
		}

		// Sets a serialized field, as the inspector would, on the field's declaring class or a base of it.
		public static void Set(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		public static object Get(object target, string field)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					return info.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// Gives each empty serialized reference of the prefab's components a blank object of its type, as a scene would.
		public static void FillPlaceholders(GameObject prefab, int depth = 3)
		{
			if (depth <= 0)
			{
				return;
			}
			foreach (Component component in prefab.GetComponentsInChildren<Component>(true).ToArray())
			{
				for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsNotSerialized && field.GetValue(component) as UnityEngine.Object == null)
						{
							UnityEngine.Object placeholder = Placeholder(field.FieldType, field.Name, component.transform, depth);
							if (placeholder != null)
							{
								field.SetValue(component, placeholder);
							}
						}
					}
				}
			}
		}

		private static UnityEngine.Object Placeholder(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform)))
			{
				GameObject placeholder = EngineHost.CreatePrefab(name);
				placeholder.transform.SetParent(parent, false);
				if (type == typeof(GameObject))
				{
					return placeholder;
				}
				Component component = placeholder.AddComponent(type);
				FillPlaceholders(placeholder, depth - 1);
				return component;
			}
			if (type == typeof(Transform))
			{
				GameObject placeholder = EngineHost.CreatePrefab(name);
				placeholder.transform.SetParent(parent, false);
				return placeholder.transform;
			}
			return null;
		}
	}
}
