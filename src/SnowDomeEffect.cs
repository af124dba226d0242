using UnityEngine;

/// <summary>
/// The snow inside a snow dome: EffectStart (on a tap) lets it snow for a while.
/// </summary>
public class SnowDomeEffect : MonoBehaviour
{
	[SerializeField] private ParticleSystem[] m_Particles = new ParticleSystem[0];

	public void EffectStart()
	{
		foreach (ParticleSystem particle in m_Particles)
		{
			if (particle != null)
			{
				particle.Play();
			}
		}
	}
}
