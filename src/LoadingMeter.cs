using UnityEngine;

/// <summary>The loading bar of the island switch: its bar grows with the part loaded (0 to 1).</summary>
public class LoadingMeter : MonoBehaviour
{
	public Transform m_Bar;
	public TextMeshHelper m_PercentText;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	public void SetMeter(float rate)
	{
		rate = Mathf.Clamp01(rate);
		gameObject.SetActive(true);
		Vector3 scale = m_Bar.localScale;
		m_Bar.localScale = new Vector3(rate, scale.y, scale.z);
		m_PercentText.SetText((int)(rate * 100f) + "%");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
