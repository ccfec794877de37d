// Stand-in for the Unity engine (UnityEngine): Debug, writing one line a call to the console. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message, Object context = null) { Write("", message); }
		public static void LogWarning(object message, Object context = null) { Write("WARNING: ", message); }
		public static void LogError(object message, Object context = null) { Write("ERROR: ", message); }
		public static void LogException(Exception exception, Object context = null) { Write("EXCEPTION: ", exception); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void Assert(bool condition, object message = null)
		{
			if (!condition)
				LogError("Assertion failed" + (message == null ? "" : ": " + message));
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }

		static void Write(string prefix, object message)
		{
			Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
