// Stand-in for 2D Toolkit (tk2d): the pixel-perfect camera (zoom and screen extents from UnityEngine.Screen) and the
// company's tk2dSystem.IsRetina. Not 2D Toolkit's code; written from the game's calls.
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraSettings
{
	public float orthographicPixelsPerMeter = 100f;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	[SerializeField] tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
	[SerializeField] float zoomFactor = 1f;

	public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }

	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}

	public Camera ScreenCamera { get { return GetComponent<Camera>() ?? gameObject.AddComponent<Camera>(); } }

	// the visible rect in the camera's local units, origin at the lower left corner
	public Rect ScreenExtents
	{
		get
		{
			float unitsPerPixel = 1f / (cameraSettings.orthographicPixelsPerMeter * zoomFactor);
			return new Rect(0f, 0f, Screen.width * unitsPerPixel, Screen.height * unitsPerPixel);
		}
	}
}

// company addition: true when the 2x (retina) sprite sets are in use, i.e. the screen's short side has 640 pixels or more
public static class tk2dSystem
{
	public static bool IsRetina { get { return Math.Min(Screen.width, Screen.height) >= 640; } }
}
