/*
 * Each frame, plays and shows the heart animation while the ExtendedPicnicseat on the same object
 * reports every seat taken, and stops and hides it otherwise. Awake must find that component,
 * because Update calls it with no null check.
 */
using UnityEngine;

/// <summary>
/// ハートマークの手動更新
/// </summary>
public class HeartRug : MonoBehaviour
{
    [SerializeField]
    Animation m_HeartAnimation;

    // Use this for initialization
    void Awake()
    {
        objManager = transform.GetComponent<ObjectManager>();
        seat = transform.GetComponent<ExtendedPicnicseat>();        
    }

    // Update is called once per frame
    void Update()
    {
        if(seat.IsAllBusy() == true) {
            // Checking the named clip keeps Play from restarting the animation every frame.
            if (m_HeartAnimation.IsPlaying("DrarivanCupidStatueHeart") == false) {
            m_HeartAnimation.gameObject.SetActive(true);
            m_HeartAnimation.Play();
            }
        }
        if(seat.IsAllBusy() == false) {
            if (m_HeartAnimation.IsPlaying("DrarivanCupidStatueHeart") == true) {
            m_HeartAnimation.Stop();
            m_HeartAnimation.gameObject.SetActive(false);
            }
        }

    }

    private ObjectManager objManager;
    private ExtendedPicnicseat seat;
}
