using UnityEngine;

/// <summary>
/// A text that rises from a spot on the island and fades: a price paid (with a coin or ruby icon)
/// or a caution (with icons counting what is missing).
/// </summary>
public class FieldText : MonoBehaviour
{
	public enum IconType
	{
		COIN,
		RUBY,
	}

	[SerializeField] private TextMeshHelper m_Text;
	[SerializeField] private GameObject m_CoinIcon;
	[SerializeField] private GameObject m_RubyIcon;
	/// <summary>The caution's icons, as many shown as it counts.</summary>
	[SerializeField] private GameObject[] m_CountIcons = new GameObject[0];
	[SerializeField] private float m_RiseSpeed = 0.5f;
	[SerializeField] private float m_LifeTime = 1.5f;

	private float m_Time;

	public void SetParam(string text, Color color, int iconCount, Vector3 position)
	{
		_SetText(text, color, position);
		for (int i = 0; i < m_CountIcons.Length; i++)
		{
			if (m_CountIcons[i] != null)
			{
				m_CountIcons[i].SetActive(i < iconCount);
			}
		}
	}

	public void SetParam(string text, Color color, IconType icon, Vector3 position)
	{
		_SetText(text, color, position);
		if (m_CoinIcon != null)
		{
			m_CoinIcon.SetActive(icon == IconType.COIN);
		}
		if (m_RubyIcon != null)
		{
			m_RubyIcon.SetActive(icon == IconType.RUBY);
		}
	}

	void Update()
	{
		m_Time += Time.deltaTime;
		transform.position += new Vector3(0f, m_RiseSpeed * Time.deltaTime, 0f);
		if (m_Time >= m_LifeTime)
		{
			Destroy(gameObject);
		}
	}

	void _SetText(string text, Color color, Vector3 position)
	{
		transform.position = position;
		m_Time = 0f;
		if (m_Text != null)
		{
			m_Text.SetText(text);
			m_Text.Color = color;
		}
	}
}
