using UnityEngine;

/// <summary>
/// Fades an ex2D sprite: SetAnimation starts it, the alpha changes by speed each frame, and
/// IsAnimate is false once the fade has ended.
/// </summary>
public class EX2D_AlphaAnimation : MonoBehaviour
{
	public enum AnimationType
	{
		FADE_OUT,
	}

	private exSprite m_Sprite;
	private AnimationType m_Type;
	private float m_Speed;
	private bool m_Animate;

	public void SetAnimation(exSprite sprite, AnimationType type, float speed)
	{
		m_Sprite = sprite;
		m_Type = type;
		m_Speed = speed;
		m_Animate = sprite != null;
	}

	public bool IsAnimate()
	{
		return m_Animate;
	}

	void Update()
	{
		if (!m_Animate)
		{
			return;
		}
		Color color = m_Sprite.color;
		switch (m_Type)
		{
		case AnimationType.FADE_OUT:
			color.a = Mathf.Max(0f, color.a - m_Speed);
			m_Animate = color.a > 0f;
			break;
		}
		m_Sprite.color = color;
	}
}
