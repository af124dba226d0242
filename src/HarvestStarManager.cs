/*
 * Makes a particle emitter sparkle at random intervals while its object is on screen, and hides
 * the emitter and renderer while it is not.
 */
using UnityEngine;
using System.Collections;

public class HarvestStarManager : MonoBehaviour
{
    private ParticleEmitter m_StarEmitter;
    private ParticleRenderer m_Renderer;
    private Coroutine m_EmitRoutine;

    public float m_ParticleRate = 0.5f;

    void OnEnable()
    {
        m_StarEmitter = GetComponent<ParticleEmitter>();
        m_Renderer = GetComponent<ParticleRenderer>();
        // The routine starts only if both components exist.
        if (m_StarEmitter != null && m_Renderer != null)
        {
            m_EmitRoutine = StartCoroutine(EmitRoutine());
        }
    }

    void OnDisable()
    {
        StopCoroutine(m_EmitRoutine);
        m_EmitRoutine = null;
    }

    IEnumerator EmitRoutine()
    {
        while (true)
        {

            // A pass that emits lasts wait + 3 + (2 - wait) = 5 seconds, e.g. 0.8 + 3 + 1.2. A
            // skipped pass lasts 2 seconds and then switches the emitter and renderer off.
            float wait = Random.Range(0.5f, 1.5f);
            yield return new WaitForSeconds(wait);
            // With m_ParticleRate at 0.5, about half of the on-screen passes emit.
            if (!GameCamera.OutOfScreen(transform.position, 7.5f) && Random.value < m_ParticleRate)
            {
                if (!m_Renderer.enabled)
                {
                    m_StarEmitter.enabled = true;
                    m_Renderer.enabled = true;
                }
                m_StarEmitter.emit = true;
                yield return new WaitForSeconds(3.0f);
                m_StarEmitter.emit = false;
                yield return new WaitForSeconds(2.0f - wait);
            }
            else
            {
                yield return new WaitForSeconds(2.0f - wait);
                if (m_Renderer.enabled)
                {
                    m_StarEmitter.enabled = false;
                    m_Renderer.enabled = false;
                }
            }
        }
    }
}
