/*
 * A single placed letter: a sprite of a given LetterType with an optional particle system. It can
 * report its local placement as a LetterDescription for saving.
 */
using UnityEngine;


public class Letter : MonoBehaviour
{
	[System.Serializable]
	public class LetterDescription
	{
		public int letterType;
		public Vector2 position;
		public Vector3 rotation;
		public bool isParticles;

		public LetterDescription(LetterType type, Vector2 pos, Vector3 rot, bool particles)
		{
			// Stored as an int; Letters casts it back to LetterType when rebuilding.
			letterType = (int)type;

			position = pos;
			rotation = rot;

			isParticles = particles;
		}
	}

	#region Fields

	[SerializeField]
	private LetterType type;

	[SerializeField]
	private tk2dSprite letterSprite;

	[SerializeField]
	private ParticleSystem system;

	[SerializeField]
	protected bool isParticles;

	private Transform cachedTransform;

	#endregion Fields

	#region Properties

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

    public Vector2 Size
    {
        get
        {
            return letterSprite.GetBounds().size;
        }
    }

	public virtual bool IsPatricles
	{
		get
		{
			return isParticles;
		}

		set
		{
			// The system is played or stopped only when the value changes, so setting the current
			// value leaves the particle system as it is.
			if (isParticles != value)
			{
				isParticles = value;

				if (system != null)
				{
					if (value)
					{
						system.Play();
					}
					else
					{
						system.Stop();
					}
				}
			}
		}
	}

	public LetterType Type
	{
		get
		{
			return type;
		}
	}

	#endregion Properties

	#region Body methods

	public virtual void Simulate(float time)
	{
		if (system)
		{
			system.Simulate(time);
		}
	}


	public LetterDescription GetDesc()
	{
		// Position becomes a Vector2, so depth is dropped; rotation keeps all three Euler angles.
		return new LetterDescription(type, transform.localPosition.ToVector2(), transform.localEulerAngles, IsPatricles);
	}

	#endregion Body methods
}
