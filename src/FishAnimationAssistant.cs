/*
 * Tints each fish sprite with a random colour at Start and provides two methods that switch on the
 * start and end ripple objects.
 */
using UnityEngine;

public class FishAnimationAssistant : MonoBehaviour
{
    public GameObject m_StartRipple;
    public GameObject m_EndRipple;
    private Color[] m_FishColorList;

    void Start()
    {
        m_FishColorList = new Color[6] {new Color(255.0f/255.0f,76.0f/255.0f,89.0f/255.0f), 
                                        new Color(0.0f/255.0f,156.0f/255.0f,255.0f/255.0f),
                                        new Color(206.0f/255.0f,144.0f/255.0f,245.0f/255.0f),
                                        new Color(255.0f/255.0f,137.0f/255.0f,190.0f/255.0f),
                                        new Color(255.0f/255.0f,208.0f/255.0f,22.0f/255.0f),
                                        new Color(255.0f/255.0f,47.0f/255.0f,20.0f/255.0f)};
        // The integer Random.Range excludes its maximum, so the index runs 0 to 5 and every listed
        // colour can be chosen.
        GetComponent<exSprite>().color = m_FishColorList[Random.Range(0, m_FishColorList.Length)];
    }
    private void StartRipple()
    {
        // These only activate the ripples; nothing here turns them off.
        m_StartRipple.SetActive(true);
    }

    private void EndRipple()
    {
        m_EndRipple.SetActive(true);
    }
}
