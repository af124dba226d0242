using UnityEngine;

/// <summary>
/// Keeps an object at a fixed place on the screen of m_Camera: m_ViewportPoint (0 to 1 across the
/// screen) plus m_Offset in world units. Reposition places it again after the camera or the screen
/// changed; m_DefaultPosition holds the world position last given.
/// </summary>
public class ScreenPlacement : MonoBehaviour
{
	public Camera m_Camera;
	[SerializeField]
	public Vector2 m_ViewportPoint = new Vector2(0.5f, 0.5f);
	[SerializeField]
	public Vector3 m_Offset = Vector3.zero;
	/// <summary>Pixels from the viewport point (UIPositionSetter stacks event icons with it).</summary>
	public Vector2 m_ScreenPosition = Vector2.zero;
	public Vector3 m_DefaultPosition;

	protected void Awake()
	{
		if (m_Camera == null)
		{
			m_Camera = Camera.main;
		}
		Reposition();
	}

	public void Reposition()
	{
		if (m_Camera == null)
		{
			return;
		}
		Vector3 screen = new Vector3(m_ViewportPoint.x * m_Camera.pixelWidth + m_ScreenPosition.x, m_ViewportPoint.y * m_Camera.pixelHeight + m_ScreenPosition.y, 0f);
		Vector3 position = m_Camera.ScreenToWorldPoint(screen) + m_Offset;
		position.z = transform.position.z;
		m_DefaultPosition = position;
		transform.position = position;
	}
}
