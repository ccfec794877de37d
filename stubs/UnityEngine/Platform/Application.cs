// Stand-in for the Unity engine (UnityEngine): Application, Screen and their enums, for an Android phone in landscape. Not Unity's code; written from the game's calls.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }

	public static class Application
	{
		public static string version { get { return "1.0"; } }
		public static string productName { get { return "HappyRacing"; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		// settable: stand-in hooks for the start and tests
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// the folder named by HAPPYRACING_DATA (default ./userdata), created on demand
		public static string persistentDataPath
		{
			get
			{
				string path = DataFolder;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		internal static string DataFolder
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("HAPPYRACING_DATA");
				return Path.GetFullPath(string.IsNullOrEmpty(env) ? "userdata" : env);
			}
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	public static class Screen
	{
		// settable: stand-in hooks
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}
}
