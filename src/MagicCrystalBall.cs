/*
 * Adds a particle effect to the snow dome: it starts with every action and stops on completion, or
 * when an action ends with at most one bit left set in sits.
 */
using UnityEngine;

public class MagicCrystalBall : SnowDome {
    [SerializeField]
    private ParticleSystem m_particle;
    
    public override void OnActionStart() {
        base.OnActionStart();
        m_particle.gameObject.SetActive(true);
        m_particle.Play();
    }

    public override void OnActionEnd () {
        base.OnActionEnd ();

        if (Util.GetBitCount(sits) <= 1) {
            m_particle.Stop();
            m_particle.gameObject.SetActive(false);
        }
    }

    protected override void OnComplete() {
        base.OnComplete();
        m_particle.Stop();
        m_particle.gameObject.SetActive(false);
    }
}
