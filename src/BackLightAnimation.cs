using UnityEngine;

/// <summary>
/// The light behind the level in the level-up dialogs: it turns slowly and fades in when shown,
/// SetSpeedRate of the way a frame.
/// </summary>
public class BackLightAnimation : MonoBehaviour
{
	[SerializeField] private float m_RotateSpeed = 20f;

	private float m_SpeedRate = 0.1f;
	private float m_Alpha;

	public void SetSpeedRate(float rate)
	{
		m_SpeedRate = rate;
	}

	void OnEnable()
	{
		m_Alpha = 0f;
	}

	void Update()
	{
		transform.Rotate(0f, 0f, m_RotateSpeed * Time.deltaTime);
		if (m_Alpha >= 1f)
		{
			return;
		}
		m_Alpha = Mathf.Min(1f, m_Alpha + m_SpeedRate);
		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null)
		{
			Color color = sprite.color;
			color.a = m_Alpha;
			sprite.color = color;
		}
	}
}
