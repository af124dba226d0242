using UnityEngine;

/// <summary>
/// The petals of the wedding place: EffectStart scatters them at a point (map space).
/// </summary>
public class WeddingEffect : MonoBehaviour
{
	[SerializeField] private ParticleSystem m_Particle;

	public void EffectStart(Vector3 position)
	{
		transform.localPosition = position;
		if (m_Particle != null)
		{
			m_Particle.Play();
		}
	}
}
