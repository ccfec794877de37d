/*
 * Places a pointer on the edge of the GUI camera's view toward a screen position.
 * UpdatePointerPosition casts a ray across the screen plane from the view's centre, takes the
 * nearest frustum plane it hits, and moves the pointer to that point. The normal of that plane
 * chooses a side, and SetPointerPositionType turns the base and icon to match. Both cameras are
 * fetched once and cached.
 */
using UnityEngine;

public class GUIMultiplayerPlayerPointer : MonoBehaviour
{
	#region Enums
	/// <summary>
	/// None is returned when the hit plane's normal matches no side.
	/// </summary>
	public enum PointerPositionType
	{
		None,
		Left,
		Up,
		Right,
		Bottom
	}
	#endregion

	#region Variables
	[SerializeField]
	private tk2dSprite countrySprite;
	[SerializeField]
	private tk2dSprite iconSprite;
	[SerializeField]
	private Transform baseTransform;

	private CameraController cachedCameraController;
	private tk2dCamera cachedGUICamera;
	private Transform cachedTransform;
	private PointerPositionType currentType;
	#endregion

	#region Properties
	public Transform CachedTransform
	{
		get
		{
			if (this.cachedTransform == null)
			{
				this.cachedTransform = this.transform;
			}

			return this.cachedTransform;
		}
	}

	public CameraController CachedCameraController
	{
		get
		{
			if (cachedCameraController == null)
			{
				cachedCameraController = SingletonMonoBehaviour<GameManager>.Instance.GameCamera;
			}

			return cachedCameraController;
		}
	}

	public tk2dCamera CachedGUICamera
	{
		get
		{
			if (cachedGUICamera == null)
			{
				cachedGUICamera = GUIManager.GUICamera;
			}

			return cachedGUICamera;
		}
	}
	#endregion

	#region Methods
	public void SetUser(string country)
	{
		if (!string.IsNullOrEmpty(country))
		{
			countrySprite.SetSprite(country);
		}
	}

	public void UpdatePointerPosition(Vector2 position)
	{
		var planes = GeometryUtility.CalculateFrustumPlanes(CachedGUICamera.ScreenCamera);

		float minDistance = float.MaxValue;
		Vector3 cachedPlaneNormal = Vector3.zero;

		// Origin is the camera position offset by half the screen extents.
		Vector3 origin = CachedGUICamera.transform.position + CachedGUICamera.ScreenExtents.size.ToVector3() * 0.5f;

		// z is dropped from both points, so the ray direction lies in the screen plane.
		Ray ray = new Ray(origin, (new Vector3(position.x, position.y, 0f) - new Vector3(origin.x, origin.y, 0f)).normalized);

		for (int i = 0; i < planes.Length; i++)
		{
			var frustum = planes[i];
			float dist = 0;

			// Keeps the closest plane hit. If no plane is hit, the normal stays zero and the type
			// becomes None.
			if (frustum.Raycast(ray, out dist) && dist < minDistance)
			{
				minDistance = dist;
				cachedPlaneNormal = frustum.normal;
			}
		}

		SetPointerPositionType(GetPointerPositionType(cachedPlaneNormal));
		Vector3 pos = origin + ray.direction * minDistance;
		// The pointer is always placed at z = 0.
		CachedTransform.position = new Vector3(pos.x, pos.y, 0f);
	}

	/// <summary>
	/// Acts only when the side changes. The icon's offset is reset and doubled on retina. The base
	/// turns to the side, and the icon turns by the opposite angle; for Right the base is at 270
	/// and the icon at -270. None leaves both rotations as they were.
	/// </summary>
	private void SetPointerPositionType(PointerPositionType type)
	{
		if (currentType != type)
		{
			currentType = type;
			float retinaScale = tk2dSystem.IsRetina ? 2f : 1f;

			iconSprite.CachedTransform.localPosition = new Vector3(-0.118103f, 5.987061f, 0f) * retinaScale;

			switch (type)
			{
				case PointerPositionType.Up:
					iconSprite.CachedTransform.localEulerAngles = Vector3.zero;
					baseTransform.localEulerAngles = Vector3.zero;
					break;
				case PointerPositionType.Right:
					iconSprite.CachedTransform.localEulerAngles = new Vector3(0, 0, -270);
					baseTransform.localEulerAngles = new Vector3(0, 0, 270);
					break;
				case PointerPositionType.Left:
					iconSprite.CachedTransform.localEulerAngles = new Vector3(0, 0, -90);
					baseTransform.localEulerAngles = new Vector3(0, 0, 90);
					break;
				case PointerPositionType.Bottom:
					iconSprite.CachedTransform.localEulerAngles = new Vector3(0, 0, -180);
					baseTransform.localEulerAngles = new Vector3(0, 0, 180);
					break;
			}
		}
	}

	private PointerPositionType GetPointerPositionType(Vector3 planeNormale)
	{
		// Unity's Vector3 equality is approximate, so normals that differ only by small float
		// error still match.
		if (planeNormale == CachedGUICamera.transform.up)
		{
			return PointerPositionType.Up;
		}
		else if (planeNormale == CachedGUICamera.transform.right)
		{
			return PointerPositionType.Right;
		}
		else if (planeNormale == -CachedGUICamera.transform.up)
		{
			return PointerPositionType.Bottom;
		}
		else if (planeNormale == -CachedGUICamera.transform.right)
		{
			return PointerPositionType.Left;
		}

		CustomDebug.LogError("GetPointerPositionType ERROR!!!");

		return PointerPositionType.None;
	}
	#endregion
}
