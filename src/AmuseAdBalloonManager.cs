/*
 * Shows or hides an ad balloon, rewinding its animation to a set start time and switching particle
 * emission to match.
 */
using UnityEngine;

public class AmuseAdBalloonManager : MonoBehaviour
{
    private const string ANIMATION_NAME = "AdBalloon";

    [SerializeField] private AmuseBuildingManager m_Manager;
    [SerializeField] private GameObject m_SpriteObjects;
    [SerializeField] private ParticleEmitter m_ParticleEmitter;
    [SerializeField] private Animation m_Animation;
    [SerializeField] private float m_AnimationStartTime;

    public AmuseBuildingManager Manager
    {
        get { return m_Manager; }
    }

    public void SetVisible(bool isVisible)
    {
        // Acting only on a real change stops a repeated call from rewinding a balloon that is
        // already showing.
        if (gameObject.activeSelf != isVisible)
        {
            m_Animation[ANIMATION_NAME].normalizedTime = m_AnimationStartTime;
            gameObject.SetActive(isVisible);
            m_ParticleEmitter.emit = isVisible;
        }
    }
}
