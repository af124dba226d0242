/*
 * Pulses a sprite's alpha in a half-sine cycle of BRIGHT_TIME seconds, shifted by the offset and
 * clamped between MIN_ALPHA and MAX_ALPHA. The cycle restarts whenever the object starts or is
 * re-enabled.
 */
using UnityEngine;
using System.Collections;

public class DecoLamp : MonoBehaviour {
	[SerializeField] private exSprite m_lampLight;
		
	/// <summary>一番明るい分の時間</summary>
	[SerializeField]
	private float BRIGHT_TIME = 5.0f;
	/// <summary>aの最小値　0〜1</summary>
	[SerializeField]
	private float MIN_ALPHA = 0.0f;
	/// <summary>aの最大値　0〜1</summary>
	[SerializeField]
	private float MAX_ALPHA = 1.0f;
	/// <summary>ライトの色</summary>
	[SerializeField]
	private Color m_color = Color.white;

	[SerializeField] private float m_offset;

	float m_time = 0.0f;

	void Start() {
		Play();
	}

	void OnEnable() {
		Play();
	}

	void Play() {
		StopCoroutine("OnUpdate");

		StartCoroutine("OnUpdate");
	}

	IEnumerator OnUpdate() {
		m_time = 0.0f;

		while (true) {
			m_time += Time.deltaTime;

			if (m_time >= BRIGHT_TIME) {
				m_time = 0.0f;
			}

			// Example: with BRIGHT_TIME 5, a time of 2.5 and an offset of 0, this gives sin(π/2) =
			// 1, the brightest point.
			var alpha = Mathf.Max(MIN_ALPHA, Mathf.Min((Mathf.Sin(Mathf.PI / BRIGHT_TIME * m_time)) + m_offset, MAX_ALPHA));
			m_lampLight.color = new Color(m_color.r, m_color.g, m_color.b, alpha);

			yield return null;
		}
	}


}
