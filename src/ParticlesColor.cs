using UnityEngine;

// Lets a TweenColor tint a particle system: the SetColor message sets the start colour of its particles.
public class ParticlesColor : MonoBehaviour
{
	private void SetColor(Color color)
	{
		ParticleSystem system = GetComponent<ParticleSystem>();
		if (system != null)
		{
			ParticleSystem.MainModule main = system.main;
			main.startColor = color;
		}
	}
}
