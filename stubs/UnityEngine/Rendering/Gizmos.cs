// Stand-in for the Unity engine (UnityEngine): Gizmos and the immediate-mode GUI the game's debug screens call (GUI, GUIUtility, GUISkin, GUIStyle). Not Unity's code; written from the game's calls.
// Nothing is drawn: gizmo calls do nothing, a GUI button is never pressed, settings are kept.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
	}

	public class GUISkin
	{
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
	}
}
