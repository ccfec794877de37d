/*
 * Builds and drives a layered parallax background for a level, picking the high- or low-quality
 * layer prefabs from the game's quality setting. Awake runs first: it tints the game camera's
 * clear colour and chooses the prefab list that InitBackround, ResizeBackround and the per-frame
 * update all read. InitBackround clones each prefab under this object and offsets it by a
 * camera-derived shift scaled per layer. Start and Stop toggle the running flag that gates updates
 * and also play or stop the ambient sound for some background types. DeinitBackground tears the
 * layers down and drops the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class Background : MonoBehaviour
{
	#region Fields

	[SerializeField] private BackgroundType			backgroundType;

	[SerializeField] private List<LayerBackground>	layersPrefabs;
	[SerializeField] private List<LayerBackground>	layersPrefabsLowQuality;
	[SerializeField] private float 					width;

	[SerializeField] private Color					backColor;

	/// <summary>
	/// Prefab list chosen in Awake; after InitBackround its entries line up index by index with
	/// layers, which ResizeBackround relies on.
	/// </summary>
	private List<LayerBackground> currentLayersList;

	private List<LayerBackground>					layers = new List<LayerBackground>();
	private bool									isRunning;
	private CameraController						gameCamera;
	private Transform								cachedTransform;
	#endregion

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	public BackgroundType Type 
	{
		get { return backgroundType; }
	}

	#region Unity methods

	private void Awake()
	{
		var camera = SingletonMonoBehaviour<GameManager>.Instance.GameCamera.gameObject.GetComponent<Camera>();
		if(camera != null)
			camera.backgroundColor = backColor;
		// Any setting other than High falls back to the low-quality prefabs.
		currentLayersList = SingletonMonoBehaviour<GameManager>.Instance.QualitySettings == GameManager.GameQualitySettings.High ? layersPrefabs : layersPrefabsLowQuality;

	}

	private void LateUpdate()
	{
		LateUpdateBackground();
	}

	#endregion

	#region Public methods

	public void InitBackround(float levelWidth, CameraController camera)
	{
		gameCamera = camera;
		// force update logic from Camera
		gameCamera.LateUpdateCamera(0.0f);

		// Each prefab's own transform is the template: the clone starts at the prefab's position,
		// gets the parallax shift, and copies the prefab's rotation and tiling parameters before
		// InitLayer sizes it to the level.
		for (int i = 0; i < currentLayersList.Count; ++i)
		{
			var layer = currentLayersList[i];
			var newLayer = Instantiate(layer);
			newLayer.CachedTransform.parent = transform;
			newLayer.CachedTransform.localPosition = layer.CachedTransform.position;
			// The shift is the camera shift minus half the camera rect size, scaled component-wise
			// by the layer's ShiftCoeff; for example a camera shift of (10,4,0) with a rect size
			// of (8,6) gives (6,1,0), and a ShiftCoeff of (0.5,0,0) turns that into (3,0,0).
			var shift = gameCamera.CameraShift - gameCamera.CameraRect.size.ToVector3() * 0.5f;
			shift.Scale(layer.ShiftCoeff);
			newLayer.CachedTransform.localPosition += shift;
			newLayer.CachedTransform.rotation = layer.CachedTransform.rotation;
			newLayer.ShiftCoeff = layer.ShiftCoeff;
			newLayer.LeftShiftBetweenTile = layer.LeftShiftBetweenTile;
			newLayer.RightShiftBetweenTile = layer.RightShiftBetweenTile;

			newLayer.InitLayer(levelWidth);

			layers.Add(newLayer);
		}
	}

	/// <summary>
	/// Resets every layer to its prefab position plus the current camera shift, so InitBackround
	/// must have run first.
	/// </summary>
	public void ResizeBackround(float newLevelWidth)
	{
		for (int i = 0; i < layers.Count; ++i)
		{
			layers[i].ResizeLayer(newLevelWidth);
			layers[i].CachedTransform.localPosition = currentLayersList[i].CachedTransform.position;
			var shift = gameCamera.CameraShift - gameCamera.CameraRect.size.ToVector3() * 0.5f;
			shift.Scale(currentLayersList[i].ShiftCoeff);
			layers[i].CachedTransform.localPosition += shift;
		}
	}

	public void StartBackground()
	{
		for (int i = 0; i < layers.Count; ++i)
		{
			var layer = layers[i];
			if (layer != null)
			{
				layer.StartLayer();
			}
		}
		isRunning = true;

		// Only these three types share the Brooklyn ambient loop; other types start silently.
		switch(backgroundType)
		{
			case BackgroundType.Brooklyn:
			case BackgroundType.Chinatown:
			case BackgroundType.Junkyard:
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("BrooklynAmbient");
				break;
		}
	}

	public void UpdateBackground(float deltaTime)
	{
		if(isRunning)
		{
			for (int i = 0; i < layers.Count; ++i)
			{
				var layer = layers[i];
				if (layer != null)
				{
					layer.UpdateLayer(deltaTime);
				}
			}
		}
	}

	/// <summary>
	/// Runs every LateUpdate but does nothing before InitBackround sets the camera; force lets a
	/// caller apply the camera shift while the background is stopped.
	/// </summary>
	public void LateUpdateBackground(bool force = false)
	{
		if (gameCamera != null)
		{
			if(isRunning || force)
			{
				for (int i = 0; i < layers.Count; ++i)
				{
					var layer = layers[i];
					var layerTransform = layer.CachedTransform;

					var shift = gameCamera.CameraShift - gameCamera.CameraRect.size.ToVector3() * 0.5f;
					shift.Scale(layer.ShiftCoeff);
					layerTransform.localPosition += shift;

					layer.LateUpdateLayer(gameCamera.CameraRect);
				}
			}
		}
	}

	public void StopBackground()
	{
		isRunning = false;
		for (int i = 0; i < layers.Count; ++i)
		{
			var layer = layers[i];
			if (layer != null)
			{
				layer.StopLayer();
			}
		}

		switch(backgroundType)
		{	
			case BackgroundType.Chinatown:
			case BackgroundType.Brooklyn:
			case BackgroundType.Junkyard:
				SingletonMonoBehaviour<AudioManager>.Instance.StopAudioWithKey("BrooklynAmbient");
				break;
		}
	}

	/// <summary>
	/// After this, layers is empty and gameCamera is null, so LateUpdate does nothing until
	/// InitBackround runs again.
	/// </summary>
	public void DeinitBackground()
	{
		for (int i = 0; i < layers.Count; ++i)
		{
			var layer = layers[i];
			if (layer != null)
			{
				layer.DeinitLayer();
				DestroyImmediate(layer);
			}
		}
		layers.Clear();
		gameCamera = null;
	}
	#endregion
}
