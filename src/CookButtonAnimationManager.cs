using UnityEngine;

/// <summary>
/// The cook button of the facility popup: it bounces to invite a tap (StartAnimate) and holds still
/// while it is pressed (StopAnimate).
/// </summary>
public class CookButtonAnimationManager : MonoBehaviour
{
	public static CookButtonAnimationManager sInstance;

	[SerializeField]
	private Animation m_Animation;
	[SerializeField]
	private string m_AnimationName = "CookButton";

	void Awake()
	{
		sInstance = this;
		if (m_Animation == null)
		{
			m_Animation = GetComponent<Animation>();
		}
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void StartAnimate()
	{
		if (m_Animation != null)
		{
			m_Animation.Play(m_AnimationName);
		}
	}

	public void StopAnimate()
	{
		if (m_Animation != null)
		{
			m_Animation.Stop();
		}
	}
}
