// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): particles (the legacy emitter family and
// ParticleSystem) as plain holders of the state the game sets and reads. No particle is simulated or drawn.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		internal bool m_Enabled = true;
		public bool emit = true;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public Vector3 worldVelocity;
		public Vector3 localVelocity;
		public Vector3 rndVelocity;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public void Emit()
		{
		}

		public void Emit(int count)
		{
		}

		public void ClearParticles()
		{
		}
	}

	public class EllipsoidParticleEmitter : ParticleEmitter
	{
	}

	public sealed class ParticleAnimator : Component
	{
		public Vector3 force;
		public Vector3 rndForce;
		public Vector3 worldRotationAxis;
		public Color[] colorAnimation = new Color[5];
	}

	public sealed class ParticleRenderer : Renderer
	{
	}

	public sealed class ParticleSystem : Component
	{
		private bool m_Playing;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public bool enableEmission = true;
		public float time;

		public bool isPlaying { get { return m_Playing; } }

		// Play and Stop reach the child systems too, as the engine's do by default.
		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				ps.m_Playing = true;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.m_Playing = false;
			}
		}

		public void Clear()
		{
			time = 0f;
		}
	}
}
