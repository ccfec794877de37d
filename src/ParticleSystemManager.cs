using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemManager : SingletonMonoBehaviour<ParticleSystemManager>
{
	#region Variables
	[SerializeField]
	private List<ParticleSystemHandler> particleSystemsPrefabs = new List<ParticleSystemHandler>();

	private readonly Dictionary<string, ParticleSystemHandler> cachedPrefabs = new Dictionary<string, ParticleSystemHandler>();
	private readonly Dictionary<string, Stack<ParticleSystemHandler>> pools = new Dictionary<string, Stack<ParticleSystemHandler>>();
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		foreach (ParticleSystemHandler prefab in particleSystemsPrefabs)
		{
			if (prefab != null)
			{
				cachedPrefabs[prefab.name] = prefab;
			}
		}
	}
	#endregion

	#region Public functions
	public static ParticleSystem CreateSystem(AssetLink link)
	{
		GameObject prefab = link != null ? link.Load<GameObject>() : null;
		GameObject systemObject = prefab != null ? Instantiate(prefab) : new GameObject(link != null ? link.ResourcePath : "ParticleSystem");
		ParticleSystem system = systemObject.GetComponentInChildren<ParticleSystem>();
		return system != null ? system : systemObject.AddComponent<ParticleSystem>();
	}

	public ParticleSystemHandler CreateSystem(string assetName, bool isGuiEffect, Vector3 pos, Quaternion rot, Transform parent)
	{
		return CreateSystem(assetName, isGuiEffect, pos, rot, parent, TransformMode.Local);
	}

	// the second argument is the loop flag, whatever name the caller gives it
	public ParticleSystemHandler CreateSystem(string assetName, bool isTimeScaled, Vector3 pos, Quaternion rot, Transform parent = null, TransformMode mode = TransformMode.World)
	{
		if (string.IsNullOrEmpty(assetName))
		{
			return null;
		}
		ParticleSystemHandler handler = TakeFromPool(assetName);
		if (handler == null)
		{
			handler = Instantiate(GetPrefab(assetName));
			handler.name = assetName;
		}
		Transform handlerTransform = handler.CachedTransform;
		handlerTransform.SetParent(mode == TransformMode.WorldPosition ? null : parent, mode != TransformMode.Local);
		if (mode == TransformMode.Local)
		{
			handlerTransform.localPosition = pos;
			handlerTransform.localRotation = rot;
		}
		else
		{
			handlerTransform.position = pos;
			handlerTransform.rotation = rot;
		}
		handler.IsLooping = isTimeScaled;
		foreach (ParticleSystem system in handler.ParticleSystems)
		{
			if (system != null)
			{
				ParticleSystem.MainModule main = system.main;
				main.loop = isTimeScaled;
			}
		}
		handler.gameObject.SetActive(true);
		return handler;
	}

	public void PlaySystemOnce(string assetName, Vector3 pos, Quaternion rot, Transform parent = null, TransformMode mode = TransformMode.World)
	{
		Play(CreateSystem(assetName, false, pos, rot, parent, mode));
	}

	public void PlaySystemOnce(string assetName, Vector3 pos, Quaternion rot, int sortingLayer, int order, Transform parent, TransformMode mode)
	{
		ParticleSystemHandler handler = CreateSystem(assetName, false, pos, rot, parent, mode);
		SortSystem(handler, sortingLayer, order);
		Play(handler);
	}

	public void SetLayer(ParticleSystemHandler handler, int sortingLayerID)
	{
		foreach (Renderer systemRenderer in GetRenderers(handler))
		{
			systemRenderer.sortingLayerID = sortingLayerID;
		}
	}

	public void SortSystem(ParticleSystemHandler handler, int order)
	{
		foreach (Renderer systemRenderer in GetRenderers(handler))
		{
			systemRenderer.sortingOrder = order;
		}
	}

	public void SortSystem(ParticleSystemHandler handler, int sortingLayerID, int order)
	{
		SetLayer(handler, sortingLayerID);
		SortSystem(handler, order);
	}

	internal void ReturnToPool(ParticleSystemHandler handler)
	{
		if (handler.OnReturnToPool != null)
		{
			handler.OnReturnToPool(handler);
		}
		handler.Stop();
		handler.Clear();
		handler.gameObject.SetActive(false);
		handler.CachedTransform.SetParent(transform, false);
		Stack<ParticleSystemHandler> pool;
		if (!pools.TryGetValue(handler.name, out pool))
		{
			pools[handler.name] = pool = new Stack<ParticleSystemHandler>();
		}
		if (!pool.Contains(handler))
		{
			pool.Push(handler);
		}
	}
	#endregion

	#region Private functions
	private ParticleSystemHandler GetPrefab(string assetName)
	{
		ParticleSystemHandler prefab;
		if (!cachedPrefabs.TryGetValue(assetName, out prefab) || prefab == null)
		{
			CustomDebug.Log("ParticleSystemManager: no prefab " + assetName + ", a blank placeholder is used");
			GameObject placeholder = new GameObject(assetName);
			placeholder.SetActive(false);
			placeholder.transform.SetParent(transform, false);
			prefab = placeholder.AddComponent<ParticleSystemHandler>();
			prefab.ParticleSystems.Add(placeholder.AddComponent<ParticleSystem>());
			cachedPrefabs[assetName] = prefab;
		}
		return prefab;
	}

	private ParticleSystemHandler TakeFromPool(string assetName)
	{
		Stack<ParticleSystemHandler> pool;
		if (pools.TryGetValue(assetName, out pool))
		{
			while (pool.Count > 0)
			{
				ParticleSystemHandler handler = pool.Pop();
				if (handler != null)
				{
					PoolableParticle poolable = handler.GetComponent<PoolableParticle>();
					if (poolable != null)
					{
						DestroyImmediate(poolable);
					}
					return handler;
				}
			}
		}
		return null;
	}

	private void Play(ParticleSystemHandler handler)
	{
		if (handler != null)
		{
			handler.gameObject.AddComponent<PoolableParticle>();
			handler.Play(true);
		}
	}

	private static List<Renderer> GetRenderers(ParticleSystemHandler handler)
	{
		List<Renderer> renderers = new List<Renderer>();
		if (handler != null)
		{
			foreach (ParticleSystem system in handler.ParticleSystems)
			{
				Renderer systemRenderer = system != null ? system.GetComponent<Renderer>() : null;
				if (systemRenderer != null)
				{
					renderers.Add(systemRenderer);
				}
			}
		}
		return renderers;
	}
	#endregion
}
