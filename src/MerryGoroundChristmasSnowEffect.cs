/*
 * Switches snow particle emitters on and off with the MerryGoround component on the same object.
 * When the ride starts working, the emitters are placed, given drift for the current facing and
 * set emitting; when it stops, emission ends after m_AftergrowTime seconds. Update acts only on
 * changes of Working, which playParticle tracks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MerryGoroundChristmasSnowEffect : MonoBehaviour {

    [SerializeField]
    private ParticleEmitter[] m_SnowParticles;

    [SerializeField]
    private Vector3[] m_ParticlePositions;


    /// <summary>
    /// Positions used when ObjectManager.HasTurned is set; the lists hold three entries, so
    /// m_SnowParticles can have at most three emitters.
    /// </summary>
    private List<Vector3> m_RevParticlePostions = new List<Vector3> { 
        new Vector3(1.25f,  0.1f, 0.0f),
        new Vector3(0.0f,  -1.0f, -3.0f),
        new Vector3(-1.25f, 0.1f, 0.0f)
    };

    /// <summary>
    /// Sideways drift per emitter; the turned list flips the sign of each x component.
    /// </summary>
    private List<Vector3> m_ParticleLocalVel = new List<Vector3>
    {
        new Vector3(-0.25f, 0f, 0f),
        new Vector3(0f, 0f, 0f),
        new Vector3(0.25f, 0f, 0f)
    };

    private List<Vector3> m_RevParticleLocalVel = new List<Vector3> 
    {
        new Vector3(0.25f, 0f, 0f),
        new Vector3(0f, 0f, 0f),
        new Vector3(-0.25f, 0f, 0f)
    };

    [SerializeField]
    private float m_AftergrowTime;

    bool playParticle;

    private MerryGoround merryGoround;

    private ObjectManager objManager;

    void Awake()
    {
        playParticle = false;
        merryGoround = GetComponent<MerryGoround>();
        objManager = GetComponent<ObjectManager>();
    }

    void Update()
    {
        if (merryGoround.Working && playParticle == false)
        {
            playParticle = true;
            // Cancels a pending stop so a quick restart is not cut short; stopping by name works
            // because the coroutine was started by name.
            StopCoroutine("StopParticle");
            StartParticle();
        }
        else if (merryGoround.Working == false && playParticle == true)
        {
            playParticle = false;
            StartCoroutine("StopParticle");
        }
    }

    void StartParticle()
    {
        for (int i = 0 ;i < m_SnowParticles.Length ; ++ i)
        {
            // 逆
            if(objManager.HasTurned)
            {
                m_SnowParticles[i].gameObject.transform.localPosition = m_RevParticlePostions[i];
                m_SnowParticles[i].GetComponent<ParticleEmitter>().localVelocity = m_RevParticleLocalVel[i]; 
            }
            else
            {
                m_SnowParticles[i].gameObject.transform.localPosition = m_ParticlePositions[i];
                m_SnowParticles[i].GetComponent<ParticleEmitter>().localVelocity = m_ParticleLocalVel[i]; 
            }

            m_SnowParticles[i].emit = true;
        }

    }

    IEnumerator StopParticle()
    {
        // Snow keeps falling for m_AftergrowTime seconds after the ride stops.
        yield return new WaitForSeconds(m_AftergrowTime);
        for (int i = 0 ;i < m_SnowParticles.Length ; ++ i)
        {
            m_SnowParticles[i].emit = false;
        }
    }
}
