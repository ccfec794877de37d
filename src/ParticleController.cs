using UnityEngine;

// One particle system of an object, played on demand with a cooldown.
public class ParticleController : MonoBehaviour
{
	#region Variables
	[SerializeField] private string systemName;
	[SerializeField] private bool loop;
	[SerializeField] private float cooldown = 0.5f;
	[SerializeField] private float triggerImpulse = 10f;
	[SerializeField, SortingLayer] private int sortingLayer;
	[SerializeField] private int order;

	private ParticleSystemHandler system;
	private float cooldownTimer;
	#endregion

	#region Properties
	// The impulse a hit needs to show the particles
	public float TriggerImpulse { get { return triggerImpulse; } }
	#endregion

	#region Public methods
	public void InitObject()
	{
		if (system == null && !string.IsNullOrEmpty(systemName))
		{
			system = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(systemName, loop, transform.position, transform.rotation, transform, TransformMode.World);
			if (system != null)
			{
				SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(system, sortingLayer, order);
				system.Stop();
			}
		}
		cooldownTimer = 0f;
	}

	public void UpdateObject(float deltaTime)
	{
		cooldownTimer = Mathf.Max(0f, cooldownTimer - deltaTime);
	}

	public void ForcePlay()
	{
		InitObject();
		if (system != null)
		{
			system.Play(true);
		}
		cooldownTimer = cooldown;
	}

	public void TryPlayParticle()
	{
		if (cooldownTimer <= 0f)
		{
			ForcePlay();
		}
	}

	public void TryPlayParticle(Vector2 position)
	{
		if (cooldownTimer <= 0f)
		{
			InitObject();
			if (system != null)
			{
				system.CachedTransform.position = position;
			}
			ForcePlay();
		}
	}

	public void Stop()
	{
		if (system != null)
		{
			system.Stop();
		}
	}
	#endregion
}
