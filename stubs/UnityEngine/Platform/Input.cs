// Stand-in for the Unity engine (UnityEngine): Input (touches, mouse, keys, acceleration), set by the start through the stand-in hooks below. Not Unity's code; written from the game's calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { A = 97, D = 100, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		const int Mouse0 = 323;
		static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>(), release = new HashSet<int>();
		static Touch[] current = new Touch[0];

		public static Vector3 acceleration { get; private set; }
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static bool GetKey(KeyCode key) { return held.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains((int)key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains((int)key); }
		public static bool GetMouseButton(int button) { return held.Contains(Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(Mouse0 + button); }

		// stand-in hooks for the start and tests
		public static void SetAcceleration(Vector3 value) { acceleration = value; }
		public static void SetMousePosition(Vector3 value) { mousePosition = value; }
		public static void SetKey(KeyCode key, bool pressed) { Set((int)key, pressed); }
		public static void SetMouseButton(int button, bool pressed) { Set(Mouse0 + button, pressed); }
		// touches as they stand this frame; EndFrame turns Began/Moved into Stationary and drops Ended/Canceled
		public static void SetTouches(params Touch[] value) { current = value ?? new Touch[0]; }

		// down this frame, up the next
		public static void PressKey(KeyCode key)
		{
			Set((int)key, true);
			release.Add((int)key);
		}

		// the start calls this after each frame
		public static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (int code in release)
				Set(code, false);
			release.Clear();
			current = current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = default(Vector2); return t; }).ToArray();
		}

		public static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			release.Clear();
			current = new Touch[0];
			acceleration = mousePosition = default(Vector3);
		}

		static void Set(int code, bool pressed)
		{
			if (pressed == held.Contains(code))
				return;
			(pressed ? down : up).Add(code);
			if (pressed)
				held.Add(code);
			else
				held.Remove(code);
		}
	}
}
